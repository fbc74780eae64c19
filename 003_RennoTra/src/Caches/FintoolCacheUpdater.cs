/*
 * Refreshes a local cache of instrument rows fetched from a remote API. When a last update time is
 * known, instruments reported as deleted since then are first removed from local storage. Changed
 * rows are then fetched page by page. SelectFintoolsAsync does the paged fetch and turns its
 * outcome into either a result or an exception. Both API clients are held as factories and invoked
 * on each use.
 */
using Autofac.Features.Indexed;
using DataHubAdapter;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using Newtonsoft.Json;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class FintoolCacheUpdater : BaseCacheUpdater<FintoolFieldsReduced>, IFintoolCacheUpdater
    {
        /// <summary>
        /// Factories rather than instances, so each call through Invoke obtains the client anew.
        /// </summary>
        private readonly Func<IBridaZoApi> _bridaZoApi;
        private readonly ILocalStorage _localStorage;
        private readonly Func<IInfoApi> _infoApi;
        private readonly IAddInLogger _logger;

        public override string UpdateTimeField => "update_time";

        public FintoolCacheUpdater(
            Func<ITypedCache> cache, 
            ILocalStorage storage,
            IAddInLogger logger,
            Func<IInfoApi> infoApi,
            Func<IBridaZoApi> bridaZoApi) 
            : base(cache, storage, logger)
        {
            _localStorage = storage;
            _bridaZoApi = bridaZoApi;
            _infoApi = infoApi;
            _logger = logger;
        }

        protected override async Task<IQueryResult<IEnumerable<FintoolFieldsReduced>>> GetDataAsync(DateTime? lastUpdate)
        {
            // No deletion list is requested on a first load, when there is no last update time.
            if (lastUpdate.HasValue)
            {
                // Deletions are applied before the changed rows are fetched, so removed
                // instruments leave local storage within the same update.
                var deletedSecurities = await _infoApi.Invoke().DeletedSecuritiesAsync(lastUpdate.Value).ValueOrNull(_logger);

                if (deletedSecurities.HasAny())
                {
                    // The ids form an IN list, so deleted ids 5 and 7 give "fintoolid in (5,7)".
                    var ids = deletedSecurities.Select(v => v.id_fintool.ToString()).Join(",");
                    _localStorage.FintoolsRepository.DeleteData($"fintoolid in ({ids})");
                    _logger.Trace($"Кэш инструментов: удалено {deletedSecurities.Count()}");
                }
            }

            // Each page asks for at most 2000 rows.
            return await SelectFintoolsAsync(new FintoolsCacheRequest { UpdateDate = lastUpdate, pageSize = 2000 });
        }

        public async Task<IQueryResult<IEnumerable<FintoolFieldsReduced>>> SelectFintoolsAsync(FintoolsCacheRequest req)
        {
            // The callback sends one page request, creating a fresh client through the factory
            // each time.
            var result = await AllPagesFetcher.FetchAllPages(req, page => _bridaZoApi.Invoke().SelectFintoolCacheAsync(page));
            // On failure the exception is passed on, not a partial list of rows.
            return result.Success
                ? QueryResult.FromResult(result.Value.Cast<FintoolFieldsReduced>(), result)
                : QueryResult.FromException<IEnumerable<FintoolFieldsReduced>>(result.Exception);
        }
    }
}
