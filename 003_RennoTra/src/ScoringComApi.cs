/*
 * Exposes issuer scoring, KMV PD, scoring-model reference data, ownership and custom-scoring
 * requests to COM. Methods up to GetScoringExtFields use the emitent provider; those from
 * GetCompanyOwners on use the scoring provider. Both providers are resolved from Container at
 * construction. Nearly every method passes its metadata, this instance, an async provider method
 * or small adapting lambda, and its raw arguments to MakeComCallAsync, then converts the outcome
 * to a table, a double or a raw value. The two extended-scoring lookups drop the columns named in
 * _excludeFields, and KmvEmitents alone calls its provider synchronously.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Reflection;

using Efir.DataHub.Models.Models.Emitent;
using RennoTra.Caches;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;

using Common;

namespace RennoTra
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients reach these
    /// members through IScoringComApi.
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Emitent")]
    [Guid("80159FEB-714D-4835-ADB2-7EDF970A3D5C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ScoringComApi : BaseComApi, IScoringComApi
    {
        /// <summary>
        /// Serves the scoring, KMV, statistics and model-reference methods.
        /// </summary>
        private readonly IEmitentComProvider _emitentProvider = Container.Resolve<IEmitentComProvider>();
        /// <summary>
        /// Serves the ownership, corrected-PD, custom-scoring and company-profile methods.
        /// </summary>
        private readonly IScoringComProvider _scoringProvider = Container.Resolve<IScoringComProvider>();

        /// <summary>
        /// Attribute arguments must be compile-time constants, so the shared parameter descriptions
        /// are const strings reused across methods.
        /// </summary>
        private const string NONEXPIRED_DESCR = "Флаг возврата только тех скорингов, которые по дате окончания отчетности отстоят от даты запроса не более чем на 400 дней";
        /// <summary>
        /// Shown to COM tooling as the description of source; this class itself forwards source
        /// without checking it.
        /// </summary>
        private const string SOURCE_DESCR = "Тип отчетности: 0 - РСБУ, 1 – МСФО. Если не задан, то будет получена наиболее актуальная на дату запись без учета типа отчетности.";

        /// <summary>
        /// fininstids goes to the provider as the raw COM value, whereas GetScoringExtByIds
        /// converts ids itself. source defaults to null, model to 0 and nonExpiredOnly to true.
        /// </summary>
        [Description("Получить скоринги компаний")]
        public ITableResult GetScoringByIds(object fininstids, DateTime date, [Optional, DefaultParameterValue(null), Description(SOURCE_DESCR)] object source, int model = 0, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringByIdsAsync, fininstids, date, source, model, nonExpiredOnly).GetTableResult();

        /// <summary>
        /// Same arguments as GetScoringByIds, but takes codes instead of issuer ids and calls the
        /// by-codes provider method.
        /// </summary>
        [Description("Получить скоринги компаний")]
        public ITableResult GetScoringByCodes(object codes, DateTime date, [Optional, DefaultParameterValue(null), Description(SOURCE_DESCR)] object source, int model = 0, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringByCodesAsync, codes, date, source, model, nonExpiredOnly).GetTableResult();

        /// <summary>
        /// The lambda receives ids as long[] and wraps them with ToTypedIds under the fininstid
        /// type, so the id and code variants share GetScoringExtAsync. The resulting table then
        /// loses the columns listed in _excludeFields.
        /// </summary>
        [Description("Получить расширенные скоринговые значения по компании за период отчетности")]
        public ITableResult GetScoringExtByIds(object fininstids, DateTime date, [Optional, DefaultParameterValue(null), Description(SOURCE_DESCR)] object source, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (long[] ids, DateTime d, ScoringSource? s, bool n) => _emitentProvider.GetScoringExtAsync(ids.ToTypedIds("fininstid"), d, s, n),
                fininstids, date, source, nonExpiredOnly).GetTableResult().WithoutColumns(_excludeFields);

        /// <summary>
        /// Codes go straight to GetScoringExtAsync with no conversion, and the same two columns are
        /// removed from the table.
        /// </summary>
        [Description("Получить расширенные скоринговые значения по компании за период отчетности")]
        public ITableResult GetScoringExtByCodes(object codes, DateTime date, [Optional, DefaultParameterValue(null), Description(SOURCE_DESCR)] object source, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtAsync, codes, date, source, nonExpiredOnly).GetTableResult().WithoutColumns(_excludeFields);

        /// <summary>
        /// Here source is a required int rather than an optional object.
        /// </summary>
        [Description("Возвращает прогнозы по компании")]
        public ITableResult GetScoringForecastsExtByCode(object typedId, DateTime date, int source, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtForecastAsync, typedId, date, source, nonExpiredOnly).GetTableResult();

        /// <summary>
        /// Same arguments as the forecast call, sent to the transformed-coefficient method.
        /// </summary>
        [Description("Возвращает трансформированные коэффициенты (вероятности в %) по компании")]
        public ITableResult GetScoringTransformedExtByCode(object typedId, DateTime date, int source, [Description(NONEXPIRED_DESCR)] bool nonExpiredOnly = true)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtTransformedAsync, typedId, date, source, nonExpiredOnly).GetTableResult();

        /// <summary>
        /// date is optional; GetValue&lt;double&gt; turns the outcome into a double rather than a
        /// table.
        /// </summary>
        [Description("Возвращает значение коэффициента коррекции скоринговой величины PD (probability of default)")]
        public double PitCoefficient(object date = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.PitCoefficientAsync, date).GetValue<double>();

        /// <summary>
        /// Both period bounds default to null.
        /// </summary>
        [Description("Возвращает перечень дат, для которых есть значения KMV PD для указанных эмитентов")]
        public ITableResult KmvEmitentDates(object fininstIds, object dateFrom = null, object dateTo = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.KmvEmitentDatesAsync, fininstIds, dateFrom, dateTo).GetTableResult();

        /// <summary>
        /// Возвращает перечень эмитентов, для которых когда-либо было рассчитано значение KMV PD
        /// </summary>
        [Description("Возвращает перечень эмитентов, для которых когда-либо было рассчитано значение KMV PD")]
        public long[] KmvEmitents()
        {
            // Adds the telemetry record itself before calling the provider, which this method does
            // synchronously.
            Telemetry.AddCOMRecord(MethodBase.GetCurrentMethod(), TemplatesTelemetry);
            // The provider's array goes back to COM as is.
            return _emitentProvider.KmvEmitents();
        }

        /// <summary>
        /// date defaults to null.
        /// </summary>
        [Description("Возвращает значения PIT KMV PD для указанных эмитентов на дату")]
        public ITableResult KmvPd(object fininstIds, object date = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.KmvPdAsync, fininstIds, date).GetTableResult();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [Description("Возвращает прогнозные мультипликаторы для PD")]
        public ITableResult GetPDMultipliers()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetPDMultipliersAsync).GetTableResult();

        /// <summary>
        /// The lambda maps issuer ids through ToTypedIds with the fininstid type. It receives
        /// source and model as ScoringSource and ScoringModel, although COM callers pass ints
        /// defaulting to 0.
        /// </summary>
        [Description("Возвращает историю скорингов для списка компаний")]
        public ITableResult GetScoringHistory(object fininstIds, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0, int model = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (long[] ids, DateTime? d, ScoringSource s, ScoringModel m) => _emitentProvider.GetScoringHistoryAsync(ids.ToTypedIds("fininstid"), d, s, m),
                fininstIds, actualOnDate, source, model).GetTableResult();

        /// <summary>
        /// source is required; model defaults to 0.
        /// </summary>
        [Description("Возвращает веса для коэффициентов скоринговой модели раздельно по типам отчетности")]
        public ITableResult GetScoringCoeffWeights(int source, int model = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringCoeffWeightsAsync, source, model).GetTableResult();

        /// <summary>
        /// sector is a required string; source defaults to 0 and actualOnDate to null.
        /// </summary>
        [Description("Возвращает статистики по скорингам")]
        public ITableResult GetScoringStats(string sector, int source = 0, object actualOnDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringStatsAsync, sector, source, actualOnDate).GetTableResult();

        /// <summary>
        /// Adds a required horizon in front of the arguments of GetScoringStats.
        /// </summary>
        [Description("Возвращает статистики по расширенным скорингам")]
        public ITableResult GetScoringExtStats(int horizon, string sector, int source = 0, object actualOnDate = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtStatsAsync, horizon, sector, source, actualOnDate).GetTableResult();

        /// <summary>
        /// scaleType is passed as a plain int.
        /// </summary>
        [Description("Возвращает описание рейтинговой шкалы - глобальной или национальной")]
        public ITableResult GetScoringScale(int scaleType)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringScaleAsync, scaleType).GetTableResult();

        /// <summary>
        /// Same arguments as GetScoringCoeffWeights.
        /// </summary>
        [Description("Возвращает веса скоринговой модели для для групп секторов экономики")]
        public ITableResult GetScoringSectorWeights(int source, int model = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringSectorWeightsAsync, source, model).GetTableResult();

        /// <summary>
        /// Returns the raw Value of the call outcome as an object instead of a table.
        /// </summary>
        [Description("Возвращает значение свободного члена регрессии для скоринговой модели по типу отчетности")]
        public object GetScoringSlopes(int source, int model = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringSlopesAsync, source, model).Value;

        /// <summary>
        /// coefNameEng is required; actualOnDate defaults to null and source to 0.
        /// </summary>
        [Description("Возвращает трансформанты для коэффициента скоринговой модели на дату")]
        public ITableResult GetScoringTransformants(string coefNameEng, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringTransformantsAsync, coefNameEng, actualOnDate, source).GetTableResult();

        /// <summary>
        /// codesAndTypes is forwarded raw, with no id conversion as in GetScoringHistory;
        /// isFiltered defaults to false.
        /// </summary>
        [Description("Возвращает историю расширенных скорингов для списка компаний")]
        public ITableResult GetScoringExtHistory(object codesAndTypes, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0, bool isFiltered = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtHistoryAsync, codesAndTypes, actualOnDate, source, isFiltered).GetTableResult();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [Description("Возвращает описания полей, которые возвращают методы GetScoringExtByCodes и GetScoringExtByIds")]
        public ITableResult GetScoringExtFields()
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _emitentProvider.GetScoringExtFieldsAsync).GetTableResult();

        /// <summary>
        /// The three cutoffs default to 0 and are forwarded with the codes in signature order.
        /// </summary>
        [Description("Возвращает описания владельцев компании")]
        public ITableResult GetCompanyOwners(object companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCompanyOwnersAsync, companyCodes, cutoffSharepart, cutoffRating, cutoffScoring).GetTableResult();

        /// <summary>
        /// Same arguments as GetCompanyOwners, sent to the graph method.
        /// </summary>
        [Description("Возвращает полный граф владения компанией")]
        public ITableResult GetCompanyOwnersGraph(object companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCompanyOwnersGraphAsync, companyCodes, cutoffSharepart, cutoffRating, cutoffScoring).GetTableResult();

        /// <summary>
        /// ratingType defaults to null.
        /// </summary>
        [Description("Возвращает скорректированный PD")]
        public ITableResult GetCorrectedPD(object companyCodes, object ratingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCorrectedPDAsync, companyCodes, ratingType).GetTableResult();

        /// <summary>
        /// Same arguments as GetCorrectedPD.
        /// </summary>
        [Description("Возвращает распределение долей владения по значениям рейтинга родительских компаний")]
        public ITableResult GetRatingContribution(object companyCodes, object ratingType = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetRatingContributionAsync, companyCodes, ratingType).GetTableResult();

        /// <summary>
        /// filter is required.
        /// </summary>
        [Description("Получить статусы расчетов по пользовательской отчетности")]
        public ITableResult GetCalculationStatus(string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCalculationStatusAsync, filter).GetTableResult();

        /// <summary>
        /// codes and source are required; extended defaults to false.
        /// </summary>
        [Description("Запустить расчет скоринга")]
        public ITableResult CalculateCustomScoring(object codes, int source, bool extended = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.CalculateCustomScoringAsync, codes, source, extended).GetTableResult();

        /// <summary>
        /// calculationId, codes and date are optional and null by default, even though the required
        /// source comes after them.
        /// </summary>
        [Description("Скоринги по пользовательской отчетности")]
        public ITableResult GetCustomScoring([Optional, DefaultParameterValue(null)] string calculationId, [Optional, DefaultParameterValue(null)] object codes, [Optional, DefaultParameterValue(null)] object date, int source)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCustomScoringAsync, calculationId, codes, date, source).GetTableResult();

        /// <summary>
        /// Same arguments as GetCustomScoring.
        /// </summary>
        [Description("Расширенные скоринги по пользовательской отчетности")]
        public ITableResult GetCustomScoringExt([Optional, DefaultParameterValue(null)] string calculationId, [Optional, DefaultParameterValue(null)] object codes, [Optional, DefaultParameterValue(null)] object date, int source)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCustomScoringExtAsync, calculationId, codes, date, source).GetTableResult();

        /// <summary>
        /// This and the next four company-profile methods each take a single raw company
        /// identifier.
        /// </summary>
        [Description("Реестры, в которые входит компания по коду компании")]
        public ITableResult GetCompanyLists(object companyTypedId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCompanyListsAsync, companyTypedId).GetTableResult();

        [Description("Факторы риска компании по коду компании")]
        public ITableResult GetCompanyRiskFactors(object companyTypedId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCompanyRiskFactorsAsync, companyTypedId).GetTableResult();

        [Description("Сумма по делам, в которых компания выступала в качестве ответчика или истца по коду компании")]
        public ITableResult GetCompanyCourtCases(object companyTypedId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetCompanyCourtCasesAsync, companyTypedId).GetTableResult();

        [Description("Статистика по грейдам")]
        public ITableResult GetGradeStats(object companyTypedId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetGradeStatsAsync, companyTypedId).GetTableResult();

        [Description("Значения индексов и факторов нефинансовой поддержки")]
        public ITableResult GetNonFinancialFactors(object companyTypedId)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _scoringProvider.GetNonFinancialFactorsAsync, companyTypedId).GetTableResult();

        /// <summary>
        /// nameof ties these strings to ScoringResult property names at compile time, so renaming
        /// either property changes the strings passed to WithoutColumns.
        /// </summary>
        private static readonly string[] _excludeFields = { nameof(ScoringResult.Forecasts), nameof(ScoringResult.Transformed) };
    }
}
