/*
 * Country dictionary entry usable as a cache item and as a paged row. Its primary id is
 * country_id, or 0 when that is null; its name is shortname_rus, and its description is a fixed
 * Russian label.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Dictionary;
using RennoTra.Caches;

namespace RennoTra.Models
{
    public class CountriesFieldsEx : CountriesFields, ICacheItem, IPagingBase
    {
        public int counter { get; set; }
        public int rn { get; set; }

        public long GetPrimaryId()
        {
            return country_id ?? 0;
        }
        public string GetPrimaryName()
        {
            return shortname_rus;
        }
        public string GetDescription()
        {
            return "Страна";
        }
    }
}
