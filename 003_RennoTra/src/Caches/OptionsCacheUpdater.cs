/*
 * Fills the options cache by paging through the exchange API. When a previous update time is
 * given, it asks only for rows changed since then. It reports update_date as its update-time field
 * to the base class.
 */
using Autofac.Features.Indexed;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class OptionsCacheUpdater: BaseCacheUpdater<OptionsFieldsEx>, IOptionsCacheUpdater
    {
        private readonly Func<IMoexApi> _moexApi;

        public override string UpdateTimeField => "update_date";

        public OptionsCacheUpdater(
            Func<ITypedCache> cache, 
            ILocalStorage storage, 
            IAddInLogger logger, 
            Func<IMoexApi> moexApi) 
            : base(cache, storage, logger)
        {
            _moexApi = moexApi;
        }

        protected override Task<IQueryResult<IEnumerable<OptionsFieldsEx>>> GetDataAsync(DateTime? lastUpdate)
        {

            // lastUpdate goes into UpdateDate unchanged, null included, so one method serves both
            // full and incremental loads.
            var request = new OptionsCacheRequest { UpdateDate = lastUpdate };
            return SelectOptionsAsync(request);
        }

        public async Task<IQueryResult<IEnumerable<OptionsFieldsEx>>> SelectOptionsAsync(OptionsCacheRequest req)
        {
            // The factory is called for every page. Cast to OptionsFieldsEx runs lazily, so a
            // mismatching row fails on enumeration rather than here.
            var result = await AllPagesFetcher.FetchAllPages(req, page => _moexApi.Invoke().OptionsAsync(page));
            return result.Success
                ? QueryResult.FromResult(result.Value.Cast<OptionsFieldsEx>(), result)
                : QueryResult.FromException<IEnumerable<OptionsFieldsEx>>(result.Exception);

        }
    }
}
