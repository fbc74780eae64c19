/*
 * Declares queries for Moex data: boards, futures, options, securities, trading history, dividend
 * yield, stocks, security groups and Ncc risk parameters. Most members are asynchronous and wrap
 * results in IQueryResult. GetOptions and GetSecurities are synchronous counterparts of
 * OptionsAsync and SecuritiesAsync with the same request types, and the TradingSession overload of
 * HistoryFullAsync returns bare rows. History comes in single-request, batch and test-batch forms;
 * the wrapped batch forms take a delegate that maps (code, id) pairs to TypedId values.
 */
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	/// <summary>
	/// Доступ к информации Groupe Moex.
	/// </summary>
	public interface IMoexApi
	{
        /// <summary>
        /// Boards and security groups return one response object rather than a list of rows.
        /// </summary>
        Task<IQueryResult<BoardsResponse>> BoardsAsync();
        /// <summary>
        /// Futures, options and securities take cacheable request types and a nullable cancellation
        /// token that defaults to null.
        /// </summary>
        Task<IQueryResult<IEnumerable<FuturesFieldsEx>>> FuturesAsync(FuturesCacheRequest request, CancellationToken? token = null);

		/// <summary>
		/// Single-request history; the batch forms below accept many requests of this same type.
		/// </summary>
		Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryAsync(HistoryRequest request);

        /// <summary>
        /// История по пакету запросов: строки всех запросов одним списком по дате торгов; ошибка любого запроса - ошибка пакета
        /// </summary>
        Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryFullAsync(IEnumerable<HistoryRequest> requests, Func<IEnumerable<(string code, long? id)>, IEnumerable<TypedId>> codes, SessionType session);

        /// <summary>
        /// История по пакету запросов (ошибка - исключение)
        /// </summary>
        Task<IEnumerable<HistoryBaseFields>> HistoryFullAsync(IEnumerable<HistoryRequest> requests, TradingSession session);

        /// <summary>
        /// История по пакету запросов из тестового метода истории сервиса
        /// </summary>
        Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryFullTestAsync(IEnumerable<HistoryRequest> requests, Func<IEnumerable<(string code, long? id)>, IEnumerable<TypedId>> codes);
        Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> HistoryColumnsAsync();
        Task<IQueryResult<IEnumerable<OptionsFieldsEx>>> OptionsAsync(OptionsCacheRequest request, CancellationToken? token = null);
        Task<IQueryResult<IEnumerable<SecColumnsFields>>> SecColumnsAsync();
        Task<IQueryResult<IEnumerable<SecuritiesFieldsEx>>> SecuritiesAsync(MoexSecuritiesCacheRequest request, CancellationToken? token = null);

        /// <summary>
        /// Фьючерсы по фильтру
        /// </summary>
        Task<IQueryResult<IEnumerable<FuturesFieldsEx>>> GetFuturesFrom(string filter);

        /// <summary>
        /// Опционы (с ожиданием ответа)
        /// </summary>
        IQueryResult<IEnumerable<OptionsFieldsEx>> GetOptions(OptionsCacheRequest request);

        /// <summary>
        /// Инструменты Мосбиржи (с ожиданием ответа)
        /// </summary>
        IQueryResult<IEnumerable<SecuritiesFieldsEx>> GetSecurities(MoexSecuritiesCacheRequest request);
        Task<IQueryResult<IEnumerable<DividendYieldFieldsEx>>> DividendYieldAsync(DividendYieldRequest request);
        Task<IQueryResult<IEnumerable<DerivativesUderlyingAssetFields>>> DerivativeUnderlyingAssetsAsync();
        /// <summary>
        /// Calling with no argument picks this overload, since the request defaults to null and the
        /// array overload below has a required parameter.
        /// </summary>
        Task<IQueryResult<IEnumerable<NccStatParamsFuturesFieldsEx>>> NccStatParamsFuturesAsync(NccStatParamsFuturesRequest request = null);
        /// <summary>
        /// Статистические параметры фьючерсов по идентификаторам параметров (один запрос на пакет фильтров)
        /// </summary>
        Task<IQueryResult<IEnumerable<NccStatParamsFuturesFieldsEx>>> NccStatParamsFuturesAsync(NccStatParamsFuturesFilterRequest[] request);
        Task<IQueryResult<IEnumerable<StocksFields>>> StocksAsync(StocksRequest request);
        Task<IQueryResult<IEnumerable<StockBoardsFields>>> StockBoardsAsync(StockBoardsRequest request);
        Task<IQueryResult<SecurityGroupsResponse>> SecurityGroupsAsync();
        /// <summary>
        /// The Ncc risk request types come from DataHubAdapter.Extensions rather than from the
        /// DataHub request models.
        /// </summary>
        Task<IQueryResult<IEnumerable<NccMarketRiskFieldsEx>>> NccMarketRiskAsync(DataHubAdapter.Extensions.NccMarketRiskRequest request);
        Task<IQueryResult<IEnumerable<NccMarketRiskCurrencyFields>>> NccMarketRiskCurrencyAsync(DataHubAdapter.Extensions.NccMarketRiskCurrencyRequest request);
        Task<IQueryResult<IEnumerable<NccMarketRiskFields>>> NccMarketRiskFondAsync(DataHubAdapter.Extensions.NccMarketRiskFondRequest request);
        Task<IQueryResult<IEnumerable<NccIndicativeRiskCurrencyFields>>> NccIndicativeRiskCurrencyAsync(DataHubAdapter.Extensions.NccIndicativeRiskCurrencyRequest request);
        Task<IQueryResult<IEnumerable<NccIndicativeRiskFondFields>>> NccIndicativeRiskFondAsync(DataHubAdapter.Extensions.NccIndicativeRiskFondRequest request);
        /// <summary>
        /// Takes the same currency request type as NccIndicativeRiskCurrencyAsync and returns the
        /// same row type; only the method name differs.
        /// </summary>
        Task<IQueryResult<IEnumerable<NccIndicativeRiskCurrencyFields>>> NccIndicativeRiskFuturesAsync(DataHubAdapter.Extensions.NccIndicativeRiskCurrencyRequest  request);
        /// <summary>
        /// These two take one fintool id and a required start and end date instead of a request
        /// object, and share the percent-risk row type.
        /// </summary>
        Task<IQueryResult<IEnumerable<NccPercentRiskFields>>> GetNccPercentRiskCurrencyAsync(long fintoolId, System.DateTime startDate, System.DateTime endDate);
        Task<IQueryResult<IEnumerable<NccPercentRiskFields>>> GetNccPercentRiskFondAsync(long fintoolId, System.DateTime startDate, System.DateTime endDate);
    }
}
