using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;

using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Contract for the risk section of the data service; every call is asynchronous and returns an
    /// IQueryResult wrapper rather than the bare payload, so callers check that wrapper before
    /// reading data.
    /// </summary>
    public interface IRiskApi
    {
        //Амортизации
        Task<IQueryResult<AmortisationsResponse>> AmortisationsAsync(AmortisationsRequest request);
        //Получение параметров расчета для расчета нормативов достаточности собственных средств
        Task<IQueryResult<CapitalAdequacyResponse>> CapitalAdequacyParamsAsync(CapitalAdequacyParamsRequest request);
        //Доходность к погашению купонных облигаций
        Task<IQueryResult<CouponYieldResponse>> CouponYieldAsync(CouponYieldRequest request);
        //Ставка дисконтирования капитала
        Task<IQueryResult<EquityRiskRateResponse>> EquityRiskRateAsync(EquityRiskRateRequest request);
        //Справедливая стоимость
        Task<IQueryResult<FairValueResponseEx>> FairValueAsync(FairValueRequestEx request);
        //Замороженные параметры для группы финансовых инструментов
        Task<IQueryResult<IEnumerable<FrozenRiskParam>>> FrozenRiskGroupParamsAsync(FrozenRiskGroupParamRequest request);
        //Получение величины рыночной премии за низкую ликвидность (V2)
        Task<IQueryResult<TResponse>> LiquidityAdjustment2Async<TRequest, TResponse>(TRequest request)
            where TRequest : LiquidityAdjustment2Request, new()
            where TResponse : LiquidityAdjustmentResponse, new();
        //Расчетные параметры рынка ценных бумаг с учетом ликвидности (a,b,c,h)
        Task<IQueryResult<IEnumerable<TResponse>>> LiquidityParamsAsync<TRequest, TResponse>(TRequest request) where TRequest : LiquidityParamsRequest, new() where TResponse : LiquidityParamsFields, new();
        //получение рейтинга ликвидности ценных бумаг (EquityRiskPremium2)
        Task<IQueryResult<IEnumerable<LiquidityRatingFields>>> LiquidityRatingAsync(IEnumerable<long> fintoolIds, DateTime date);
        //Данные на перерасчет рыночного риска
        Task<IQueryResult<IEnumerable<MarketRiskDataFields>>> MarketRiskDataAsync(MarketRiskDataRequest request);
        //Расчет стоимости опционного контракта для оценки PFE
        Task<IQueryResult<OptionValuesFieldsEx>> OptionValuesAsync(OptionValuesRequestEx request);
        //Прогнозируемые дивиденды ликвидных акций
        Task<IQueryResult<PfiParamsResponseEx>> PfiParamsAsync(PfiParamsRequestEx request);
        //Получение даты расчета рисковых параметров
        Task<IQueryResult<RiskDateResponse>> RiskDateAsync(RiskDateRequest request);
        //Параметры риова для эмитента
        Task<IQueryResult<RiskGroupResponse>> RiskGroupAsync(RiskGroupRequest request);
        //Получение правила для группы рисков (используемой для расчета кредитного риска)
        Task<IQueryResult<RiskGroupRuleResponse>> RiskGroupRuleAsync(RiskGroupRuleRequest request);
        //Расчет кредитного риска по методологии ПФР421
        Task<IQueryResult<Rule421Response>> Rule421Async(Rule421Request request);
        //Расчет рыночного риска
        Task<IQueryResult<TResponse>> VarDataAsync<TResponse>(VarDataRequest request) where TResponse : VarDataResponse, new();
        //Расчет матрицы VaR рыночного риска ссудо-сберегательных инструментов
        Task<IQueryResult<VarMatrixResponse>> VarMatrixAsync(VarMatrixRequest request);
        //Корпоративная инвестиционная классификация
        Task<IQueryResult<IEnumerable<CorpInvestClassFieldsEx>>> CorpInvestClassAsync(
            IEnumerable<long> fininstIds,
            DateTime date,
            DateTime? actualDate,
            CreditQuality creditQuality = CreditQuality.Primary,
            bool isConsider214FZ = true);
        //Наличие соответствия признакам для оценки финансового инструмента по справедливой стоимости через прибыль или убыток
        Task<IQueryResult<HasRiskResponse>> InstrumentHasRiskAsync(InstrumentHasRiskRequest request);
        //Нoминал в валюте
        Task<IQueryResult<NominalCurrencyResponseEx>> NominalCurrencyAsync(NominalCurrencyRequest request);
        /// <summary>
        /// Takes a date range rather than a single date, plus a free text filter passed alongside
        /// the identifiers.
        /// </summary>
        Task<IQueryResult<IEnumerable<BankBaselClassFieldsEx>>> GetBankBaselClassAsync(IEnumerable<long> fininstIds, DateTime dateFrom, DateTime dateTo, string filter);
        //Получение правила HLA
        Task<IQueryResult<IEnumerable<RuleHlaFieldsEx>>> RuleHLA(RuleHlaRequest request);
        /// <summary>
        /// The defaults describe the usual case: funding and frozen dates on, every special
        /// treatment flag off and credit quality 1; a caller that omits an argument gets that
        /// value, so any flag that matters must be passed explicitly.
        /// </summary>
        Task<IQueryResult<IEnumerable<CapitalAdequacyFinalizedFieldsEx>>> CapitalAdequacyFinalizedAsync(IEnumerable<long> fintoolIds, DateTime date, bool funding = true, bool useFrozenDates = true, DateTime? positionOpenDate = default, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false, bool hasRisk647p = false, bool non2732uDepos = false, bool notDerecognizedSecurities = false, int creditQuality = 1, bool hasDefault = false, bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false);
        /// <summary>
        /// The date is nullable here, unlike most risk calls, and identifiers come as an array
        /// rather than an enumerable.
        /// </summary>
        Task<IQueryResult<IEnumerable<FiduciaryBoundariesFields>>> FiduciaryBoundariesAsync(long[] fintoolIds, DateTime? date);
        //Параметры группы финансового инструмента
        Task<IQueryResult<IEnumerable<RiskGroupParamsListFields>>> RiskGroupParamsListAsync();
        //Вычет из стоимости обеспечения сделки РЕПО 139.1.1.17 Положения Банка России №242-П
        Task<IQueryResult<RepoDiscount139Response>> RepoDiscount139Async(string isin, DateTime date, bool useFrozenDates = false);
        //Амортизации по каждому запросу пакета (ошибки собираются, не прерывая пакет)
        Task<BatchQueryResult<AmortisationsRequest, AmortisationsResponse>> GetAmortisationAsync(IEnumerable<AmortisationsRequest> requests, CancellationToken cancellationToken);
        //Параметры ПФИ по каждому запросу пакета (без ответов на неуспешные запросы)
        Task<IEnumerable<PfiParamsResponseEx>> GetPfiParamsAsync(IEnumerable<PfiParamsRequestEx> requests, CancellationToken cancellationToken);
        //Справедливая стоимость по каждому запросу пакета (без ответов на неуспешные запросы)
        Task<IEnumerable<FairValueResponseEx>> GetFairValueAsync(IEnumerable<FairValueRequestEx> requests, CancellationToken cancellationToken);
        //Замороженные параметры групп риска по каждому запросу пакета (без ответов на неуспешные запросы)
        Task<IEnumerable<FrozenRiskParam>> GetFrozenRiskGroupParamsAsync(IEnumerable<FrozenRiskGroupParamRequest> requests, CancellationToken cancellationToken);
        //Параметры ПФИ по инструментам; первая ошибка - ошибка всего пакета
        Task<IQueryResult<IEnumerable<PfiParamsResponseEx>>> GetPfiParamsFintoolAsync(PfiParamsRequestEx[] requests);
        //Стоимости опционов; первая ошибка - ошибка всего пакета
        Task<IQueryResult<IEnumerable<OptionValuesFieldsEx>>> GetOptionValuesAsync(OptionValuesRequestEx[] requests);
    }
}
