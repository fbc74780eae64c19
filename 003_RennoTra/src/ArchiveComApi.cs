/*
 * Exposes archive market data to COM callers, including end-of-day results, fair values, currency
 * rates, price and yield history, and aggregated history. Each method forwards its raw arguments,
 * together with its own MethodBase, to MakeComCallAsync with either a provider method group or a
 * lambda, then converts the outcome into an ITableResult. Two providers are held, one for general
 * archive calls and one for history aggregation.
 */
using System;
using System.ComponentModel;


using Serilog;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Common;
using System.Runtime.InteropServices;
using System.Reflection;
using RennoTra.Helpers;

namespace RennoTra
{
    /// <inheritdoc cref="IArchiveComApi"/>
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("D49ACCDC-5D88-4582-BBC1-413D19F063C3")]
    [Description("Предоставляет доступ к методам контроллера Archive")]
    [ComVisible(true)]
    public class ArchiveComApi : BaseComApi, IArchiveComApi
    {
        /// <summary>
        /// Both providers are reached through Value inside each COM method.
        /// </summary>
        private readonly Lazy<IArchiveComProvider> _archiveComProvider = Lazy.Create(Container.Resolve<IArchiveComProvider>());
        private readonly Lazy<IEfirHistoryAggProvider> _efirHistoryAggProvider = Lazy.Create(Container.Resolve<IEfirHistoryAggProvider>());

        [Description("Итоги торгов по инструментам за период на различных площадках")]
        public ITableResult EndOfDayExchanges(object codes, object tradeSites = null, object boardIds = null, object dateFrom = null, object dateTo = null, object fields = null, bool official = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.EndOfDayOnExchangesAsync, codes, tradeSites, boardIds, dateFrom, dateTo, fields, official).GetTableResult();

        /// <summary>
        /// Defaults apply when a caller omits arguments: price type "any", a 90 passed as depth,
        /// and the three flags false.
        /// </summary>
        [Description("Возвращает справедливую стоимость (ТСС) для списка инструментов на дату")]
        public ITableResult FairValueOnDate(object codes, DateTime date, string priceType = "any", bool isCloseRegister = false, bool isPercent = false, bool ignoreAccruedInt = false, int depth = 90)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.FairValueOnDateAsync, codes, date, priceType, isCloseRegister, isPercent, ignoreAccruedInt, depth).GetTableResult();

        [Description("Возвращает курсы списка валют по отношению к заданной валюте на дату")]
        public ITableResult RatesToCurOnDate(object curFrom, string curTo = "RUB", object date = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.RatesToCurOnDateAsync, curFrom, curTo, date).GetTableResult();

        [Description("Возвращает курсы списка валют по отношению к заданной валюте за период")]
        public ITableResult RatesToCurOnPeriod(object curFrom, string curTo = "RUB", object dateFrom = null, object dateTo = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.RatesToCurOnPeriodAsync, curFrom, curTo, dateFrom, dateTo).GetTableResult();

        [Description("Загружает исторические данные по одному инструменту")]
        public ITableResult GetHistory(string code, string tradeSite, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.GetHistoryAsync, code, tradeSite, dateFrom, dateTo, step, isOfficial).GetTableResult();

        [Description("Возвращает исторические данные по одному инструменту по коду IdIss")]
        public ITableResult GetHistoryByIdIss(long idIss, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.GetHistoryByIdIssAsync, idIss, dateFrom, dateTo, step, isOfficial).GetTableResult();

        /// <summary>
        /// A lambda is used because GetBondYieldsAsync has another overload taking an identifier
        /// array. The typed lambda parameters (DateTime, long, TypedId) pick the single-instrument
        /// form and take the three arguments listed after it, in order.
        /// </summary>
        [Description("Возвращает доходности по инструменту")]
        public ITableResult GetBondYields(DateTime date, long issId = 0, object instrumentTypedId = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (DateTime d, long id, TypedId code) => _archiveComProvider.Value.GetBondYieldsAsync(d, id, code),
                date, issId, instrumentTypedId).GetTableResult();

        /// <summary>
        /// The lambda receives arguments in the COM parameter order and passes them by name, which
        /// lets the two filters come before the dates in the provider call. Omitted values default
        /// to step "1DO", no dates, "NoFilter" and "PreAndPostTrade".
        /// </summary>
        [Description("Возвращает исторические данные по одному или нескольким инструментам.")]
        public ITableResult GetMultiHistory(object instrumentCodes, [Optional][DefaultParameterValue("1DO")] string step, [Optional][DefaultParameterValue(null)] object dateFrom, [Optional][DefaultParameterValue(null)] object dateTo, [Optional][DefaultParameterValue("NoFilter")] object filterByPrice, [Optional][DefaultParameterValue("PreAndPostTrade")] object filterByTime, bool extendingPrice = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] ids, string s, DateTime? from, DateTime? to, FilterByPrice byPrice, FilterByTime byTime, bool extend)
                    => _archiveComProvider.Value.GetMultiHistoryAsync(ids, s, filterByPrice: byPrice, filterByTime: byTime, startDate: from, endDate: to, isExtend: extend),
                instrumentCodes, step, dateFrom, dateTo, filterByPrice, filterByTime, extendingPrice).GetTableResult();

        /// <summary>
        /// Here the lambda selects the GetBondYieldsAsync overload that takes an identifier array
        /// and a date.
        /// </summary>
        [Description("Возвращает доходности по инструментам")]
        public ITableResult GetBondYieldsMulti(object instrumentCodes, DateTime date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] ids, DateTime d) => _archiveComProvider.Value.GetBondYieldsAsync(ids, d),
                instrumentCodes, date).GetTableResult();

        [Description("Возвращает данные по результатам торгов на заданную дату")]
        public ITableResult GetEndOfDay(object instrumentCodes, DateTime date, string dateType = "LAST_TRADE_DATE", bool official = false, object tradeSite = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _archiveComProvider.Value.GetEndOfDayAsync, instrumentCodes, date, dateType, official, tradeSite).GetTableResult();

        /// <summary>
        /// Aggregation uses the second provider. The lambda fixes dateFrom as a required DateTime
        /// and dateTo as nullable, and takes the aggregations and trade sites as string arrays.
        /// </summary>
        [Description("Агрегирует исторические данные по списку инструментов")]
        public ITableResult GetElrolorHistoryAgg(object instrumentTypedIds, object dateFrom, [Optional, DefaultParameterValue(null)] object dateTo, object step, object aggregations, object tradeSites = null)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] ids, DateTime from, DateTime? to, string s, string[] fields, string[] sites) => _efirHistoryAggProvider.Value.GetEfirHistoryAggAsync(ids, from, to, s, fields, sites),
                instrumentTypedIds, dateFrom, dateTo, step, aggregations, tradeSites).GetTableResult();
    }
}
