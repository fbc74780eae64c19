/*
 * Feeds the trading instruments cache from the info API. It fetches every page of instruments
 * changed since the last update time, or all of them when none is given. It marks itself
 * incremental and reports update_date as its update-time field to the base class.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Autofac.Features.Indexed;
using RennoTra.LocalStorage;
using DataHubAdapter;
using RennoTra.Log;

using RennoTra.Models;
using Efir.DataHub.Models.Models.Info;

namespace RennoTra.Caches
{
    internal class TradingInstrumentsCacheUpdater : BaseCacheUpdater<InstrumentsFieldsEx>, ITradingInstrumentsCacheUpdater
    {
        private readonly ILocalStorage _storage;
        private readonly Func<IInfoApi> _infoApi;

        public override string UpdateTimeField => "update_date";

        public TradingInstrumentsCacheUpdater(
            Func<ITypedCache> cache,
            ILocalStorage storage, 
            IAddInLogger logger, 
            Func<IInfoApi> infoApi) 
            : base(cache, storage, logger)
        {
            _storage = storage;
            _infoApi = infoApi;
        }

        public override bool IncrementalCache => true;

        protected override Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> GetDataAsync(DateTime? lastUpdate)
        {
            return SelectTradingInstrumentsAsync(new TradingInstrumentsRequest { UpdateDate = lastUpdate });
        }

        public Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> SelectTradingInstrumentsAsync(TradingInstrumentsRequest req)
        {
            // The pages already carry the cached element type, so they are returned without a
            // Cast. The info API factory is called again for every page.
            return AllPagesFetcher.FetchAllPages(req, page => _infoApi.Invoke().InstrumentsAsync(page));
        }
    }
}
