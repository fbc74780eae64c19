/*
 * Exposes index and indicator queries of the remote service through IIndicatorApi. Calls over
 * instrument ids or curve terms split their input with Prepare100Batch, fetch every page of each
 * batch request through AllPagesFetcher.FetchAllPages, and merge the results with ValueOrFail.
 * ListAsync and RiskFreeAsync send a single request instead. CurveRatesExtAsync does its own
 * merging: it waits for all batch responses, then either flattens them into one list of rates or
 * returns the first failure.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Requests.V2.Indicator;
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
    public class IndicatorApi : BaseAdapter, IIndicatorApi
    {
        internal override string Controller => "Indicator";
        public IndicatorApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        {}

        /// <summary>
        /// Запрос значений составляющих инструментов
        /// </summary>
        /// <param name="fintoolids">Идентификаторы финансовых инструментов</param>
        /// <param name="dtFrom">Дата начала выборки</param>
        public Task<IQueryResult<IEnumerable<ConstituentFields>>> ConstituentsAsync(IEnumerable<long> fintoolids, DateTime? dtFrom, DateTime? dtTo)
            => fintoolids.Prepare100Batch(batch => new ConstituentsRequest {fintoolIds = batch, dateFrom = dtFrom, dateTo = dtTo}).FetchAsync(request =>
                    AllPagesFetcher.FetchAllPages<ConstituentsRequest, ConstituentFields>(request, page => Client.Post<IEnumerable<ConstituentFields>>("Constituents", DefaultToken, page)))
                .ValueOrFail();

        /// <summary>
        /// Sends one request carrying the caller's filter, not split into batches. FetchAllPages
        /// gathers its pages, and its result is returned directly with no ValueOrFail step.
        /// </summary>
        public Task<IQueryResult<IEnumerable<ListFields>>> ListAsync(string filter) =>
            AllPagesFetcher.FetchAllPages<IndexesCacheRequest, ListFields>(new IndexesCacheRequest {filter = filter},
                page => Client.Post<IEnumerable<ListFields>>("List", DefaultToken, page));

        /// <summary>
        /// Запрос безрисковой процентной ставки по указанной бенчмарковой кривой с плавающим окончанием на указанную дату
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<RiskFreeFields>>> RiskFreeAsync(DateTime date, string curveCode, int numDecimals = 4, RiskDateType dateType = RiskDateType.Exact) =>
            Client.Post<IEnumerable<RiskFreeFields>>("RiskFree", DefaultToken, new RiskFreeRequest {Date = date, CurveCode = curveCode, NumDecimals = numDecimals, DateType = dateType.ToString()});

        /// <summary>
        /// Terms are batched like instrument ids elsewhere, so the rates of one call can come from
        /// several responses that are concatenated into one list.
        /// </summary>
        public async Task<IQueryResult<IEnumerable<CurveRatesEx>>> CurveRatesExtAsync(DateTime date, CurveType curveCode, double[] terms, int numDecimals = 4, bool pointType = true, bool curveType = true, RiskDateType dateType = RiskDateType.Exact)
        {
            // Every batch request repeats the same date, curve and options; only Terms changes.
            // The curve enum is sent as the text from GetEnumDescription, and dateType is sent as
            // its enum name via ToString.
            var response = await terms.Prepare100Batch(
				batch => new CurveRatesExtRequest()
				{
					Date = date,
					CurveCode = curveCode.GetEnumDescription(),
					CurveType = curveType,
					Terms = batch,
					NumDecimals = numDecimals,
					PointType = pointType,
                    DateType = dateType.ToString()
                })
                .FetchAsync(request => Client.Post<CurveRatesExtResponse>("curve-rates-ext", DefaultToken, request));
            // A single failed batch fails the whole call: it goes to QueryResult.FromException,
            // and rates from successful batches are dropped. With no failure, each curve rate
            // becomes a CurveRatesEx that copies Date and the MAE, MSE, R2 and RMSE values of the
            // response it came from. For example, two batches returning 3 and 2 rates give 5 rows,
            // and the first 3 share the first response's criteria.
            var failedResponse = response.FirstOrDefault(v => v.Fail);
            return failedResponse == null
                ? response.SelectMany(v => v.Value.CurveRates.Select(cr => new CurveRatesEx
                {
                    Date = v.Value.Date,
                    CurveRate = cr.CurveRate,
                    Term = cr.Term,
                    MAE = v.Value.QualityCriteria.MAE,
                    MSE = v.Value.QualityCriteria.MSE,
                    R2 = v.Value.QualityCriteria.R2,
                    RMSE = v.Value.QualityCriteria.RMSE
                })).FromResult()
                : QueryResult.FromException<IEnumerable<CurveRatesEx>>(failedResponse);
        }
    }
}
