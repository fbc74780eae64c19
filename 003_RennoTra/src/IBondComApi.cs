/*
 * Declares the COM-visible bond API, covering covenants, programs, auctions, defaults, offers,
 * accrued interest, yield and duration calculations, analog search and yield-curve values, each
 * returned as an ITableResult. Instrument arguments are object, so COM passes them as a VARIANT,
 * which can hold a scalar or an array. Every optional date is typed object, because a DateTime
 * parameter cannot take a null default. The calculations come in plain, Adv and Multi forms whose
 * leading parameters line up, so an argument list for a plain form also fits its Adv form.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using RennoTra.Common;
 
namespace RennoTra
{
    [ComVisible(true), Guid("7AEFCB76-BAEB-4B55-850B-8A9D3F59DCFB")]
    public interface IBondComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// GetCovenants is the only method here without a Description. Only instrumentTypedIds is
        /// required; covenantTypes and covenantIds default to null.
        /// </summary>
        ITableResult GetCovenants(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object covenantTypes, [Optional] [DefaultParameterValue(null)] object covenantIds);

        [Description("Возвращает данные по программам выпуска облигаций")]
        ITableResult GetPrograms(object code);

        /// <summary>
        /// beginDate is a required DateTime, while endDate is optional and typed object, so only
        /// the start of the range is mandatory.
        /// </summary>
        [Description("Возвращает данные по первичным размещениям")]
        ITableResult AuctionData(DateTime beginDate, [Optional] [DefaultParameterValue(null)] object endDate);

        /// <summary>
        /// Here date is required and showFuturePeriods defaults to true. The method of the same
        /// name on IDfaComApi makes date optional and defaults showFuturePeriods to false, so
        /// minimal calls to the two pass different flags.
        /// </summary>
        [Description("Возвращает описания правил расчета ставок для бумаг с плавающей купонной ставкой")]
        ITableResult GetFloaterData(object codes, DateTime date, [Optional] [DefaultParameterValue(true)] bool showFuturePeriods);

        [Description("Возвращает таблицу дефолтов между заданными датами")]
        ITableResult GetDefaults(object instrumentIds, [Optional] [DefaultParameterValue(null)] object startDate, [Optional] [DefaultParameterValue(null)] object endDate);

        /// <summary>
        /// If only instrumentCodes is given, the call carries shiftDays 0 and useRounding true,
        /// with null for cashFlowCalcDate, shiftTypeSource and typeCurrency.
        /// </summary>
        [Description("Расчет НКД на заданную дату")]
        ITableResult GetAccruedInterestOnDate(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue(null)] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding);

        /// <summary>
        /// The defaults are zeroPaymentAfterDefault false, dateType the literal "EventDate" and
        /// isShowDefault true. eventTypes, startDate, endDate and cashFlowDate default to null.
        /// </summary>
        [Description("Возвращает профессиональный календарь облигационных событий по инструментам за период")]
        ITableResult GetCashFlowCalendar(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object eventTypes, [Optional] [DefaultParameterValue(false)] bool zeroPaymentAfterDefault, [Optional] [DefaultParameterValue(null)] object startDate, [Optional] [DefaultParameterValue(null)] object endDate, [Optional] [DefaultParameterValue("EventDate")] string dateType, [Optional] [DefaultParameterValue(null)] object cashFlowDate, [Optional] [DefaultParameterValue(true)] bool isShowDefault);

        [Description("Возвращает список гарантов/оферентов для инструмента")]
        ITableResult GetOfferorsGuarantors(object instrumentCodes, [Optional] [DefaultParameterValue(null)] object date);

        /// <summary>
        /// Takes the same trailing parameters and defaults as GetAccruedInterestOnDate, with
        /// endPeriodDate inserted as a required second argument of type object rather than
        /// DateTime.
        /// </summary>
        [Description("Расчет НКД за период")]
        ITableResult GetAccruedInterestOnPeriod(object instrumentCodes, object endPeriodDate, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue(null)] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding);

        /// <summary>
        /// Both arguments are optional, so GetOffers can be called with none.
        /// </summary>
        [Description("Возвращает данные по досрочным выкупам/офертам")]
        ITableResult GetOffers([Optional] [DefaultParameterValue(null)] object ids, [Optional] [DefaultParameterValue(null)] string filter);

        /// <summary>
        /// valueType and periods are object with a boxed 0 as their default, and rateNew,
        /// couponForecast and couponBinding default to null.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации")]
        ITableResult GetBondCalc(object instrumentTypedId, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(null)] object rateNew, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponForecast, [Optional] [DefaultParameterValue(null)] object couponBinding);

        /// <summary>
        /// Takes GetBondCalc's eight parameters in the same order, then adds usePayDate false,
        /// isCloseRegister false, taxModel 0 and commission null. An argument list written for
        /// GetBondCalc is therefore also a valid call here.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации (имеет дополнительные переключатели)")]
        ITableResult GetBondCalcAdv(object instrumentTypedId, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(null)] object rateNew, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponForecast, [Optional] [DefaultParameterValue(null)] object couponBinding, [Optional] [DefaultParameterValue(false)] bool usePayDate, [Optional] [DefaultParameterValue(false)] bool isCloseRegister, [Optional] [DefaultParameterValue(0)] int taxModel, [Optional] [DefaultParameterValue(null)] object commission);

        /// <summary>
        /// Unlike GetBondCalc, this form has no rateNew, couponForecast or couponBinding; it takes
        /// couponRates and couponDates after periods instead.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации")]
        ITableResult GetBondCalcMulti(object instrumentTypedIds, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponRates, [Optional] [DefaultParameterValue(null)] object couponDates);

        /// <summary>
        /// Extends GetBondCalcMulti in the same way GetBondCalcAdv extends GetBondCalc, adding the
        /// same four trailing switches with the same defaults.
        /// </summary>
        [Description("Рассчитывает доходности и дюрации (имеет дополнительные переключатели)")]
        ITableResult GetBondCalcMultiAdv(object instrumentTypedIds, DateTime date, object value, [Optional] [DefaultParameterValue(0)] object valueType, [Optional] [DefaultParameterValue(0)] object periods, [Optional] [DefaultParameterValue(null)] object couponRates, [Optional] [DefaultParameterValue(null)] object couponDates, [Optional] [DefaultParameterValue(false)] bool usePayDate, [Optional] [DefaultParameterValue(false)] bool isCloseRegister, [Optional] [DefaultParameterValue(0)] int taxModel, [Optional] [DefaultParameterValue(null)] object commission);

        [Description("Подбор аналогов для заданных бумаг")]
        ITableResult SearchAnalogs(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object calcDate, [Optional] [DefaultParameterValue(null)] object searchParams);

        [Description("Возвращает параметры облигаций на дату")]
        ITableResult GetBondParams(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object date);

        /// <summary>
        /// date, curveCode and terms are all required. numDecimals defaults to 4, pointType and
        /// curveType default to true, and dateType, typed object, defaults to the string "ACTUAL".
        /// </summary>
        [Description("Значения кривых доходности на дату")]
        ITableResult GetCalcCurveRatesOnDate(object date, object curveCode, object terms, [Optional] [DefaultParameterValue(4)] int numDecimals, [Optional] [DefaultParameterValue(true)] bool pointType, [Optional] [DefaultParameterValue(true)] bool curveType, [Optional] [DefaultParameterValue("ACTUAL")] object dateType);

        /// <summary>
        /// Here shiftTypeSource defaults to the string "Calendar" rather than null as in the other
        /// accrued-interest methods, and both ends of the range are optional.
        /// </summary>
        [Description("Расчет НКД для флоатеров за период")]
        ITableResult GetAccruedInterestFloatersOnPeriod(object instrumentTypedIds, [Optional] [DefaultParameterValue(null)] object beginDate, [Optional] [DefaultParameterValue(null)] object endDate, [Optional] [DefaultParameterValue(null)] object cashFlowCalcDate, [Optional] [DefaultParameterValue(0)] int shiftDays, [Optional] [DefaultParameterValue("Calendar")] object shiftTypeSource, [Optional] [DefaultParameterValue(null)] string typeCurrency, [Optional] [DefaultParameterValue(true)] bool useRounding);
    }
}
