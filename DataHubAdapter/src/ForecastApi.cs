/*
 * Exposes forecast-market queries of the remote service through IForecastApi. Five parameterless
 * lookups hand a name, the default token, a null request and the client's Post method to the
 * inherited AddAllToCache, so their fetching and caching rules sit in the base class.
 * TargetPricesAsync instead builds text filters over instrument ids, optionally narrowed by market
 * makers, and sends one request per batch through AllPagesFetcher, then merges the outcome with
 * ValueOrFail.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Forecast;
using Efir.DataHub.Models.Requests.V2.Forecast;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.SystemEx;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public class ForecastApi : BaseAdapter, IForecastApi
    {
        internal override string Controller => "Forecast";

        public ForecastApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation)
            : base(client, cache, cancellation)
        { }

        /// <summary>Запрос извещений рынка прогнозов (аналитиков рынка)</summary>
        public Task<IQueryResult<IEnumerable<AnalystsFields>>> AnalystsAsync()
            => AddAllToCache<object, IEnumerable<AnalystsFields>>("Analysts", DefaultToken, null, Client.Post<IEnumerable<AnalystsFields>>);

        /// <summary>Запрос списка эмитентов рынка прогнозов</summary>
        public Task<IQueryResult<IEnumerable<EmitentsFields>>> EmitentsAsync()
            => AddAllToCache<object, IEnumerable<EmitentsFields>>("Emitents", DefaultToken, null, Client.Post<IEnumerable<EmitentsFields>>);

        /// <summary>
        /// Запрос всех маркетмейкеров рынка прогнозов 
        /// </summary>
        public Task<IQueryResult<IEnumerable<MarketMakersFields>>> MarketMakersAsync()
            => AddAllToCache<object, IEnumerable<MarketMakersFields>>("MarketMakers", DefaultToken, null, Client.Post<IEnumerable<MarketMakersFields>>);

        /// <summary>
        /// Same pattern as the lookups above. There is no request body, so the object type argument
        /// is filled by the null passed as the request.
        /// </summary>
        public Task<IQueryResult<IEnumerable<PriceConsensusFields>>> PriceConsensusAsync()
            => AddAllToCache<object, IEnumerable<PriceConsensusFields>>("PriceConsensus", DefaultToken, null, Client.Post<IEnumerable<PriceConsensusFields>>);

        /// <summary>
        /// Запрос всех финансовых инструментов рынка прогнозов
        /// </summary>
        public Task<IQueryResult<IEnumerable<SecuritiesFields>>> SecuritiesAsync()
            => AddAllToCache<object, IEnumerable<SecuritiesFields>>("Securities", DefaultToken, null, Client.Post<IEnumerable<SecuritiesFields>>);

        /// <summary>
        /// Запрос списка всех целевых цен аналитиков
        /// </summary>
        /// <param name="fintoolIds">Идентификаторы финансовых инструментов</param>
        /// <param name="marketMakerIds">Маркетмейкеры</param>
        /// <returns>Список прогнозов аналитиков</returns>
        public Task<IQueryResult<IEnumerable<TargetPricesFieldsEx>>> TargetPricesAsync(IEnumerable<long> fintoolIds, IEnumerable<int> marketMakerIds = null)
        {
            // Built once, before batching, so every batch request repeats the same market-maker
            // condition. When HasAny finds no ids the value is null, and C# string concatenation
            // treats null as empty, so the filter then holds only the fintoolid condition.
            // Otherwise the two conditions are joined with " and ".
            var marketMakersFilter = marketMakerIds.HasAny()? " and " + marketMakerIds.CreateInFilter("id_market_maker") : null;
            // Each batch of instrument ids becomes its own TargetPricesRequest whose filter starts
            // with the fintoolid condition. Every request is posted to TargetPrices, and
            // ValueOrFail turns the collected results into the one query result returned.
            return AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new TargetPricesRequest
            {
                filter = batch.CreateInFilter("fintoolid") + marketMakersFilter
            }), request => Client.Post<IEnumerable<TargetPricesFieldsEx>>("TargetPrices", DefaultToken, request)).ValueOrFail();
        }
    }
}
