/*
 * Fetches RU price history for the requested instruments. It checks the date period, looks the ids
 * up in the securities cache, and queries the history API with the primary ids found. The response
 * is mapped to HistoryFieldsEx and may then be adjusted by UpdateRequestedCodesDistinct.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using DataHubAdapter;

using Efir.DataHub.Models.Models.RUPrice;

using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class RuPriceComProvider : IRuPriceComProvider
    {
        private readonly IRuPriceApi _ruPriceApi;
        private readonly IRuPriceSecuritiesCache _ruPriceSecuritiesCache;
        private readonly IEfirMapper _mapper;

        public RuPriceComProvider(
            IRuPriceApi ruPriceApi,
            IRuPriceSecuritiesCache ruPriceSecuritiesCache,
            IEfirMapper mapper)
        {
            _ruPriceApi = ruPriceApi;
            _ruPriceSecuritiesCache = ruPriceSecuritiesCache;
            _mapper = mapper;
        }

        /// <inheritdoc />
        public async Task<IEnumerable<HistoryFieldsEx>> GetHistoryAsync(
            TypedId[] instrumentIds,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            RuPriceHistoryMethodVersion? version = RuPriceHistoryMethodVersion.GcHistoryProc,
            IEnumerable<string> fields = null)
        {
            (dateFrom, dateTo).EnsureValidPeriod();

            // The lookup tuple is kept because its first item supplies the ids for the API call,
            // and the whole tuple is passed on to UpdateRequestedCodesDistinct.
            var cacheFindResult = _ruPriceSecuritiesCache.FindItems(instrumentIds);

            // An explicitly passed null version is replaced by GcHistoryProc, the same value as
            // the parameter default.
            var result = (
                await _ruPriceApi
                    .HistoryAsync(
                        cacheFindResult.Item1.GetPrimaryIds(),
                        dateFrom,
                        dateTo,
                        version ?? RuPriceHistoryMethodVersion.GcHistoryProc,
                        fields)
                    .ValueOrThrow())
                .MapTo<HistoryFieldsEx>(_mapper);

            // When HasAny reports no requested ids, the mapped result is returned without the code
            // update step.
            return instrumentIds.HasAny()
                ? result.UpdateRequestedCodesDistinct(
                    _ruPriceSecuritiesCache,
                    instrumentIds,
                    cacheFindResult)
                : result;
        }
    }
}
