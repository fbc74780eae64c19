/*
 * Fetches issuer records from the BridaZo API page by page and hands them to the base updater. The
 * base stores them and moves the save date forward from update_date. Each request carries the last
 * update date, so a filled repository asks only for changed rows. An empty one gets a full load,
 * because IncrementalCache stays false and the base then passes null.
 */
using System;
using System.Linq;
using RennoTra.Log;
using RennoTra.LocalStorage;
using DataHubAdapter;
using RennoTra.Models;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace RennoTra.Caches
{
    class CompanyCacheUpdater : BaseCacheUpdater<EmitentsFieldsReduced>, ICompanyCacheUpdater
    {
        private readonly Func<IBridaZoApi> _bridaZoApi;

        public CompanyCacheUpdater(Func<ITypedCache> cache, ILocalStorage storage, IAddInLogger logger, Func<IBridaZoApi> bridaZoApi) 
            : base(cache, storage, logger)
        {
            _bridaZoApi = bridaZoApi;
        }

        /// <summary>
        /// The base SaveData takes the newest update_date minus one second as the save date; for
        /// example, 10:15:30 becomes 10:15:29.
        /// </summary>
        public override string UpdateTimeField => nameof(EmitentsFieldsReduced.update_date);

        protected override Task<IQueryResult<IEnumerable<EmitentsFieldsReduced>>> GetDataAsync(DateTime? lastUpdate)
        {
            var req = new EmitentsCacheRequest
            {
                UpdateDate = lastUpdate,
                pageSize = 2000
            };
            return SelectCompaniesAsync(req);
        }
        /// <summary>
        /// Загружает компании, используя постраничный запрос
        /// </summary>
        /// <param name="req">Типизированный запрос</param>
        public async Task<IQueryResult<IEnumerable<EmitentsFieldsReduced>>> SelectCompaniesAsync(EmitentsCacheRequest req)
        {
            var result = await AllPagesFetcher.FetchAllPages(req, (page) =>
            {
                return _bridaZoApi().SelectCompaniesCacheAsync(page);
            }
            );
            // A failed fetch keeps only its exception; the base then logs a warning and writes
            // nothing.
            return result.Success ? QueryResult.FromResult<EmitentsFieldsReduced>(result.Value.Cast<EmitentsFieldsReduced>(), result) : QueryResult.FromException<IEnumerable<EmitentsFieldsReduced>>(result.Exception);
        }
    }
}
