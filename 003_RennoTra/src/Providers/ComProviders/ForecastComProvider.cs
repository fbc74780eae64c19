/*
 * Wraps the forecast API. Each list method awaits its API call and unwraps the result with
 * ValueOrThrow, and analysts are further filtered with Is() on name_rus. Target prices take the
 * longest path. Requested instrument ids are resolved against a cache built from the forecast
 * securities list. Optional market makers are checked against their own cache, and only the
 * resolved primary ids go to the API. The returned rows get requested-code details attached, and
 * the generic not-found text is swapped for a forecast-specific message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Forecast;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers.ComProviders
{
    public class ForecastComProvider : IForecastComProvider
    {
        private readonly IForecastApi _forecastApi;
        private readonly IEfirMapper _mapper;

        public ForecastComProvider(IForecastApi forecastApi, IEfirMapper mapper) =>
            (_forecastApi, _mapper) = (forecastApi, mapper);

        public async Task<IEnumerable<AnalystsFields>> GetAnalystsAsync() =>
            (await _forecastApi.AnalystsAsync().ValueOrThrow()).Where(v => v.name_rus.Is());

        public Task<IEnumerable<EmitentsFields>> GetEmitentsAsync() =>
            _forecastApi.EmitentsAsync().ValueOrThrow();

        public Task<IEnumerable<MarketMakersFields>> GetMarketMakersAsync() =>
            _forecastApi.MarketMakersAsync().ValueOrThrow();

        public Task<IEnumerable<PriceConsensusFields>> GetPriceConsensusAsync() =>
            _forecastApi.PriceConsensusAsync().ValueOrThrow();

        public Task<IEnumerable<SecuritiesFields>> GetSecuritiesAsync() =>
            _forecastApi.SecuritiesAsync().ValueOrThrow();

        public async Task<IEnumerable<TargetPricesFieldsEx>> GetTargetPricesAsync(TypedId[] instrumentTypedIds, TypedId[] marketMakers = null)
        {
            var cacheName = "Ценные бумаги";
            // The securities list is fetched on every call and handed to the factory as the lookup
            // source, mapped to the extended securities type.
            var cache = SimpleCacheFactory.GetForecastSecuritiesCache((await GetSecuritiesAsync()).MapTo<ForecastSecuritiesFieldsEx>(_mapper));
            var findResult = cache.FindItems(instrumentTypedIds);
            // This is the not-found text the shared lookup produces for this cache name, so
            // replaceNotFound can recognise it by exact string equality.
            var notFoundDescr = FindResult.NotFound.GetErrorText(null, cacheName);

            // Changes items in place and returns the same sequence. Only errors equal to
            // notFoundDescr are rewritten, and any other error text passes through unchanged.
            IEnumerable<TargetPricesFieldsEx> replaceNotFound(IEnumerable<TargetPricesFieldsEx> items)
            {
                items.ForEach(v =>
                {
                    if (v.RequestedCodeError == notFoundDescr)
                        v.RequestedCodeError = "Не найден среди прогнозируемых инструментов";
                });
                return items;
            }

            // When no requested id resolves, the API is not called and UpdateRequestedCodes starts
            // from an empty row set, so the result comes only from the lookup outcome.
            if (findResult.Item1.Count == 0)
            {
                return replaceNotFound(Enumerable.Empty<TargetPricesFieldsEx>()
                    .UpdateRequestedCodes(cache, instrumentTypedIds, cacheName, findResult));
            }

            async Task<IEnumerable<int>> getMarketMakers()
            {
                // A null or empty marketMakers argument yields null, which is passed to
                // TargetPricesAsync as the market maker filter.
                if (marketMakers.HasNothing()) return null;
                var (found, notFound) = SimpleCacheFactory.GetMarketMakersCache(await GetMarketMakersAsync()).FindItems(marketMakers);
                // A single unresolved market maker fails the whole request with an exception
                // listing the bad ids, instead of being reported per row.
                if (notFound.Any())
                    throw new Exception($"Указаны невалидные значения маркетмейкеров: {notFound.Keys.GetIds().Join(", ")}");
                return found.Values.Select(v => v.id);
            }

            // getMarketMakers runs only after the empty-instrument check, so a request with no
            // resolvable instruments never validates its market makers.
            var rows = await _forecastApi.TargetPricesAsync(
                findResult.Item1.GetPrimaryIds(), await getMarketMakers()).ValueOrThrow();

            return replaceNotFound(rows
                .UpdateRequestedCodes(cache, instrumentTypedIds, cacheName, findResult));
        }
    }
}
