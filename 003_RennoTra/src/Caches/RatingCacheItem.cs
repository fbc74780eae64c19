/*
 * Wraps a rating record as a cache item keyed by ID, with Code as its display name; the
 * description depends on whether the wrapped rating is a company or an instrument rating.
 */
#nullable enable
using RennoTra.Models;
using System.Xml.Serialization;

namespace RennoTra.Caches
{
    public class RatingCacheItem : ICacheItem
    {
        public ListRatingsFieldsEx RatingItem { get; set; }

        public long ID { get; set; }
        public string Code { get; set; }

        public long GetPrimaryId()
        {
            return ID;
        }

        public string GetPrimaryName()
        {
            return Code;
        }

        public string GetDescription()
        {
            // Company is checked first, so a rating passing both checks is described as a company
            // rating; one passing neither yields null.
            if (RatingItem.IsForCompany())
                return "Рейтинг компании";
            else if (RatingItem.IsForInstrument())
                return "Рейтинг инструмента";
            else return null;
        }
    }
}
