using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;
using System;
using RennoTra.Models;
using System.Runtime.Versioning;
using Newtonsoft.Json.Linq;

namespace RennoTra
{
    /// <summary>
    /// COM identity of the risk API. Changing the Guid, or the order of members, breaks clients
    /// bound to the current layout. CalculateCreditRisk and CalculateCreditRiskEx take
    /// ITableResult, which is the shape ParseCreditRiskPortfolio returns. Its output can therefore
    /// be passed straight into them.
    /// </summary>
    [Guid("B1C5763A-40D5-4BDA-A2F5-7B8395D4356E")]
    [ComVisible(true)]
    public interface IRiskComApi
    {
        /// <summary>
        /// This property keeps the same leading position as in the other COM interfaces, so the
        /// method positions that follow it stay unchanged.
        /// </summary>
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>Проверяет, относится ли организация к инвестиционному классу согласно Базелю.</summary>
        [Description("Возвращает информацию о принадлежности компаний к инвестиционному классу в соответствии с рекомендациями \"Базель III\"")]
        ITableResult CorpInvestClass(object codes, DateTime date, [Optional, DefaultParameterValue(null)] object actualDate, [Optional, DefaultParameterValue(1)] int creditQuality, bool isConsider214FZ = true);

        /// <summary>Считывает CSV-файл, содержащий информацию об инструментах портфеля инструментов.</summary>
        [Description("Считывает портфель инструментов из CSV-файла в таблицу TableResult")]
        ITableResult ParseCreditRiskPortfolio(string csvFileName, bool hasHeader, object mapping);

        /// <summary>Расчет значения кредитного риска по портфелю инструментов.</summary>
        [Description("Рассчитывает значение кредитного риска по портфелю в TableResult")]
        double CalculateCreditRisk(ITableResult portfolio, double quantile, double defaultProb, double recovery = 0.35);

        /// <summary>Расчет значения кредитного риска по портфелю инструментов.</summary>
        [Description("Рассчитывает значение кредитного риска по портфелю в TableResult и возвращает список групп")]
        ICreditRisk710P CalculateCreditRiskEx(ITableResult portfolio, double quantile, double defaultProb, double recovery = 0.35, int groupsCalculation = 0);

        /// <summary>Возвращает риск-папараметры, в т.ч. бета, коэффициент риска для взвешивания в капитале, рейтинг, категории качества и доходности, дюрация, ГКО-ОФЗ, и т.п. для заданного инструмента по его ISIN.</summary>
        [Description("Возвращает риск-параметры инструментов на дату")]
        ITableResult GetRiskParams(object typedIds, DateTime date, [Optional, DefaultParameterValue(null)] object riskParams, [Optional, DefaultParameterValue(false)] object useFrozenDates, [Optional, DefaultParameterValue(null)] string edition, [Optional, DefaultParameterValue(false)] object useCacheOnly);

        /// <summary>Возвращает коэффициент ликвидности для заданного инструмента на заданную дату.</summary>
        [Description("Получение коэффициента ликвидности для заданного инструмента на заданную дату")]
        ITableResult GetLiquidityAdjustment(object instrumentTypedId, DateTime date);

        /// <summary>Возвращает значение Var и Es портфеля инструментов на заданную дату</summary>
        [Description("Расчет Value at Risk и Expected Shortfall портфеля на заданную дату")]
        ITableResult CalculateVarEs(object portfolioRange, DateTime date, double alpha, int tVar);

        /// <summary>Возвращает обесценение инструментов (ABS, RMBS) по их идентификаторам.</summary>
        [Description("Возвращает значение обесценения на заданную дату")]
        ITableResult GetRuleHla(object instrumentIds, [Optional, DefaultParameterValue(null)] object date, [Optional, DefaultParameterValue(0)] object sourceName);

        /// <summary>Возвращает классификатор инструмента и коэффициент риска для взвешивания в капитале.</summary>
        [Description("Возвращает классификатор финансового инструмента и коэффициент риска для взвешивания в капитале")]
        ITableResult GetCapitalAdequacyFinalized(object instrumentIds, [Optional, DefaultParameterValue(null)] object date, bool funding = true, bool useFrozenDates = true, object positionOpenDate = null, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false, bool hasRisk647p = false, bool non2732uDepos = false, bool notDerecognizedSecurities = false, int creditQuality = 1, bool hasDefault = false, bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false);

        /// <summary>Возвращает границы коридоров рыночных доходностей и цен.</summary>
        [Description("Возвращает границы коридоров рыночных доходностей и цен")]
        ITableResult GetFiduciaryBoundaries(object instrumentTypedIds, object date);
    }
}
