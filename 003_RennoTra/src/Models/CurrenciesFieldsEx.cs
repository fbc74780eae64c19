/*
 * Currency entry used for the cache and for paging, identified by id and named by code.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;


namespace RennoTra.Models
{
    public class CurrenciesFieldsEx : CurrenciesWithKkvFields, ICacheItem, IPagingBase
    {
        /// <summary>
        /// Hides base.counter with a non-nullable int that reads 0 when the base value is null.
        /// </summary>
        public new int counter
        {
            get => base.counter??0;
            set => base.counter = value;
        }
        /// <summary>
        /// Maps the base flag to a bool. A stored 1 reads as true, and null or any other value
        /// reads as false. Writing true stores 1 and writing false stores null, so this setter
        /// never stores 0.
        /// </summary>
        public new bool not_okv
        {
            get => base.not_okv == 1;
            set => base.not_okv = value ? (short?)1 : null;
        }
        public int rn { get; set; }

        public long GetPrimaryId()
        {
            return id;
        }
        public string GetPrimaryName()
        {
            return code;
        }
        public string GetDescription()
        {
            return "Валюта";
        }
    }
}
