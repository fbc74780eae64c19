/*
 * Prices a bond from its full price: for each requested reference point it builds per-bond cash
 * flows from the events calendar, solves for a yield, and reports duration, convexity and spreads
 * over a G-curve. CalculateFromFullPrice first validates the calendar, price and sell date. It
 * then rewrites the requests according to offers, fixed rate and perpetual status, and expands
 * them into coded points ordered by date. Each point then goes either through a closed-form
 * single-payment path or through an iterative yield search. All settings are fixed in readonly
 * fields by the constructor, and the calculations only read them.
 */
using Efir.DataHub.Common.Models.FintoolAndEmitents;
using MathNet.Numerics.LinearAlgebra;
using BridaZo.BondCalculator.Enums;
using BridaZo.BondCalculator.Extensions;
using BridaZo.BondCalculator.Models;
using BridaZo.Common;
using BridaZo.Common.Enums;
using BridaZo.Common.Extensions;
using BridaZo.Common.GCurve;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.BondCalculator
{
    public class BondCalculator
    {
        /// <summary>
        /// Cap on refinement passes in CalculateFromFullPrice(ReferencePoint); if no pass settles
        /// within _epsilon, that point returns null and is dropped from the result.
        /// </summary>
        private const int MaxIterations = 100;
        /// <summary>
        /// Decimal places used when rounding coupon and accrued-interest amounts.
        /// </summary>
        private readonly int _numDecimals = 2;
        private readonly double _epsilon;
        /// <summary>
        /// Coupon value returned by GetCpnValue for the Fix method; GetPayBond then feeds it
        /// through the same percentage formula as a rate.
        /// </summary>
        private readonly double _fixValue = 8;
        private readonly Bond _bond;
        private readonly CashFlowCalendar _calendar;
        private readonly GCurveParams _curveParams;
        private readonly bool _usePayDate;
        private readonly bool _useFixDate;
        /// <summary>
        /// Picks the date used by GetResidualFaceValue: FixDate when useFixDate is set, otherwise
        /// EventDate.
        /// </summary>
        private readonly Func<TimeTableFieldsDto, DateTime?> _fixDateSelector;
        private readonly int _shiftDays;
        private readonly WorkingDays _workingDays;
        /// <summary>
        /// Used only when the calendar builds reference points in GetNumberedPoints; pay-date
        /// timing of flows is driven separately by _usePayDate.
        /// </summary>
        private readonly Func<TimeTableFieldsDto, DateTime?> _payDateSelector;
        private readonly CouponMethod _couponMethod;
        private readonly double _commission;
        private readonly double _slippage;

        #region Ctor

        /// <summary>
        /// Defaults use event dates rather than pay or fix dates, no working-day shift, rate-based
        /// coupon projection, 1e-5 convergence and no trading costs.
        /// </summary>
        public BondCalculator(
            BondCalcData bondCalcData,
            bool usePayDate = false,
            bool useFixDate = false,
            int shiftDays = 0,
            CouponMethod couponMethod = CouponMethod.Rate,
            double epsilon = 1e-5,
            double commission = 0d,
            double slippage = 0d)
        {
            // Only bondCalcData itself is checked; its members are taken as given. The spread
            // helpers return NaN when the curve parameters are null.
            if (bondCalcData == null)
            {
                throw new ArgumentNullException(nameof(bondCalcData));
            }

            _epsilon = epsilon;
            _calendar = bondCalcData.EventsCalendar;
            _bond = bondCalcData.Bond;
            _curveParams = bondCalcData.GCurveParams;
            _payDateSelector = usePayDate ? new Func<TimeTableFieldsDto, DateTime?>(p => p?.PayDate) : new Func<TimeTableFieldsDto, DateTime?>(p => p?.EventDate);
            _usePayDate = usePayDate;
            _fixDateSelector = useFixDate ? new Func<TimeTableFieldsDto, DateTime?>(e => e.FixDate) : new Func<TimeTableFieldsDto, DateTime?>(e => e.EventDate);
            _useFixDate = useFixDate;
            _shiftDays = shiftDays;
            _workingDays = bondCalcData.WorkingDays;
            _couponMethod = couponMethod;
            _commission = commission;
            _slippage = slippage;
        }

        #endregion Ctor

        #region Public

        /// <summary>
        /// Получает скорректированный номинал облигации для указанной даты
        /// </summary>
        public double GetResidualFaceValue(DateTime? date)
        {
            // Residual face is current face minus the complement the calendar reports for the
            // date; e.g. face 1000 and a complement of 300 give 700. A null date gives NaN, which
            // spreads through every product using it.
            return date != null
                ? _bond.CurrentFaceValue - _calendar.GetComplementFaceValue(date.Value, _fixDateSelector)
                : double.NaN;
        }

        /// <summary>
        /// Returns an error result for an empty calendar, a zero full price or a sell date before
        /// the calculation date. Otherwise it returns one calculation per numbered point whose
        /// yield could be found, ordered by point date. Points whose iteration fails are left out,
        /// so the list can be shorter than the points.
        /// </summary>
        public BondCalculationResult CalculateFromFullPrice(
            IEnumerable<ReferencePointRequest> pointRequests,
            DateTime? sellDate = null,
            double sellPrice = 0.0)
        {
            if (_calendar.IsEmpty)
            {
                return BondCalculationResult.FromError("Календарь событий не может быть пустой");
            }

            // double.Epsilon is the smallest positive double, so this rejects only a price of zero
            // or the tiniest subnormal; small positive prices pass. The same test guards the
            // divisions below.
            if (Math.Abs(_bond.FullPrice) <= double.Epsilon)
            {
                return BondCalculationResult.FromError("Цена облигации не может быть нулем");
            }

            // A null sell date skips this check, and a sell date equal to the calculation date
            // passes.
            if (sellDate != null && sellDate.Value < _bond.CalcDate)
            {
                return BondCalculationResult.FromError("Дата выхода не может быть меньше даты расчета");
            }

            // Requests are rewritten before expansion because the calendar builds points from the
            // rewritten request types.
            var adjustedRequests = GetAdjustedRequests(pointRequests);

            return BondCalculationResult.FromValue(GetNumberedPoints(adjustedRequests, sellDate, sellPrice)
                .Select(pair => GetCalculation(pair.code, pair.point))
                .Where(calculation => calculation != null)
                .ToList());
        }

        /// <summary>
        /// Accrued interest at a date is taken from the calendar event covering it. There is no
        /// accrual when no event is found, or when fix dates are enabled and the date is on or
        /// after the event's fix date. The coupon start is the event date minus EventPeriod days.
        /// By rate, the interest is rate × year fraction × residual face, e.g. 10 % × 0.25 × 1000 =
        /// 25.00. By sum, it is Pay1Bond × year fraction / period. Both are rounded to two
        /// decimals.
        /// </summary>
        public double GetAccruedInterest(DateTime date)
        {
            var row = _calendar.GetEvent(date);

            if (row == null)
            {
                return 0.0;
            }

            var rowFixDate = row.FixDate;

            // A null FixDate makes the lifted comparison false, so accrual proceeds.
            if (_useFixDate && date >= rowFixDate)
            {
                return 0.0;
            }

            var period = Convert.ToDouble(row?.EventPeriod);
            // The covering row must have an EventDate; Value throws otherwise.
            var prevCouponDate = row.EventDate.Value.AddDays(-period);
            var yearFraction = _bond.GetBasis().GetYearFraction(prevCouponDate, date, period);
            var rate = Convert.ToDouble(row.Value) / 100.0;
            var residualFaceValue = GetResidualFaceValue(date);

            return _bond.Fintool.AccruedIntCalcTypeIsRate()
                ? Math.Round(rate * yearFraction * residualFaceValue, _numDecimals) // ACI по ставке
                : Math.Round(Convert.ToDouble(row.Pay1Bond) * yearFraction / period, _numDecimals); // ACI по сумме
        }

        /// <summary>
        /// Year fraction from the calculation date to a flow. With pay dates, the adjusted pay date
        /// is moved off a weekend or holiday and then shifted by _shiftDays working days; otherwise
        /// the event date is used. A missing event date gives 0.
        /// </summary>
        public double GetYearFractionToEvent(TimeTableFieldsDto cashFlowEvent)
        {
            if (cashFlowEvent.EventDate == null)
            {
                return 0.0;
            }

            var endDate = _usePayDate ? _workingDays.AddDays(GetNearestWorkingDayFrom(cashFlowEvent.GetAdjustedPayDate()), _shiftDays) : cashFlowEvent.EventDate.Value;

            return _bond.GetBasis().GetYearFraction(_bond.CalcDate, endDate, null);
        }

        /// <summary>
        /// Simple, non-compounded yield: (cash received / full price − 1) / years to the point. For
        /// Sell and Rate points, the exit amount net of commission and slippage, plus accrued
        /// interest at exit, is added. Example: flows of 1100, a price of 1000 and 2 years give
        /// (1.1 − 1) / 2 = 0.05. A zero price or zero fraction gives 0.
        /// </summary>
        internal double CalculateSimpleYield(List<CashFlowEvent> events, ReferencePoint point)
        {
            var endDate = point.GetDate();
            var yearFraction = _bond.GetBasis().GetYearFraction(_bond.CalcDate, endDate, GetCouponPeriod());
            var lastEventPriceForSell = point.Type == ReferencePointType.Sell
                                        || point.Type == ReferencePointType.Rate
                ? GetSellPointPay1Bond(point) * (1 - _commission - _slippage) + GetAccruedInterest(endDate)
                : 0.0;

            // GetCashFlow sets Pay1Bnd to 0 for unused rows, so summing every event counts only
            // the flows inside the holding window.
            var sumOfCash = events.Sum(e => e.Pay1Bnd) + lastEventPriceForSell;

            return Math.Abs(_bond.FullPrice) > double.Epsilon && Math.Abs(yearFraction) > double.Epsilon
                ? (sumOfCash / _bond.FullPrice - 1) / yearFraction
                : 0.0;
        }

        #endregion Public

        #region Private

        /// <summary>
        /// Applies three rewrites in order, lazily through Select. Fixed-rate non-perpetual bonds
        /// have Rate passed to GetReplacedWithMaturity. Without an active offer at the calculation
        /// date, Call and Offer are passed too. Perpetual bonds then have maturity replaced by an
        /// Offer request when an offer is known, else by a Call request. The calendar checks run
        /// only when GetNumberedPoints enumerates the requests.
        /// </summary>
        private IEnumerable<ReferencePointRequest> GetAdjustedRequests(IEnumerable<ReferencePointRequest> pointRequests)
        {
            return pointRequests.Select(request =>
            {
                var req = request;

                if (IsFixedRateOA())
                {
                    req = req.GetReplacedWithMaturity(ReferencePointType.Rate);
                }

                if (HasNoActiveOffer())
                {
                    req = req
                        .GetReplacedWithMaturity(ReferencePointType.Call)
                        .GetReplacedWithMaturity(ReferencePointType.Offer);
                }

                if (!_bond.Fintool.IsPerpetualBond())
                {
                    return req;
                }

                return req.GetMaturityReplacedWith(IsOfferExists() ? RequestType.Offer : RequestType.Call, ReferencePointType.Offer);
            });
        }

        /// <summary>
        /// Exit cash per bond is residual face at the point date times the quoted price in percent,
        /// e.g. 700 × 98.5 / 100 = 689.5.
        /// </summary>
        private double GetSellPointPay1Bond(ReferencePoint sell)
        {
            return GetResidualFaceValue(sell.GetDate()) * sell.Price / 100.0;
        }

        /// <summary>
        /// A null calculation stays null, so the caller's filter drops failed points.
        /// </summary>
        private BondCalculation GetCalculation(string code, ReferencePoint point)
        {
            var calc = CalculateFromFullPrice(point);

            return calc == null ? null : new BondCalculation(calc, _bond, point, code);
        }

        /// <summary>
        /// Coupon value for projected flows: the −1 marker for Forecast, _fixValue for Fix, and 0
        /// when no coupon is known at the calculation date. For Rate it is the last coupon's rate.
        /// Otherwise it is the last coupon's payment over residual face at its date, e.g. 35 / 700
        /// = 0.05, or 0 when that face is zero.
        /// </summary>
        private double GetCpnValue()
        {
            if (_couponMethod.IsForecast())
            {
                return -1.0;
            }

            if (_couponMethod.IsFix())
            {
                return _fixValue;
            }

            var last = _calendar.GetLastKnownCoupon(_bond.CalcDate);

            if (last == null)
            {
                return 0.0;
            }

            var refVal = Convert.ToDouble(_couponMethod.IsRate() ? last.Value : last.Pay1Bond);

            if (_couponMethod.IsRate())
            {
                return refVal;
            }

            var residualFaceValue = GetResidualFaceValue(last.EventDate);

            return Math.Abs(residualFaceValue) > double.Epsilon
                ? refVal / residualFaceValue
                : 0.0;
        }

        /// <summary>
        /// Expands every request into calendar points and numbers the points from 1 within each
        /// point type, so two Offer points get 1 and 2 even when they come from separate requests.
        /// Null codes become empty. OrderBy is stable, so points on the same date keep their group
        /// order.
        /// </summary>
        private List<(string code, ReferencePoint point)> GetNumberedPoints(
            IEnumerable<ReferencePointRequest> pointRequests,
            DateTime? sellDate = null,
            double sellPrice = 0.0)
        {
            return pointRequests
                .SelectMany(request => _calendar.GetReferencePoints(
                    request,
                    _bond.CalcDate,
                    _payDateSelector,
                    _bond.GetBasis(),
                    sellDate,
                    sellPrice))
                .GroupBy(point => point.Type,
                    (eventType, refPoints) =>
                        refPoints.Select((point, number) => (code: point.GetPointCode(number + 1) ?? "", point)))
                .Select(numberedPointsByType => numberedPointsByType)
                .SelectMany(numberedPoints => numberedPoints)
                .OrderBy(pointWithCode => pointWithCode.point.GetDate()).ToList();
        }

        /// <summary>
        /// Discount bonds and bonds with one remaining payment use the closed form. Otherwise the
        /// simple yield seeds a fixed-point iteration until two successive yields differ by less
        /// than _epsilon. If a step cannot run because the discounted price or duration is zero,
        /// the current estimate is returned with only its yields set. Running out of iterations
        /// returns null.
        /// </summary>
        private CalculationDto CalculateFromFullPrice(ReferencePoint referencePoint)
        {
            if (_bond.Fintool.IsDiscounted() || _calendar.IsSinglePayment(_bond.CalcDate))
            {
                return CalculateSinglePaymentBond(referencePoint);
            }

            var events = GetCashFlowRows(referencePoint);
            var currentYield = CalculateCurrentYield(events);
            var simpleYield = CalculateSimpleYield(events, referencePoint);
            var estimatedYield = simpleYield;

            for (var i = 0; i < MaxIterations; i++)
            {
                var calculation = CalculateStep(events, estimatedYield, referencePoint);

                if (calculation == null)
                {
                    return new CalculationDto { Yield = estimatedYield, CurrentYield = currentYield, SimpleYield = simpleYield };
                }

                // Only the converged step gets nominal, current and simple yields; its durations
                // and spreads come from that last step.
                if (Math.Abs(calculation.Yield - estimatedYield) < _epsilon)
                {
                    calculation.NominalYield = CalculateNominalYield(calculation);
                    calculation.CurrentYield = currentYield;
                    calculation.SimpleYield = simpleYield;
                    return calculation;
                }

                estimatedYield = calculation.Yield;
            }

            return null;
        }

        /// <summary>
        /// Redemption amount for the single-payment path: current face for maturity, call and offer
        /// points, and the quoted price for sell and rate points. Any other type gives NaN, which
        /// makes the simple yield NaN.
        /// </summary>
        private double GetPrice(ReferencePoint refPoint)
        {
            switch (refPoint.Type)
            {
                case ReferencePointType.Mty:
                case ReferencePointType.Call:
                case ReferencePointType.Offer:
                    return _bond.CurrentFaceValue;

                case ReferencePointType.Rate:
                case ReferencePointType.Sell:
                    return refPoint.Price;

                default:
                    return double.NaN;
            }
        }

        /// <summary>
        /// Closed form for one remaining payment, with t years to the point. The yield is ((face +
        /// coupon) / price)^(1/t) − 1; e.g. face 1000, no coupon, price 900 and t = 1 give 0.1111.
        /// Duration is t, effective duration t/(1+y) and convexity t(t+1). G- and Z-spread both
        /// equal the curve spread at t.
        /// </summary>
        private CalculationDto CalculateSinglePaymentBond(ReferencePoint referencePoint)
        {
            var dateTo = referencePoint.GetDate();
            var singleCouponPayment = Convert.ToDouble(_calendar.GetCoupons().SingleOrDefault(c => c.EventDate >= dateTo)?.Pay1Bond);
            var yearFraction = _bond.GetBasis().GetYearFraction(_bond.CalcDate, dateTo, null);

            var zeroCouponYield = Math.Abs(_bond.FullPrice) > double.Epsilon && Math.Abs(yearFraction) > double.Epsilon
                ? Math.Pow((_bond.CurrentFaceValue + singleCouponPayment) / _bond.FullPrice, 1.0 / yearFraction) - 1.0
                : 0.0;

            // With one flow, the cash-flow variance t(t+1) − t − t² is algebraically zero.
            var durationSquared = yearFraction * (yearFraction + 1);
            var gspreadZero = _curveParams.GetGspreadInBasisPoints(yearFraction, zeroCouponYield);

            var price = GetPrice(referencePoint);
            // This simple yield uses GetPrice, so sell and rate points use the quoted price; it
            // also serves as the nominal yield.
            var result = Math.Abs(_bond.FullPrice) > double.Epsilon && Math.Abs(yearFraction) > double.Epsilon
                ? ((price + singleCouponPayment) / _bond.FullPrice - 1) / yearFraction
                : 0;

            return new CalculationDto
            {
                Yield = zeroCouponYield,
                CurrentYield = Math.Abs(_bond.FullPrice) > double.Epsilon && Math.Abs(yearFraction) > double.Epsilon
                    ? singleCouponPayment / _bond.FullPrice / yearFraction
                    : 0.0,
                SimpleYield = result,
                NominalYield = result,
                Duration = yearFraction,
                EffectiveDuration = Math.Abs(1.0 + zeroCouponYield) > double.Epsilon
                    ? yearFraction / (1.0 + zeroCouponYield)
                    : 0.0,
                Convexity = durationSquared,
                EffectiveConvexity = Math.Abs(1.0 + zeroCouponYield) > double.Epsilon
                    ? durationSquared / Math.Pow(1.0 + zeroCouponYield, 2.0)
                    : 0.0,
                CashFlowVariance = durationSquared - yearFraction - Math.Pow(yearFraction, 2),
                Gspread = gspreadZero,
                Zspread = gspreadZero
            };
        }

        /// <summary>
        /// Per-bond amount of a used flow; unused flows give 0. The projected payment is divided by
        /// 1 + commission + slippage, e.g. 35 / 1.003 ≈ 34.90. Maturity and call rows are not
        /// divided. Neither is a coupon that is one ID before the point's event when the next row
        /// is a call, or that is the point's event when the next row is full maturity.
        /// </summary>
        private double GetPay1Bnd(TimeTableFieldsDto current, TimeTableFieldsDto payment, long? endCpnNo, bool use)
        {
            if (!use)
            {
                return 0.0;
            }

            var payBond = GetPayBond(current, use);

            var denominator = GetDenominator();

            return payBond / denominator;

            double GetDenominator()
            {
                if (current.IsFullMaturity() || current.IsCall())
                {
                    return 1.0;
                }

                if (current.IsCoupon() && (payment.IsCall() && current.EventID == endCpnNo - 1 || payment.IsFullMaturity() && current.EventID == endCpnNo))
                {
                    return 1.0;
                }

                return 1 + _commission + _slippage;
            }
        }

        /// <summary>
        /// Known flows (MinusOne) and calls use the calendar payment as listed. Rate and Fix
        /// project coupon value × period year fraction / 100 × residual face, e.g. 8 × 0.5 / 100 ×
        /// 1000 = 40. Forecast throws. Other methods use coupon value × residual face.
        /// </summary>
        private double GetPayBond(TimeTableFieldsDto row, bool isUse)
        {
            if (GetTypeUse(row, isUse) == TypeUse.MinusOne || row.IsCall())
            {
                return Convert.ToDouble(row.Pay1Bond);
            }

            // The Fix methods' value stands in for a rate, so it is projected as a rate too.
            if (_couponMethod.IsRate() || _couponMethod.IsFix())
            {
                var basis = _bond.GetBasis();

                // A row without a period projects a zero coupon.
                if (row.EventPeriod == null)
                {
                    return 0.0;
                }

                var period = Convert.ToDouble(row.EventPeriod.Value);
                var startDate = row.EventDate.Value.AddDays(-period);
                var endDate = row.EventDate.Value;
                var yearFraction = basis.GetYearFraction(startDate, endDate, period);
                var rate = GetRate(row, isUse);
                var residualFaceValue = GetResidualFaceValue(row.EventDate);

                return Math.Round(rate * yearFraction / 100.0 * residualFaceValue, _numDecimals);
            }

            if (_couponMethod.IsForecast())
            {
                throw new NotImplementedException();
            }

            return Math.Round(GetCpnValue() * GetResidualFaceValue(row.EventDate), _numDecimals);
        }

        /// <summary>
        /// If no event falls on the point date this is null, and the ID comparisons in
        /// GetDenominator are then false.
        /// </summary>
        private long? GetEndCpnNo(ReferencePoint point)
        {
            return _calendar.GetEventOnDate(point.GetDate())?.EventID;
        }

        /// <summary>
        /// Coupons and maturities whose rate date is absent or not after the calculation date count
        /// as known payments. Other used flows are projected from the last rate under Rate, or from
        /// the last payment otherwise.
        /// </summary>
        private TypeUse GetTypeUse(TimeTableFieldsDto cashFlowEvent, bool isUse)
        {
            if (!isUse)
            {
                return TypeUse.DoNotUse;
            }

            if ((cashFlowEvent.IsCoupon() || cashFlowEvent.IsMaturity()) && (cashFlowEvent.RateDate == null || _bond.CalcDate >= cashFlowEvent.RateDate))
            {
                return TypeUse.MinusOne;
            }

            return _couponMethod.IsRate()
                ? TypeUse.ProlongLastRate
                : TypeUse.ProlongLastCouponPayment;
        }

        /// <summary>
        /// Accrued interest is added only to a used call row that has a next row. It is residual
        /// face at the working pay date × rate / 100 × year fraction from the event date to that
        /// pay date, rounded. When accrued interest is not calculated by rate, the result is NaN.
        /// </summary>
        private double GetAccruedInterest(
            TimeTableFieldsDto current,
            TimeTableFieldsDto next,
            bool isUse)
        {
            if (!current.IsCall() || !isUse || next == null)
            {
                return 0.0;
            }

            var residualFaceValue = GetResidualFaceValue(GetNearestWorkingDayFrom(current.GetAdjustedPayDate()));
            var yearFraction = GetEventDatePayDateYearFraction();
            var rate = GetRate(current, isUse);
            var result = _bond.Fintool.AccruedIntCalcTypeIsRate()
                ? residualFaceValue * rate / 100.0
                : double.NaN;

            return Math.Round(yearFraction * result, _numDecimals);

            double GetEventDatePayDateYearFraction()
            {
                return _bond.GetBasis()
                    .GetYearFraction(
                        current.EventDate.Value,
                        GetNearestWorkingDayFrom(current.GetAdjustedPayDate()),
                        Convert.ToDouble(next.EventPeriod));
            }
        }

        /// <summary>
        /// The −1 Forecast marker from GetCpnValue raises NotImplementedException when the flow's
        /// use type is One; any other value is returned as is.
        /// </summary>
        private double GetRate(TimeTableFieldsDto cashFlowEvent, bool isUse)
        {
            var couponValue = GetCpnValue();

            if (Math.Abs(couponValue - -1) < double.Epsilon && GetTypeUse(cashFlowEvent, isUse) == TypeUse.One)
            {
                throw new NotImplementedException();
            }

            return couponValue;
        }

        /// <summary>
        /// Nominal yield. If the calculation date lies on or after the previous coupon and before
        /// the last one, it is the one-period return (last coupon + last face) / price − 1.
        /// Otherwise the annual yield is converted to periodic compounding as ((1+y)^(1/n) − 1) ×
        /// n, e.g. y = 0.1025 and n = 2 give 0.10. Without coupons it is NaN.
        /// </summary>
        private double CalculateNominalYield(CalculationDto next)
        {
            var coupons = _calendar.GetCoupons();
            var lastCoupon = coupons.LastOrDefault();

            if (lastCoupon == null)
            {
                return double.NaN;
            }

            var previous = coupons.LastOrDefault(row => row.EventID < lastCoupon.EventID);

            bool CashFlowDateIsLessThanLastCouponDate()
            {
                var date = _bond.CalcDate;

                return previous != null && date >= previous.EventDate && date < lastCoupon.EventDate;
            }

            if (CashFlowDateIsLessThanLastCouponDate())
            {
                var cpn = Convert.ToDouble(lastCoupon.Pay1Bond);
                var facevalue = Convert.ToDouble(_calendar.LastFaceValue());

                return Math.Abs(_bond.FullPrice) > double.Epsilon
                    ? (cpn + facevalue) / _bond.FullPrice - 1.0
                    : 0.0;
            }

            var coupPerYear = Convert.ToDouble(_bond.Fintool.CouponPerYear);

            return (Math.Pow(1.0 + next.Yield, 1.0 / coupPerYear) - 1.0) * coupPerYear;
        }

        /// <summary>
        /// One refinement pass. Every flow plus any exit flow is discounted at the estimate to give
        /// an estimated price P̂, and duration weights are taken against P̂. With r = ln(P/P̂)/D,
        /// the update is y' = (1+y)·exp(r·(V/D·r/2 − 1)) − 1, V being the cash-flow variance. When
        /// P̂ equals P, r = 0 and y' = y, which ends the loop. A zero P̂ or duration returns null.
        /// </summary>
        private CalculationDto CalculateStep(List<CashFlowEvent> events, double estimatedYield, ReferencePoint point)
        {
            var row = events.Concat(GetSellEvent(point)).Select(cashFlow => CashFlowDiscounted.FromCashFlow(cashFlow, _curveParams, estimatedYield)).ToList();
            var estFullPrice = row.Sum(r => r.CashFlowDiscount);

            if (Math.Abs(estFullPrice) < double.Epsilon)
            {
                return null;
            }

            var rowDiscountedDurationGCurve = row.Select(r => CashFlowDuration.FromDiscounted(r, estFullPrice)).ToList();
            // Grouping on a constant key collapses all rows into one group, so the three sums come
            // out together; an empty row already returned null above.
            var agg = rowDiscountedDurationGCurve.GroupBy(r => 1)
                .Select(g => new
                {
                    duration = g.Sum(r => r.Duration),
                    durationSquared = g.Sum(r => r.DurationSquared),
                    gCurve = g.Sum(r => r.GCurve)
                })
                .Single();

            var duration = agg.duration;

            if (Math.Abs(duration) < double.Epsilon)
            {
                return null;
            }

            // Variance is the second moment minus duration squared, i.e. how widely flow times
            // spread around the duration.
            var convexity = agg.durationSquared + duration;
            var cashFlowVariance = agg.durationSquared - Math.Pow(duration, 2);
            var result = Math.Log(_bond.FullPrice / estFullPrice) / duration;
            var calculatedYield = (1.0 + estimatedYield) * Math.Exp(result * (cashFlowVariance / duration * (result / 2.0) - 1.0)) - 1.0;
            // Z-spread estimate: duration-weighted average of the gap between the new yield and
            // each flow's curve rate, in basis points.
            var estZspread = ToBasisPoints(
                rowDiscountedDurationGCurve.Sum(r => r.Duration * (calculatedYield - r.GCurve)) / duration);
            // Repricing at curve + Z-spread gives weights for effective duration and its second
            // moment. The log ratio of market price to that price then corrects the Z-spread to
            // second order.
            var totalG = rowDiscountedDurationGCurve.Sum(r => CashFlowDiscountG(r.YearFraction, r.Pay1Bnd, r.GCurve, estZspread));
            var aggT = rowDiscountedDurationGCurve.Select(r =>
            {
                var cashFlowDiscount = CashFlowDiscountG(r.YearFraction, r.Pay1Bnd, r.GCurve, estZspread);
                var currentTGz = cashFlowDiscount * r.YearFraction / totalG;

                return (
                    tGz: currentTGz,
                    t2PlusTgz: currentTGz * (r.YearFraction + 1.0)
                );
            }).GroupBy(r => 1).Select(g => new
            {
                TGz = g.Sum(r => r.tGz),
                T2plusTgz = g.Sum(r => r.t2PlusTgz)
            }).Single();
            var tGz = aggT.TGz;
            var totalGweighted = aggT.T2plusTgz;
            var gspreadZspread = Math.Log(_bond.FullPrice / totalG) / tGz;
            var zspreadGspread = estZspread - ToBasisPoints(gspreadZspread * (1.0 - gspreadZspread * (totalGweighted / tGz - tGz) / 2.0));
            // G-spread of the new yield over the curve rate at this duration.
            var gspreadResult = _curveParams.GetGspreadInBasisPoints(duration, calculatedYield);
            return new CalculationDto
            {
                Yield = calculatedYield,
                Convexity = convexity,
                EffectiveConvexity = totalGweighted,
                Duration = duration,
                EffectiveDuration = tGz,
                Gspread = gspreadResult,
                Zspread = zspreadGspread,
                CashFlowVariance = cashFlowVariance
            };
        }

        /// <summary>
        /// Sell and Rate points get one extra terminal flow: the exit amount timed at the year
        /// fraction to the point date. Other types add nothing.
        /// </summary>
        private IEnumerable<CashFlowEvent> GetSellEvent(ReferencePoint point)
        {
            if (point.Type != ReferencePointType.Sell && point.Type != ReferencePointType.Rate)
            {
                yield break;
            }

            var endDate = point.GetDate();
            var yearFraction = GetSellYearFraction(endDate);
            var pay1Bnd = GetSellPointPay1Bond(point);

            yield return new CashFlowEvent
            {
                Pay1Bnd = pay1Bnd,
                YearFraction = yearFraction
            };
        }

        private double GetSellYearFraction(DateTime endDate)
        {
            var period = _calendar.GetEventOnDate(endDate)?.EventPeriod;

            return _bond.GetBasis().GetYearFraction(_bond.CalcDate, endDate, Convert.ToDouble(period));
        }

        /// <summary>
        /// Current yield: the first flow dated after the calculation date, divided by price and by
        /// the years to its event or pay date. Without such a flow it is NaN. Discount bonds pass
        /// no coupon period. Every event must have an EventDate for the search.
        /// </summary>
        private double CalculateCurrentYield(List<CashFlowEvent> events)
        {
            var first = events.FirstOrDefault(e => e.EventDate.Value > _bond.CalcDate);
            var firstPay = first?.Pay1Bnd ?? 0.0;
            var dt = _usePayDate ? first?.PayDt : first?.EventDate;

            if (dt == null)
            {
                return double.NaN;
            }

            var period = _bond.Fintool.IsDiscounted() ? (double?)null : GetCouponPeriod();
            var yearFraction = _bond.GetBasis().GetYearFraction(_bond.CalcDate, dt.Value, period);

            return Math.Abs(_bond.FullPrice) > double.Epsilon && Math.Abs(yearFraction) > double.Epsilon
                ? firstPay / _bond.FullPrice / yearFraction
                : 0.0;
        }

        /// <summary>
        /// Period of the event covering the calculation date, or 0 when none covers it.
        /// </summary>
        private double GetCouponPeriod()
        {
            return Convert.ToDouble(_calendar.GetEvent(_bond.CalcDate)?.EventPeriod);
        }

        private DateTime GetPayDt(TimeTableFieldsDto cashFlowEvent)
        {
            return GetNearestWorkingDayFrom(cashFlowEvent.GetAdjustedPayDate());
        }

        /// <summary>
        /// A weekend or holiday date is moved by one call to _workingDays.AddDays; any other date
        /// is returned unchanged.
        /// </summary>
        private DateTime GetNearestWorkingDayFrom(DateTime date)
        {
            return date.IsWeekend() || _workingDays.IsHoliday(date)
                ? _workingDays.AddDays(date, 1)
                : date;
        }

        /// <summary>
        /// Each calendar row is paired with its next row, so the call and maturity rules in
        /// GetPay1Bnd and GetAccruedInterest can look ahead.
        /// </summary>
        private List<CashFlowEvent> GetCashFlowRows(ReferencePoint point)
        {
            return _calendar.WithNextValues().Select(pair => GetCashFlow(pair.current, pair.next, point)).ToList();
        }

        /// <summary>
        /// Amount = accrued interest on used calls + per-bond payment. PayDt and PayPerBond are
        /// filled even for unused rows, and the curve rate only for used ones.
        /// </summary>
        private CashFlowEvent GetCashFlow(
            TimeTableFieldsDto current,
            TimeTableFieldsDto next,
            ReferencePoint point)
        {
            var isUse = GetUse(current, point);
            var ai = GetAccruedInterest(current, next, isUse);
            var endCpnNo = GetEndCpnNo(point);
            var pay1Bnd = ai + GetPay1Bnd(current, next, endCpnNo, isUse);

            // Если сценарий не используется, проценты не считаем
            var yearFraction = isUse ? GetYearFractionToEvent(current) : 0.0;

            return new CashFlowEvent
            {
                Use = isUse,
                EventDate = current.EventDate,
                PayDt = GetPayDt(current),
                Pay1Bnd = pay1Bnd,
                Ai = ai,
                YearFraction = yearFraction,
                PayPerBond = Convert.ToDouble(current.Pay1Bond),
                GCurveY = isUse ? GetGCurveY(_curveParams, yearFraction) : 0.0
            };
        }

        /// <summary>
        /// Annual-compounding discount at curve + Z-spread, e.g. 50 at t = 2, curve 0.08 and 200 bp
        /// gives 50 / 1.1² ≈ 41.32.
        /// </summary>
        private double CashFlowDiscountG(double yearFraction, double pay1Bnd, double gCurve, double estZspread)
        {
            return pay1Bnd / Math.Pow(1 + gCurve + FromBasisPoints(estZspread), yearFraction);
        }

        /// <summary>
        /// Curve rate at t as a fraction of the curve's percent value. Missing parameters give NaN,
        /// but a NaN from the curve becomes 0.
        /// </summary>
        private double GetGCurveY(GCurveParams curveParams, double yearFraction)
        {
            if (curveParams == null)
            {
                return double.NaN;
            }

            var res = GCurveCalculator.CalcGofzVal(yearFraction, curveParams);

            return !double.IsNaN(res) ? res / 100 : 0.0;
        }

        /// <summary>
        /// Decides whether a flow lies in the point's holding. A call paid on the point date counts
        /// except for Sell and Rate points, and other calls are never used. Non-call flows count
        /// when dated after the calculation date and up to the point date.
        /// </summary>
        private bool GetUse(TimeTableFieldsDto cashFlowEvent, ReferencePoint point)
        {
            var pointDate = point.GetDate();
            bool isCall = cashFlowEvent.IsCall();

            if (isCall && (cashFlowEvent.PayDate == pointDate)
                && point.Type != ReferencePointType.Sell
                && point.Type != ReferencePointType.Rate)
            {
                return true;
            }

            if (!isCall && _useFixDate)
            {
                var fixDate = _calendar.GetFixDt(cashFlowEvent);

                // With fixing dates, a flow belongs to the holder when its fixing date lies
                // after the calculation date and on or before the point date.
                return _bond.CalcDate < fixDate && pointDate >= fixDate;
            }

            return !isCall && cashFlowEvent.EventDate > _bond.CalcDate && cashFlowEvent.EventDate <= pointDate;
        }

        /// <summary>
        /// One percent is 100 basis points: 0.0125 becomes 125.
        /// </summary>
        private static double ToBasisPoints(double value)
        {
            return value * 10000;
        }

        private static double FromBasisPoints(double value)
        {
            return value / 10000;
        }

        /// <summary>
        /// Feeds GetAdjustedRequests; perpetual bonds are excluded so they reach the perpetual
        /// rewrite instead.
        /// </summary>
        private bool IsFixedRateOA()
        {
            return !_bond.Fintool.IsPerpetualBond() && _bond.Fintool.IsFixedRate();
        }

        private bool HasNoActiveOffer()
        {
            return !_calendar.HasActiveOffer(_bond.CalcDate);
        }

        private bool IsOfferExists()
        {
            return _calendar.GetLastKnownOffer(_bond.CalcDate) != null;
        }

        #endregion Private
    }
}
