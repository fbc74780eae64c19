/*
 * Exposes bond data and bond calculations to COM clients as table results. Every method forwards
 * its own MethodBase, this object and all of its arguments to MakeComCallAsync. This object acts
 * as IComHelper and supplies the logger, the CatchErrors flag and the fields provider for the
 * CallInfo that PrepareComCall builds. The call also takes one of three providers' async methods,
 * and GetTableResult unwraps the outcome. The two simpler calculation methods wrap the provider in
 * a lambda that fixes its extra switches, while their "Adv" variants pass the provider method
 * directly.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using Common;
using RennoTra.Common;
using RennoTra.Helpers;
using RennoTra.Providers;
using Efir.DataHub.Models.Requests.V2.Bond;

namespace RennoTra
{
    /// <summary>
    /// Предоставляет доступ к методам контроллера Bond
    /// </summary>
    [Description("Предоставляет доступ к методам контроллера Bond")]
    [Guid("1509EE6C-0D20-449D-B125-C732551BDE48")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class BondComApi : BaseComApi, IBondComApi
    {
        /// <summary>
        /// Three providers are resolved from the container for each instance: general bond data,
        /// bond parameters on a date, and yield calculations.
        /// </summary>
        private readonly IBondComProvider _bondComProvider = Container.Resolve<IBondComProvider>();
        private readonly IBondDateParamsProvider _dateParamsProvder = Container.Resolve<IBondDateParamsProvider>();
        private readonly IBondCalcProvider _bondCalcProvider = Container.Resolve<IBondCalcProvider>();

        /// <summary>
        /// Covenant types and ids are optional and arrive as null when omitted, leaving only the
        /// instrument ids required.
        /// </summary>
        public ITableResult GetCovenants(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object covenantTypes, [Optional] [DefaultParameterValue(null)] object covenantIds)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetCovenantsAsync, instrumentTypedIds, covenantTypes, covenantIds).GetTableResult();

        /// <summary>
        /// Takes a single code argument of type object, which is passed on unconverted.
        /// </summary>
        [Description("Возвращает данные по программам выпуска облигаций")]
        public ITableResult GetPrograms(object code)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetProgramsAsync, code).GetTableResult();

        /// <summary>
        /// beginDate is a typed DateTime, while endDate stays an untyped object that defaults to
        /// null.
        /// </summary>
        [Description("Возвращает данные по первичным размещениям")]
        public ITableResult AuctionData(DateTime beginDate, [Optional] [DefaultParameterValue(null)] object endDate)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.AuctionDataAsync, beginDate, endDate).GetTableResult();

        /// <summary>
        /// showFuturePeriods defaults to true when the COM caller omits it.
        /// </summary>
        [Description("Возвращает описания правил расчета ставок для бумаг с плавающей купонной ставкой")]
        public ITableResult GetFloaterData(object codes, DateTime date, [Optional] [DefaultParameterValue(true)] bool showFuturePeriods)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetFloaterDataAsync, codes, date, showFuturePeriods).GetTableResult();

        /// <summary>
        /// Both period bounds are optional objects, so the call can be made with instrument ids
        /// alone.
        /// </summary>
        [Description("Возвращает таблицу дефолтов между заданными датами")]
        public ITableResult GetDefaults(object instrumentIds, [Optional] [DefaultParameterValue(null)] object startDate, [Optional] [DefaultParameterValue(null)] object endDate)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetDefaultsAsync, instrumentIds, startDate, endDate).GetTableResult();

        /// <summary>
        /// Six arguments are forwarded in declaration order. Omitted, shiftDays is 0, useRounding
        /// is true, and the remaining optional values are null.
        /// </summary>
        [Description("Расчет НКД на заданную дату")]
        public ITableResult GetAccruedInterestOnDate(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue(null)] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetAccruedInterestOnDateAsync, instrumentCodes, cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).GetTableResult();

        /// <summary>
        /// Eight arguments are forwarded. By default zeroPaymentAfterDefault is false, dateType is
        /// "EventDate" and isShowDefault is true, while the dates and eventTypes are null.
        /// </summary>
        [Description("Возвращает профессиональный календарь облигационных событий по инструментам за период")]
        public ITableResult GetCashFlowCalendar(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object eventTypes, [Optional] [DefaultParameterValue(false)] bool zeroPaymentAfterDefault, [Optional] [DefaultParameterValue(null)] object startDate, [Optional] [DefaultParameterValue(null)] object endDate, [Optional] [DefaultParameterValue("EventDate")] string dateType, [Optional] [DefaultParameterValue(null)] object cashFlowDate, [Optional] [DefaultParameterValue(true)] bool isShowDefault)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetCashFlowCalendarAsync, instrumentCodes, eventTypes, zeroPaymentAfterDefault, startDate, endDate, dateType, cashFlowDate, isShowDefault).GetTableResult();

        /// <summary>
        /// Forwards to GetOfferorsGuarantsAsync with an optional date that defaults to null.
        /// </summary>
        [Description("Возвращает список гарантов/оферентов для инструмента")]
        public ITableResult GetOfferorsGuarantors(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetOfferorsGuarantsAsync, instrumentCodes, date).GetTableResult();

        /// <summary>
        /// Unlike the on-date variant, this needs endPeriodDate as a second required argument
        /// before the same optional switches.
        /// </summary>
        [Description("Расчет НКД за период")]
        public ITableResult GetAccruedInterestOnPeriod(object instrumentCodes, object endPeriodDate, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue(null)] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetAccruedInterestOnPeriodAsync, instrumentCodes, endPeriodDate, cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).GetTableResult();

        /// <summary>
        /// Every argument is optional, so the call can be made with no arguments at all; both then
        /// arrive as null.
        /// </summary>
        [Description("Возвращает данные по досрочным выкупам/офертам")]
        public ITableResult GetOffers([Optional] [DefaultParameterValue(null)] object ids, [Optional] [DefaultParameterValue(null)] string filter)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetOffersAsync, ids, filter).GetTableResult();

        /// <summary>
        /// The lambda declares typed parameters matching the eight COM arguments and fixes the four
        /// trailing switches of GetUniversalBondCalcAsync. These are usePayDate false,
        /// isCloseRegister false, taxModel 0 and commission null. Example: GetBondCalc(id, d, 100)
        /// asks for the same calculation as GetBondCalcAdv(id, d, 100) with all its defaults,
        /// because valueType and periods default to 0 in both.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации")]
        public ITableResult GetBondCalc(object instrumentTypedId, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(null)] object rateNew, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponForecast, [Optional] [DefaultParameterValue(null)] object couponBinding)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId id, DateTime d, decimal v, CalculateBondValueType vt, decimal? rate, CalculateBondPeriods p, double[] forecast, object[] binding) => _bondCalcProvider.GetUniversalBondCalcAsync(id, d, v, vt, rate, p, forecast, binding, false, false, 0, null),
                instrumentTypedId, date, value, valueType, rateNew, periods, couponForecast, couponBinding).GetTableResult();

        /// <summary>
        /// Passes the provider method group directly, so all twelve COM arguments, including the
        /// four switches, reach it.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации (имеет дополнительные переключатели)")]
        public ITableResult GetBondCalcAdv(object instrumentTypedId, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(null)] object rateNew, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponForecast, [Optional] [DefaultParameterValue(null)] object couponBinding, [Optional] [DefaultParameterValue(false)] bool usePayDate, [Optional] [DefaultParameterValue(false)] bool isCloseRegister, [Optional] [DefaultParameterValue(0)] int taxModel, [Optional] [DefaultParameterValue(null)] object commission)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondCalcProvider.GetUniversalBondCalcAsync, instrumentTypedId, date, value, valueType, rateNew, periods, couponForecast, couponBinding, usePayDate, isCloseRegister, taxModel, commission).GetTableResult();

        /// <summary>
        /// Works like GetBondCalc for several instruments, with the same four fixed switches. It
        /// has no rateNew argument and takes coupon rates and dates as typed arrays in the lambda.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации")]
        public ITableResult GetBondCalcMulti(object instrumentTypedIds, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponRates, [Optional] [DefaultParameterValue(null)] object couponDates)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this,
                (TypedId[] ids, DateTime d, decimal v, CalculateBondValueType vt, CalculateBondPeriods p, decimal[] rates, DateTime[] dates) => _bondCalcProvider.GetBondCalcMultiAsync(ids, d, v, vt, p, rates, dates, false, false, 0, null),
                instrumentTypedIds, date, value, valueType, periods, couponRates, couponDates).GetTableResult();

        /// <summary>
        /// Forwards all eleven arguments straight to GetBondCalcMultiAsync, switches included.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации (имеет дополнительные переключатели)")]
        public ITableResult GetBondCalcMultiAdv(object instrumentTypedIds, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponRates, [Optional] [DefaultParameterValue(null)] object couponDates, [Optional] [DefaultParameterValue(false)] bool usePayDate, [Optional] [DefaultParameterValue(false)] bool isCloseRegister, [Optional] [DefaultParameterValue(0)] int taxModel, [Optional] [DefaultParameterValue(null)] object commission)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondCalcProvider.GetBondCalcMultiAsync, instrumentTypedIds, date, value, valueType, periods, couponRates, couponDates, usePayDate, isCloseRegister, taxModel, commission).GetTableResult();

        /// <summary>
        /// calcDate and searchParams are optional and default to null.
        /// </summary>
        [Description("Подбор аналогов для заданных бумаг")]
        public ITableResult SearchAnalogs(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object calcDate, [Optional] [DefaultParameterValue(null)] object searchParams)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.SearchAnalogsAsync, instrumentTypedIds, calcDate, searchParams).GetTableResult();

        /// <summary>
        /// Uses the date-parameters provider rather than the general bond provider; an omitted date
        /// arrives as null.
        /// </summary>
        [Description("Возвращает параметры облигаций на дату")]
        public ITableResult GetBondParams(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object date)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _dateParamsProvder.GetBondDateParamsAsync, instrumentTypedIds, date).GetTableResult();

        /// <summary>
        /// Forwards to GetCurveRatesExtAsync. When omitted, numDecimals is 4, pointType and
        /// curveType are true, and dateType is "ACTUAL".
        /// </summary>
        [Description("Значения кривых доходности на дату")]
        public ITableResult GetCalcCurveRatesOnDate(object date, object curveCode, object terms, [Optional] [DefaultParameterValue(4)] int numDecimals, [Optional] [DefaultParameterValue(true)] bool pointType, [Optional] [DefaultParameterValue(true)] bool curveType, [Optional] [DefaultParameterValue("ACTUAL")] object dateType)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetCurveRatesExtAsync, date, curveCode, terms, numDecimals, pointType, curveType, dateType).GetTableResult();

        /// <summary>
        /// Here shiftTypeSource defaults to "Calendar", whereas the non-floater period method
        /// defaults it to null. shiftDays is 0 and useRounding is true when omitted.
        /// </summary>
        [Description("Расчет НКД для флоатеров за период")]
        public ITableResult GetAccruedInterestFloatersOnPeriod(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object beginDate, [Optional] [DefaultParameterValue(null)] object endDate, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue("Calendar")] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _bondComProvider.GetAccruedInterestFloatersOnPeriodAsync, instrumentTypedIds, beginDate, endDate, cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).GetTableResult();
    }
}
