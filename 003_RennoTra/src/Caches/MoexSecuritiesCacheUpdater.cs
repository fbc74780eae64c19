/*
 * Fills the MOEX securities cache by paging through the exchange API. When a previous update time
 * is given, it asks only for rows changed since then. UpdateTimeField reports update_date to the
 * base class.
 */
using Autofac.Features.Indexed;
using DataHubAdapter;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using RennoTra.LocalStorage;
using RennoTra.Log;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class MoexSecuritiesCacheUpdater : BaseCacheUpdater<SecuritiesFields>, IMoexSecuritiesCacheUpdater
    {
        private readonly Func<IMoexApi> _moexApi;

        public MoexSecuritiesCacheUpdater(
            Func<ITypedCache> cache, 
            ILocalStorage storage,
            IAddInLogger logger,
            Func<IMoexApi> moexApi) 
            : base(cache, storage, logger)
        {
            _moexApi = moexApi;
        }

        public override string UpdateTimeField => "update_date";
        protected override Task<IQueryResult<IEnumerable<SecuritiesFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            // lastUpdate is passed through as it is, null included. The class adds no id filter of
            // its own, unlike the futures and indexes updaters.
            var request = new MoexSecuritiesCacheRequest { UpdateDate = lastUpdate };
            return SelectSecuritiesAsync(request);
        }

        public async Task<IQueryResult<IEnumerable<SecuritiesFields>>> SelectSecuritiesAsync(MoexSecuritiesCacheRequest req)
        {
            // The factory is called again inside the lambda for every page. Cast is deferred, so a
            // row that is not a SecuritiesFields throws only when the result is enumerated.
            var result = await AllPagesFetcher.FetchAllPages(req, page => _moexApi.Invoke().SecuritiesAsync(page));
            return result.Success
                ? QueryResult.FromResult(result.Value.Cast<SecuritiesFields>(), result)
                : QueryResult.FromException<IEnumerable<SecuritiesFields>>(result.Exception);

        }
    }
}
