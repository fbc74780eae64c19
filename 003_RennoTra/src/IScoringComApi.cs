using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using RennoTra.Common;
using RennoTra.Models;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>Интерфейс COM-обертки функций RuScoringAPI</summary>
    [Guid("A322CC91-CA8D-46C4-8C2B-3BA688713ECE")]
    [ComVisible(true)]
    public interface IScoringComApi
    {
        /// <summary>
        /// TemplatesTelemetry is the first member here as well. The many scoring methods below
        /// depend on their declaration order for COM binding, so append new ones rather than
        /// inserting them.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Возвращает скоринговое значение по компании на заданную дату.</summary>
        [Description("Получить скоринги компаний")]
        ITableResult GetScoringByIds(object fininstids, DateTime date, [Optional, DefaultParameterValue(null)] object source, int model = 0, bool nonExpiredOnly = true);

        /// <summary>Возвращает скоринговое значение по компании на заданную дату.</summary>
        [Description("Получить скоринги компаний")]
        ITableResult GetScoringByCodes(object codes, DateTime date, [Optional, DefaultParameterValue(null)] object source, int model = 0, bool nonExpiredOnly = true);

        /// <summary>Возвращает расширенные скоринговые значения по компании за период отчетности на заданную дату (PIT, TTC, graup), типы отчетности рассчитываются отдельно</summary>
        [Description("Получить расширенные скоринговые значения по компании за период отчетности")]
        ITableResult GetScoringExtByIds(object fininstids, DateTime date, [Optional, DefaultParameterValue(null)] object source, bool nonExpiredOnly = true);

        /// <summary>Возвращает расширенные скоринговые значения по компании за период отчетности на заданную дату(PIT, TTC, graup), типы отчетности рассчитываются отдельно</summary>
        [Description("Получить расширенные скоринговые значения по компании за период отчетности")]
        ITableResult GetScoringExtByCodes(object codes, DateTime date, [Optional, DefaultParameterValue(null)] object source, bool nonExpiredOnly = true);

        /// <summary>Возвращает отличающиеся коэффициенты (прогнозные) по компании на указанную дату для расчетов PIT, TTC (graup), не возвращает группы скоринговых оценок. Типы отчетности не объединяются, расчет скоринга проводим отдельно.</summary>
        [Description("Возвращает прогнозы по компании")]
        ITableResult GetScoringForecastsExtByCode(object typedId, DateTime date, int source, bool nonExpiredOnly = true);

        /// <summary>Возвращает трансформированные прогнозные коэффициенты (вероятности возникновения кризиса в процентах) по компании на указанную дату для расчетов PIT, TTC (graup), не возвращает группы скоринговых оценок. Типы отчетности не объединяются, расчет скоринга проводим отдельно.</summary>
        [Description("Возвращает трансформированные коэффициенты (вероятности в %) по компании")]
        ITableResult GetScoringTransformedExtByCode(object typedId, DateTime date, int source, bool nonExpiredOnly = true);

        /// <summary>Pit коэффициент для корректировки шкалы перевода в RU (при достижении достаточного объема исторических данных)</summary>
        [Description("Возвращает значение коэффициента коррекции скоринговой величины PD (probability of default)")]
        double PitCoefficient(object date = null);

        /// <summary>Возвращает набор дат, для которых есть данные KMV по заданным эмитентам, полученным путем трансформации на шкалу РАА из шкалы EDF агентства Moody's</summary>
        [Description("Возвращает перечень дат, для которых есть значения KMV PD для указанных эмитентов")]
        ITableResult KmvEmitentDates(object fininstIds, object dateFrom = null, object dateTo = null);

        /// <summary> Возвращает набор fininstid, которые УЖЕ запрашивали данные KMV
        /// Если КУ запрашивается в первый раз, то его fininstid нет в заданном наборе и данные КУ отсутствуют.
        /// Метод можно использовать как предопределенный фильтр для методов KmvEmitentDates, KmvPd, и для StackedPanelsApi)</summary>
        [Description("Возвращает идентификаторы эмитентов FININSTID, для которых когда-либо было рассчитано значение KMV PD")]
        long[] KmvEmitents();

        /// <summary>Возвращает набор PIT KMV PD на заданную дату, полученный путем трансформации на шкалу РАА из шкалы EDF агентства Moody's</summary>
        [Description("Возвращает значения PIT KMV PD для указанных эмитентов на дату")]
        ITableResult KmvPd(object fininstIds, object date = null);

        /// <summary>Возвращает набор мультипликаторов для PD с горизонтом 12 месяцев стресстестирования</summary>
        [Description("Возвращает прогнозные мультипликаторы для PD")]
        ITableResult GetPDMultipliers();

        /// <summary>Возвращает весь набор скоров всех компаний для данных по отчетности на дату (или последних доступных)</summary>
        [Description("Возвращает историю скорингов для списка компаний")]
        ITableResult GetScoringHistory(object fininstIds, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0, int model = 0);

        /// <summary>Возвращает веса для факторов для финансовых и нефинансовых компаний в скоринговых моделях в логитовом виде.</summary>
        [Description("Возвращает веса для коэффициентов скоринговой модели раздельно по типам отчетности")]
        ITableResult GetScoringCoeffWeights(int source, int model = 0);

        /// <summary>Возвращает данные по статистике скоров по указанному сектору для указанного типа отчетности на указанную дату.</summary>
        [Description("Возвращает статистики по скорингам")]
        ITableResult GetScoringStats(string sector, int source = 0, object actualOnDate = null);

        /// <summary>Возвращает данные по статистике скоров по указанному сектору для указанного типа отчетности на указанную дату.</summary>
        [Description("Возвращает статистики по расширенным скорингам")]
        ITableResult GetScoringExtStats(int horizon, string sector, int source = 0, object actualOnDate = null);

        /// <summary>Возвращает данные скоринги шкалы.</summary>
        [Description("Возвращает описание рейтинговой шкалы - глобальной или национальной")]
        ITableResult GetScoringScale(int scaleType);

        /// <summary>Возвращает веса для секторов в смешении с экономической зоной в регрессии в абсолютном выражении.</summary>
        [Description("Возвращает веса скоринговой модели для для групп секторов экономики")]
        ITableResult GetScoringSectorWeights(int source, int model = 0);

        /// <summary>Возвращает текущие (или на конкретную дату) свободные члены регрессии для скоринговой модели для указанного типа отчетности и указанной модели.</summary>
        [Description("Возвращает значение свободного члена регрессии для скоринговой модели по типу отчетности")]
        object GetScoringSlopes(int source, int model = 0);

        /// <summary>Возвращает трансформанты для  указанного коэффициента cкоринговой модели на указанную дату.</summary>
        [Description("Возвращает трансформанты для коэффициента скоринговой модели на дату")]
        ITableResult GetScoringTransformants(string coefNameEng, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0);

        /// <summary>Возвращает история расширенных скорингов для компаний за период отчетности</summary>
        [Description("Возвращает историю расширенных скорингов для списка компаний")]
        ITableResult GetScoringExtHistory(object codesAndTypes, [Optional, DefaultParameterValue(null)] object actualOnDate, int source = 0, bool isFiltered = false);

        /// <summary>Возвращает описания полей, которые возвращают методы GetScoringExtByCodes и GetScoringExtByIds</summary>
        [Description("Возвращает описания полей, которые возвращают методы GetScoringExtByCodes и GetScoringExtByIds")]
        ITableResult GetScoringExtFields();

        /// <summary>Возвращает владельцев компаний по их кодам</summary>
        [Description("Возвращает описания владельцев компании")]
        ITableResult GetCompanyOwners(object companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0);

        /// <summary>Возвращает граф владения компанией</summary>
        [Description("Возвращает полный граф владения компанией")]
        ITableResult GetCompanyOwnersGraph(object companyCodes, double cutoffSharepart = 0, double cutoffRating = 0, double cutoffScoring = 0);

        /// <summary>Возвращает список скорректированных PD по списку компаний</summary>
        [Description("Возвращает скорректированный PD")]
        ITableResult GetCorrectedPD(object companyCodes, object ratingType = null);

        /// <summary>Возвращает сведения о распределении доли по уровням рейтинга по списку компаний</summary>
        [Description("Возвращает распределение долей владения по значениям рейтинга родительских компаний")]
        ITableResult GetRatingContribution(object companyCodes, object ratingType = null);

        /// <summary>Возвращает текущий список расчетов загруженных скоров</summary>
        [Description("Получить статусы расчетов по пользовательской отчетности")]
        ITableResult GetCalculationStatus(string filter);

        /// <summary>Расчитывает скоринг по пользовательской выборке</summary>
        [Description("Запустить расчет скоринга")]
        ITableResult CalculateCustomScoring(object codes, int source, bool extended = false);

        /// <summary>Возвращает сведения о рассчитанных скорах для пользовательской выборки</summary>
        [Description("Скоринги по пользовательской отчетности")]
        ITableResult GetCustomScoring([Optional, DefaultParameterValue(null)] string calculationId, [Optional, DefaultParameterValue(null)] object codes, [Optional, DefaultParameterValue(null)] object date, int source);

        /// <summary>Возвращает сведения о рассчитанных расширенных для пользовательской выборки</summary>
        [Description("Расширенные скоринги по пользовательской отчетности")]
        ITableResult GetCustomScoringExt([Optional, DefaultParameterValue(null)] string calculationId, [Optional, DefaultParameterValue(null)] object codes, [Optional, DefaultParameterValue(null)] object date, int source);

        /// <summary>Реестры, в которые входит компания по коду компании</summary>
        [Description("Реестры, в которые входит компания по коду компании")]
        ITableResult GetCompanyLists(object companyTypedId);

        /// <summary>Факторы риска компании по коду компании</summary>
        [Description("Факторы риска компании по коду компании")]
        ITableResult GetCompanyRiskFactors(object companyTypedId);

        /// <summary>Сумма по делам, в которых компания выступала в качестве ответчика или истца по коду компании</summary>
        [Description("Сумма по делам, в которых компания выступала в качестве ответчика или истца по коду компании")]
        ITableResult GetCompanyCourtCases(object companyTypedId);

        /// <summary>Статистика по грейдам</summary>
        [Description("Статистика по грейдам")]
        ITableResult GetGradeStats(object companyTypedId);

        /// <summary>Индексы финансовой и нефинансовой поддержки</summary>
        [Description("Значения индексов и факторов нефинансовой поддержки")]
        ITableResult GetNonFinancialFactors(object companyTypedId);
    }
}
