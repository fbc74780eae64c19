/*
 * Makes a Forecast securities record a cache item: fintoolid is the id (null becomes 0), name is
 * the display name, and fullname is the description, falling back to name.
 */
using RennoTra.Caches;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Forecast;

namespace RennoTra.Models
{
    /// <summary>
    /// Обёртка над SecuritiesFields для кэширования полей ЦБ Форекаст
    /// </summary>
    public class ForecastSecuritiesFieldsEx : SecuritiesFields, ICacheItem
    {
        public string GetDescription()
        {
            return fullname ?? name;
        }

        public long GetPrimaryId()
        {
            return fintoolid ?? 0;
        }

        public string GetPrimaryName()
        {
            return name;
        }
    }
}
