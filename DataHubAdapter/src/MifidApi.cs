/*
 * Requests trade statistics of the remote service for sets of instruments through IMifidApi. Each
 * method follows the same pipeline: Prepare100Batch turns the instrument ids into one request per
 * batch, and FetchAsync runs each request through AllPagesFetcher.FetchAllPages so that every page
 * of that batch is collected. ValueOrFail then merges the per-batch results into one query result.
 * The methods differ only in the request type, the endpoint name and which period and option
 * fields are copied into each request, and the aggregated and by-day variants take the same seven
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Requests.V2.Mifid;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.SystemEx;
using Microsoft.IdentityModel.Tokens;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    /// <summary>
    /// Holds no state beyond what BaseAdapter keeps, and each call builds fresh request objects.
    /// Scalar arguments such as tradeDateStart, actualOnDate, tradeGroupCode, useFilters and
    /// useRestoredVolumes are copied unchanged into every batch request, so one call applies one
    /// period and one set of options to all its batches. Optional arguments left null are sent as
    /// null, and GetTradeStatStartDatesAsync sends only the ids.
    /// </summary>
    public class MifidApi : BaseAdapter, IMifidApi
    {
        /// <summary>
        /// Passes the client, memory cache and cancellation source to BaseAdapter unchanged. The
        /// value "Mifid" comes from the Controller override below.
        /// </summary>
        public MifidApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation)
            : base(client, cache, cancellation)
        { }

        /// <summary>
        /// Like the other methods in this class, GetStatsAggregatedAsync uses the page collector,
        /// so every batch yields the rows of all its pages.
        /// </summary>
        internal override string Controller => "Mifid";

        /// <summary>
        /// Запрос отфильтрованной статистики по сделкам для инструментов из выборки за выбранный период действия указанной или любой (по умолчанию) методики
        /// </summary>
        public Task<IQueryResult<IEnumerable<TradeFiltersFieldsEx>>> GetTradeFiltersAsync(IEnumerable<long> fintoolIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null) =>
            fintoolIds.Prepare100Batch(batch => new TradeFiltersRequest
            {
                FintoolIds = batch,
                TradeDateStart = tradeDateStart,
                TradeDateEnd = tradeDateEnd,
                ActualOnDate = actualOnDate
            }).FetchAsync(request =>
                AllPagesFetcher.FetchAllPages<TradeFiltersRequest, TradeFiltersFieldsEx>(request, page => Client.Post<IEnumerable<TradeFiltersFieldsEx>>("TradeFilters", DefaultToken, page)))
                .ValueOrFail();

        /// <summary>
        /// Запрос дат начала действия методик
        /// </summary>    
        public Task<IQueryResult<IEnumerable<TradeStatStartDatesFieldsEx>>> GetTradeStatStartDatesAsync(IEnumerable<long> fintoolIds) =>
            fintoolIds.Prepare100Batch(batch => new TradeStatStartDatesRequest
            {
                FintoolIds = batch
            }).FetchAsync(request =>
                AllPagesFetcher.FetchAllPages<TradeStatStartDatesRequest, TradeStatStartDatesFieldsEx>(request, page =>
                    Client.Post<IEnumerable<TradeStatStartDatesFieldsEx>>("TradeStatStartDates", DefaultToken, page)))
                .ValueOrFail();

        /// <summary>
        /// Запрос агрегированной по дням статистики по сделкам для инструментов из выборки за выбранный период действия методики
        /// </summary>
        public Task<IQueryResult<IEnumerable<TradeStatsAggregatedFieldsEx>>> GetStatsAggregatedAsync(
            IEnumerable<long> fintoolIds,
            DateTime tradeDateStart,
            DateTime? tradeDateEnd = null,
            DateTime? actualOnDate = null,
            int? tradeGroupCode = null,
            bool? useFilters = null,
            bool? useRestoredVolumes = null) =>
            fintoolIds.Prepare100Batch(batch => new TradeStatsAggregatedRequest
            {
                FintoolIds = batch,
                TradeDateStart = tradeDateStart,
                TradeDateEnd = tradeDateEnd,
                ActualOnDate = actualOnDate,
                TradeGroupCode = tradeGroupCode,
                UseFilters = useFilters,
                UseRestoredVolumes = useRestoredVolumes
            }).FetchAsync(request =>
                AllPagesFetcher.FetchAllPages<TradeStatsAggregatedRequest, TradeStatsAggregatedFieldsEx>(request, page =>
                    Client.Post<IEnumerable<TradeStatsAggregatedFieldsEx>>("TradeStatsAggregated", DefaultToken, page)))
                .ValueOrFail();
        

        /// <summary>
        /// Запрос покалендарной статистики по сделкам для инструментов из выборки за выбранный период действия методики
        /// </summary>
        public Task<IQueryResult<IEnumerable<TradeStatsByDaysFieldsEx>>> GetTradeStatsByDaysAsync(
            IEnumerable<long> fintoolIds,
            DateTime tradeDateStart,
            DateTime? tradeDateEnd = null,
            DateTime? actualOnDate = null,
            int? tradeGroupCode = null,
            bool? useFilters = null,
            bool? useRestoredVolumes = null) =>
            fintoolIds.Prepare100Batch(batch => new TradeStatsByDaysRequest
            {
                FintoolIds = batch,
                TradeDateStart = tradeDateStart,
                TradeDateEnd = tradeDateEnd,
                ActualOnDate = actualOnDate,
                TradeGroupCode = tradeGroupCode,
                UseFilters = useFilters,
                UseRestoredVolumes = useRestoredVolumes
            }).FetchAsync(request =>
                AllPagesFetcher.FetchAllPages<TradeStatsByDaysRequest, TradeStatsByDaysFieldsEx>(request, page =>
                        Client.Post<IEnumerable<TradeStatsByDaysFieldsEx>>("TradeStatsByDays", DefaultToken, page)))
                .ValueOrFail();
    }
}
