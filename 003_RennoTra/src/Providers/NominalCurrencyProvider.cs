/*
 * Resolves the nominal currency of instruments by trying sources in a fixed order. The order is
 * the commodity dictionary, the currencies cache, the equity index's faceftname, and finally the
 * risk API. Only the API answer can carry an error text. The batch method runs the
 * single-instrument method for each id through AllPagesFetcher.
 */
using DataHubAdapter;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Caches;
using RennoTra.Log;

namespace RennoTra.Providers
{
    public class NominalCurrencyProvider : INominalCurrencyProvider
    {
        private readonly IDictionaryApi _dictionaryApi;
        private readonly IEquityIndexesProvider _equityIndexes;
        private readonly ICurrenciesCache _currenciesCache;
        private readonly IRiskApi _riskApi;

        public NominalCurrencyProvider(
            IDictionaryApi dictionaryApi, 
            IEquityIndexesProvider equityIndexes,
            ICurrenciesCache currenciesCache,
            IRiskApi riskApi)
        {
            _dictionaryApi = dictionaryApi;
            _equityIndexes = equityIndexes;
            _currenciesCache = currenciesCache;
            _riskApi = riskApi;
        }

        public async Task<NominalCurrencyResponseEx> GetNominalCurrencyAsync(TypedId instrumentCode, DateTime? date, string marketRiskEdition)
        {
            var commodity = _dictionaryApi.GetCommodityCode(instrumentCode.Id);
            if (commodity != null)
            {
                // Commodity codes stop here, so the cache, index and API are never consulted for
                // them.
                return responce(commodity.NominalCurrency, null);
            }

            var currencyDic = _currenciesCache.FindItems(new[] { instrumentCode });

            // Only the first entry found in the cache is used, and only when its value is
            // non-null.
            if (currencyDic.Item1.Any() &&
                currencyDic.Item1.First().Value is { } cur)
            {
                return responce(cur.code, null);
            }

            var index = _equityIndexes.GetIndex(instrumentCode);
            if (index != null)
            {
                return responce(index.faceftname, null);
            }

            // ValueOrThrow turns a failed API call into an exception. An API response that arrives
            // with an Error still produces a result holding both currency and error.
            var res = await _riskApi
                .NominalCurrencyAsync(new NominalCurrencyRequest
                {
                    isin = instrumentCode.Id, date = date, edition = marketRiskEdition
                })
                .ValueOrThrow();

            return responce(res.Currency, res.Error);

            // Every response echoes the requested code and type, so callers can match answers to
            // requests whichever source answered.
            NominalCurrencyResponseEx responce(string cur, string error)
            {
                return new()
                {
                    RequestedCode = instrumentCode.Id,
                    RequestedType = instrumentCode.Type,
                    Currency = cur,
                    Error = error,
                };
            }
        }

        public async Task<IEnumerable<NominalCurrencyResponseEx>> GetNominalCurrenciesAsync(TypedId[] instrumentIds, DateTime? date, string marketRiskEdition)
        {
            // Each single result is wrapped as a QueryResult with no query details. A failure from
            // any instrument surfaces through ValueOrThrow for the whole batch.
            return await AllPagesFetcher
                .FetchAsync(instrumentIds, async (TypedId id) => QueryResult.FromResult(await GetNominalCurrencyAsync(id, date, marketRiskEdition), default(IQueryResult)))
                .ValueOrThrow(nameof(GetNominalCurrenciesAsync));
        }
    }
}
