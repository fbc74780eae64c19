/*
 * Fetches trade statistics and trade-filter records for instruments through the fin-tool cache and
 * the MiFID API, then labels the results with the identifiers the caller asked for. Each public
 * method runs the same sequence. First it resolves the caller's typed ids in the cache, returning
 * the cache's error result if that fails. Then it queries the API with the resolved primary ids
 * and unwraps the response. Last, it re-attaches the requested codes using the same lookup result.
 * The cache lookup must come first, because its result supplies both the ids sent to the API and
 * the mapping applied afterwards.
 */
using DataHubAdapter;
using Efir.DataHub.Models;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.SystemEx;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class MifidComProvider : IMifidComProvider
    {
        private readonly IMifidApi _mifidApi;
        private readonly IFinToolCache _fintoolCache;

        public MifidComProvider(
            IMifidApi mifidApi,
            IFinToolCache fintoolCache,
            IAddInLogger logger)
        {
            _mifidApi = mifidApi;
            _fintoolCache = fintoolCache;
        }

        public async Task<IEnumerable<TradeStatsAggregatedFieldsEx>> GetTradeStatsAggregatedAsync(
            TypedId[] instrumentTypedIds,
            DateTime tradeDateStart,
            DateTime? tradeDateEnd = null,
            DateTime? actualOnDate = null,
            int? tradeGroupCode = null,
            bool useFilters = false, 
            bool useRestoredVolumes = true)
        {
            // If the ids cannot be resolved, the cache's error result is returned as the sequence
            // itself and the API is never called.
            if (!_fintoolCache
                .TryFindItems<TradeStatsAggregatedFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;

            // The API receives primary ids, not the caller's ids. UpdateRequestedCodesDistinct
            // uses findResult to tie each record back to a requested id. The ForEach then
            // overwrites code with RequestedCode, so callers see their own identifiers in the
            // output.
            var resultData = (await _mifidApi
                .GetStatsAggregatedAsync(findResult.GetPrimaryIds(), tradeDateStart, tradeDateEnd, actualOnDate, tradeGroupCode, useFilters, useRestoredVolumes))
                .ValueOrThrow()
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult, false)
                .ForEach(r => r.code = r.RequestedCode);

            return resultData;
        }

        /// <summary>
        /// Follows the same lookup, query and relabel pipeline, filtered only by a trade-date range
        /// and an optional as-of date.
        /// </summary>
        public async Task<IEnumerable<TradeFiltersFieldsEx>> GetTradeFiltersAsync(
            TypedId[] instrumentTypedIds,
            DateTime tradeDateStart,
            DateTime? tradeDateEnd = null,
            DateTime? actualOnDate = null)
        {
            if (!_fintoolCache
                .TryFindItems<TradeFiltersFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;

            var resultData = (await _mifidApi
                .GetTradeFiltersAsync(findResult.GetPrimaryIds(), tradeDateStart, tradeDateEnd, actualOnDate))
                .ValueOrThrow()
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult, false)
                .ForEach(r => r.code = r.RequestedCode);

            return resultData;
        }

        /// <summary>
        /// Takes the same parameters as GetTradeStatsAggregatedAsync and follows the same steps;
        /// only the API method called differs.
        /// </summary>
        public async Task<IEnumerable<TradeStatsByDaysFieldsEx>> GetTradeStatsByDaysAsync(
            TypedId[] instrumentTypedIds,
            DateTime tradeDateStart,
            DateTime? tradeDateEnd = null,
            DateTime? actualOnDate = null,
            int? tradeGroupCode = null,
            bool useFilters = false,
            bool useRestoredVolumes = true)
        {
            if (!_fintoolCache
                .TryFindItems<TradeStatsByDaysFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;

            var resultData = (await _mifidApi
                .GetTradeStatsByDaysAsync(findResult.GetPrimaryIds(), tradeDateStart, tradeDateEnd, actualOnDate, tradeGroupCode, useFilters, useRestoredVolumes))                
                .ValueOrThrow()
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult, false)
                .ForEach(r => r.code = r.RequestedCode);

            return resultData;
        }

        /// <summary>
        /// Only instrument ids are passed here; the API receives no date range or flags.
        /// </summary>
        public async Task<IEnumerable<TradeStatStartDatesFieldsEx>> GetTradeStatStartDatesAsync(TypedId[] instrumentTypedIds)
        {
            if (!_fintoolCache
                .TryFindItems<TradeStatStartDatesFieldsEx>(instrumentTypedIds, out var findResult, out var errorResult))
                return errorResult;

            var resultData = (await _mifidApi
                .GetTradeStatStartDatesAsync(findResult.GetPrimaryIds()))
                .ValueOrThrow()
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult, false)
                .ForEach(r => r.code = r.RequestedCode);

            return resultData;
        }
    }
}
