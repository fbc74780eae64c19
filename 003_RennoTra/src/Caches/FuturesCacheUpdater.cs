/*
 * Supplies the futures cache from the exchange API. With no previous update time it asks for
 * everything; otherwise it asks only for rows whose id_iss is above the largest id already stored.
 * Rows come from a single call, with no paging.
 */
using System;
using System.Collections.Generic;
using Autofac.Features.Indexed;
using RennoTra.LocalStorage;
using DataHubAdapter;
using RennoTra.Log;
using System.Threading.Tasks;
using System.Linq;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;

namespace RennoTra.Caches
{
    internal class FuturesCacheUpdater : BaseCacheUpdater<FuturesFields>, IFuturesCacheUpdater
    {
        private readonly Func<IMoexApi> _moexApi;
        private readonly ILocalStorage _storage;

        public FuturesCacheUpdater(
            Func<ITypedCache> cache,
            ILocalStorage storage, 
            IAddInLogger logger, 
            Func<IMoexApi> moexApi) 
            : base(cache, storage, logger)
        {
            _moexApi = moexApi;
            _storage = storage;
        }

        /// <summary>
        /// Awaits one FuturesAsync call. On success it sorts the rows by expiration_date, latest
        /// first, casts them and passes the source result to FromResult. On failure only the
        /// exception is carried on.
        /// </summary>
        public async Task<IQueryResult<IEnumerable<FuturesFields>>> SelectFuturesAsync(FuturesCacheRequest request)
        {
            var result = await _moexApi.Invoke().FuturesAsync(request);

            return result.Success
                    ? QueryResult.FromResult(result.Value.OrderByDescending(v => v.expiration_date).Cast<FuturesFields>(), result)
                    : QueryResult.FromException<IEnumerable<FuturesFields>>(result.Exception);
        }

        protected override Task<IQueryResult<IEnumerable<FuturesFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            if (!lastUpdate.HasValue)
            {
                return SelectFuturesAsync(new FuturesCacheRequest());
            }

            // Ids are compared, not update times. If GetMaxId returns 5000, the filter becomes
            // "id_iss > 5000".
            var maxFuturesId = _storage.FuturesRepository.GetMaxId();
            return SelectFuturesAsync(new FuturesCacheRequest { filter = $"id_iss > {maxFuturesId}" });

        }
    }
}
