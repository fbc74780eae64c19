/*
 * Declares the COM-visible contract for querying market archive data. Each query method returns an
 * ITableResult. Most list and date arguments are typed as object, so a COM caller can pass
 * whatever variant value it has, and converting that value is left to the implementing class.
 * Optional arguments carry defaults that are written into the interface metadata, so late-bound
 * callers can leave them out.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    /// <summary>
    /// The fixed GUID is this interface's identity to COM clients. Changing it, or reordering,
    /// adding or removing members, alters what clients already built against the registered
    /// interface expect.
    /// </summary>
    [Guid("82E72B9D-7B81-42A1-9776-10C230936FE2")]
    [ComVisible(true)]
    public interface IArchiveComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }


        [Description("Итоги торгов по инструментам за период на различных площадках")]
        ITableResult EndOfDayExchanges(
            object codes,
            object tradeSites = null,
            object boardIds = null,
            object dateFrom = null,
            object dateTo = null,
            object fields = null,
            bool official = false);

        /// <summary>
        /// Unlike the object-typed dates elsewhere, date here is a DateTime, so a COM caller must
        /// supply a value that converts to a date and cannot omit it.
        /// </summary>
        [Description("Возвращает справедливую стоимость (ТСС) для списка инструментов на дату")]
        ITableResult FairValueOnDate(
            object codes,
            DateTime date,
            string priceType = "any",
            bool isCloseRegister = false,
            bool isPercent = false,
            bool ignoreAccruedInt = false,
            int depth = 90);

        [Description("Возвращает курсы списка валют по отношению к заданной валюте на дату")]
        ITableResult RatesToCurOnDate(
            object curFrom,
            string curTo = "RUB",
            object date = null);

        [Description("Возвращает курсы списка валют по отношению к заданной валюте за период")]
        ITableResult RatesToCurOnPeriod(
            object curFrom,
            string curTo = "RUB",
            object dateFrom = null,
            object dateTo = null);


        [Description("Загружает исторические данные по одному инструменту")]
        ITableResult GetHistory(
            string code,
            string tradeSite,
            DateTime dateFrom,
            DateTime dateTo,
            string step,
            bool isOfficial);

        [Description("Возвращает исторические данные по одному инструменту по коду IdIss")]
        ITableResult GetHistoryByIdIss(
              long idIss,
              DateTime dateFrom,
              DateTime dateTo,
              string step,
              bool isOfficial);

        [Description("Возвращает доходности по инструменту")]
        ITableResult GetBondYields(
            DateTime date,
            long issId = 0,
            object instrumentTypedId = null);

        /// <summary>
        /// The Optional and DefaultParameterValue attribute pairs record the same defaults that C#
        /// "= value" syntax would record. A caller that omits step gets "1DO".
        /// </summary>
        [Description("Возвращает исторические данные по одному или нескольким инструментам.")]
        ITableResult GetMultiHistory(
            object instrumentCodes,
            [Optional]
            [DefaultParameterValue("1DO")] string step,
            [Optional]
            [DefaultParameterValue(null)] object dateFrom,
            [Optional]
            [DefaultParameterValue(null)] object dateTo,
            [Optional]
            [DefaultParameterValue("NoFilter")] object filterByPrice,
            [Optional]
            [DefaultParameterValue("PreAndPostTrade")] object filterByTime,
            bool extendingPrice = false);

        [Description("Возвращает доходности по инструментам")]
        ITableResult GetBondYieldsMulti(
            object instrumentCodes,
            DateTime date);

        [Description("Возвращает данные по результатам торгов на заданную дату")]
        ITableResult GetEndOfDay(
            object instrumentCodes,
            DateTime date,
            string dateType = "LAST_TRADE_DATE",
            bool official = false,
            object tradeSite = null);

        /// <summary>
        /// dateTo is made optional through attributes because C# default syntax cannot precede the
        /// required step and aggregations parameters. A caller may pass a missing value for dateTo
        /// and still supply the later arguments.
        /// </summary>
        [Description("Агрегирует исторические данные по списку инструментов")]
        ITableResult GetElrolorHistoryAgg(
            object instrumentTypedIds,
            object dateFrom,
            [Optional, DefaultParameterValue(null)] object dateTo,
            object step,
            object aggregations,
            object tradeSites = null);
    }
}
