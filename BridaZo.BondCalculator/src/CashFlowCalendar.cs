/*
 * Answers questions about a bond's cash-flow timetable: coupons, offers, calls, maturities and
 * rate and fix dates. The constructor sorts the rows once, and the first and last lookups
 * throughout depend on that order. Reference points for yield calculations come from
 * GetReferencePoints, which either builds an estimated offer or gathers and ranks points of the
 * requested types. Several private helpers estimate typical working-day gaps by taking the most
 * frequent value across all rows. The estimated-offer path appends its synthetic row to the shared
 * list, so later calls on the same instance see it.
 */
using Efir.DataHub.Models;
using MathNet.Numerics.Statistics;
using BridaZo.BondCalculator.Consts;
using BridaZo.BondCalculator.Extensions;
using BridaZo.BondCalculator.Models;
using BridaZo.Common;
using BridaZo.Common.Enums;
using BridaZo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.BondCalculator
{
    public class CashFlowCalendar
    {
        /// <summary>
        /// Sorted by event date, then by event-type order; appended to only by the estimated-offer
        /// path of GetReferencePoints.
        /// </summary>
        private readonly List<TimeTableFieldsDto> _timeTable;
        private readonly WorkingDays _workingDays;

        /// <summary>
        /// The sort puts rows that share a date in a fixed type order. Only timeTable is checked
        /// for null.
        /// </summary>
        public CashFlowCalendar(IEnumerable<TimeTableFieldsDto> timeTable, WorkingDays workingDays)
        {
            if (timeTable == null)
            {
                throw new ArgumentNullException(nameof(timeTable));
            }

            _workingDays = workingDays;
            _timeTable = timeTable
                .OrderBy(row => row.EventDate)
                .ThenBy(row => row.GetEventTypeOrder())
                .ToList();
        }

        /// <summary>
        /// Unknown point types give an empty sequence. calcDate, sellDate and sellPrice are each
        /// used by only one branch.
        /// </summary>
        public IEnumerable<TimeTableFieldsDto> GetPoints(ReferencePointType pointType, DateTime calcDate, DateTime? sellDate, double sellPrice)
        {
            switch (pointType)
            {
                case ReferencePointType.Call:
                    return GetCalls();
                case ReferencePointType.Offer:
                    return GetOffers();
                case ReferencePointType.Mty:
                    return GetFullMaturity();
                case ReferencePointType.Sell:
                    return GetSell(sellDate, sellPrice);
                case ReferencePointType.Rate:
                    return GetRates(calcDate);
                default:
                    return Enumerable.Empty<TimeTableFieldsDto>();
            }
        }

        /// <summary>
        /// Yields one synthetic sale row only when sellDate is set. Its period is copied from the
        /// first timetable event strictly after the sale date, or is null if there is none.
        /// </summary>
        private IEnumerable<TimeTableFieldsDto> GetSell(DateTime? sellDate, double sellPrice)
        {
            if (sellDate != null)
            {
                yield return new TimeTableFieldsDto
                {
                    TypeOperation = "S",
                    EventType = "SELL",
                    EventDate = sellDate,
                    PayDate = sellDate,
                    Pay1Bond = Convert.ToDecimal(sellPrice),
                    EventPeriod = GetEvent(sellDate.Value)?.EventPeriod
                };
            }
        }

        /// <summary>
        /// Returns the maturity amount paid up to the date, minus the last maturity amount falling
        /// exactly on that day. Example: maturity rows of 300 and then 700, with date on the second
        /// one, give faceValue 700 and paid 1000, so the result is 300. If no maturity row matches
        /// the day, faceValue is 0.
        /// </summary>
        public double GetComplementFaceValue(DateTime date, Func<TimeTableFieldsDto, DateTime?> dateSelector)
        {
            decimal faceValue = _timeTable
                .LastOrDefault(r => r.IsMaturity() && (dateSelector(r).Value.Date == date.Date || r.EventDate.Value.Date == date.Date))?
                .Pay1Bond ?? 0;

            decimal? preMaturity = _timeTable
                .Where(r => r.IsMaturity() && dateSelector(r) <= date)
                .Sum(r => r.Pay1Bond);
            decimal paid = preMaturity ?? 0;

            return Convert.ToDouble(paid - faceValue);
        }

        public TimeTableFieldsDto GetLastKnownCoupon(DateTime calcDate)
        {
            // Min skips null rate dates; it is null only when no row has one. It serves as the
            // fallback rate date.
            DateTime? minRateDate = _timeTable.Min(t => t.RateDate);

            // Rows whose corrected rate date is null fail the comparison and drop out. Because of
            // the sort, the result is the latest coupon with a known Value.
            return _timeTable
                .Where(e => GetCorrectedRateDate(e, minRateDate) <= calcDate)
                .LastOrDefault(e => e.IsCoupon() && e.Value.HasValue);
        }

        internal TimeTableFieldsDto GetLastKnownOffer(DateTime calcDate)
        {
            // The earliest offer on or after calcDate, since rows are sorted by event date.
            return _timeTable.FirstOrDefault(e => e.IsOffer() && e.EventDate >= calcDate);
        }

        /// <summary>
        /// Projects coupon periods past the last scheduled coupon. The typical coupon length in
        /// years is the median of the gaps between consecutive coupons; periods of that length are
        /// chained from the last coupon date until one ends on or after calcDate. The sequence is
        /// lazy, so everything here runs only when enumerated.
        /// </summary>
        public IEnumerable<(DateTime begin, DateTime end)> GetEstimatedCouponPeriods(Basis basis, DateTime calcDate)
        {
            var estimatedPeriods = GetCoupons()
                .WithPreviousValues()
                .Select(pair => (previous: pair.previous?.EventDate, current: pair.current.EventDate.Value))
                .Select(pair => (
                    begin: pair.previous,
                    end: pair.current,
                    yearFraction: pair.previous.HasValue 
                        ? basis.GetYearFraction(pair.previous.Value, pair.current)
                        : double.NaN));

            // The first coupon has no predecessor and gets NaN, which is left out of the median.
            var yearsInCoupon = estimatedPeriods
                .Where(f => !double.IsNaN(f.yearFraction))
                .Select(f => f.yearFraction)
                .Median();
            
            var begin = estimatedPeriods.Last().end;

            // With no usable gap the sequence ends without periods.
            if (double.IsNaN(yearsInCoupon))
            {
                yield break;
            }

            // Example: a median of 0.5 years and a calcDate eight months after the last coupon
            // yield two half-year periods.
            while (calcDate > begin)
            {
                var end = basis.AddYears(begin, yearsInCoupon);

                yield return (begin, end);
                begin = end;
            }
        }

        /// <summary>
        /// Estimates the next offer date after calcDate from the spacing of the last two offers.
        /// Each offer is tied to the coupon period that contains its pay date, and offers outside
        /// every period are dropped.
        /// </summary>
        public DateTime? GetEstimatedOfferDate(Basis basis, DateTime calcDate)
        {
            var couponPeriods = GetCoupons()
                .WithPreviousValues()
                .Select(pair => 
                    (begin: pair.previous?.EventDate, end: pair.current.EventDate))
                .ToList();

            var offersInCoupons = _timeTable
                .Where(e => e.IsOffer())
                .Select(offer => (
                    offer, 
                    nearestCoupon: couponPeriods.FirstOrDefault(coupon => offer.PayDate.IsInRange(coupon.begin, coupon.end))))
                .Where(pair => pair.nearestCoupon.end.HasValue)
                .WithPreviousValues()
                .ToList();

            if (!offersInCoupons.Any())
            {
                return null;
            }

            var (previousOffer, lastOffer) = offersInCoupons.Last();

            // Nothing is estimated when the earlier entry of the last pair has no coupon-period
            // start.
            if (!previousOffer.nearestCoupon.begin.HasValue)
            {
                return null;
            }

            DateTime? nearestCouponEndDate = lastOffer.offer.PayDate;
            int gap = (nearestCouponEndDate.Value - previousOffer.nearestCoupon.begin.Value).Days;

            // The gap in years from the earlier offer's coupon start to the last offer's pay date
            // becomes the projection step.
            double yearsInCoupon = basis.GetYearFraction(previousOffer.nearestCoupon.begin.Value, nearestCouponEndDate.Value);
            var estimatedOfferNearest = basis.AddYears(lastOffer.nearestCoupon.begin.Value, yearsInCoupon);

            var (offerEvent, lastOfferNearestCoupon) = lastOffer;
            var lastEstimatedCoupon = couponPeriods.FirstOrDefault(c => calcDate.IsInRange(c.begin, c.end));

            // When calcDate lies in a scheduled coupon period, the result is that period's end
            // shifted by the days between the last offer's coupon start and its pay date. Example:
            // a pay date 10 days after its coupon start gives the period end plus 10 days.
            if (lastEstimatedCoupon.end.HasValue)
            {
                DateTime? newNearestCouponEndDate = offerEvent.PayDate;

                int delta = (newNearestCouponEndDate.Value - lastOfferNearestCoupon.begin.Value).Days;

                return lastEstimatedCoupon.end.Value.AddDays(delta);
            }

            var estimatedCouponPeriods = GetEstimatedCouponPeriods(basis, calcDate).ToList();

            // Otherwise the loop steps from the first projection until the date passes calcDate.
            // It re-anchors on the projected coupon period containing the current date when there
            // is one, and otherwise steps from the date itself.
            DateTime offerDate = estimatedOfferNearest;
            while (offerDate <= calcDate)
            {
                var estimatedCoupon = estimatedCouponPeriods.FirstOrDefault(coupon =>
                    offerDate.IsInRange(coupon.begin, coupon.end));

                offerDate = estimatedCoupon.end == default(DateTime)
                    ? basis.AddYears(offerDate, yearsInCoupon)
                    : basis.AddYears(estimatedCoupon.begin, yearsInCoupon);
            }

            return offerDate;
        }

        /// <summary>
        /// Point types are tried in the fixed order Mty, Offer, Call, Sell, Rate, and only those
        /// whose flags are set on the request are kept. The result stays lazy.
        /// </summary>
        internal IEnumerable<IEnumerable<ReferencePoint>> GetAllEvents(
            ReferencePointRequest request,
            DateTime calcDate, Func<TimeTableFieldsDto, DateTime?> payDateSelector, DateTime? sellDate, double sellPrice)
        {
            return new[]
                {
                    ReferencePointType.Mty, ReferencePointType.Offer, ReferencePointType.Call,
                    ReferencePointType.Sell, ReferencePointType.Rate
                }
                .Where(pointType => request.EventTypes.HasFlag(pointType))
                .Select(pointType => 
                    GetPoints(pointType, calcDate, sellDate, sellPrice)
                    .Select(e => new ReferencePoint(e, pointType, payDateSelector, sellPrice)));
        }

        /// <summary>
        /// Returns the first row later than one day before endDate; for midnight dates, the first
        /// event on or after endDate.
        /// </summary>
        internal TimeTableFieldsDto GetEventOnDate(DateTime endDate)
        {
            return _timeTable.FirstOrDefault(e => e.EventDate.Value > endDate.AddDays(-1));
        }

        /// <summary>
        /// Returns the first row strictly after the given date, or null.
        /// </summary>
        internal TimeTableFieldsDto GetEvent(DateTime date)
        {
            return _timeTable.FirstOrDefault(e => e.EventDate.Value > date);
        }

        internal IEnumerable<ReferencePoint> GetReferencePoints(ReferencePointRequest request,
            DateTime calcDate, 
            Func<TimeTableFieldsDto, DateTime?> payDateSelector,
            Basis basis, DateTime? sellDate, double sellPrice)
        {
            // Estimated requests return at most the single synthetic offer and ignore the
            // requested event types.
            if (request.Request == RequestType.Estimated)
            {
                TimeTableFieldsDto estimatedOffer = GetNearestEstimatedOffer(basis, calcDate);

                if (estimatedOffer == null)
                {
                    return Enumerable.Empty<ReferencePoint>();
                }

                // The synthetic offer is appended after the sorted rows, and it stays for later
                // calls on this object.
                _timeTable.Add(estimatedOffer);

                return new ReferencePoint[] { new ReferencePoint(estimatedOffer, ReferencePointType.Offer, payDateSelector, default) };
            }

            var allEvents = GetAllEvents(request, calcDate, payDateSelector, sellDate, sellPrice)
                .SelectMany(points => points);

            // OrderBy is stable, so ties on event date keep the Mty, Offer, Call, Sell, Rate order
            // and the earliest type wins.
            if (request.Request == RequestType.Nearest)
            {
                return allEvents
                    .OrderBy(point => point.Event.EventDate)
                    .Take(1);
            }

            if (request.Request == RequestType.Farthest)
            {
                return allEvents
                    .OrderByDescending(point => point.Event.EventDate)
                    .Take(1);
            }

            return allEvents;
        }

        public DateTime? CalculateMaturityDate()
        {
            return _timeTable.FirstOrDefault(row => row.IsFullMaturity())?.EventDate;
        }

        /// <summary>
        /// The constructor always assigns the list, so in practice this only tests for rows.
        /// </summary>
        public bool IsEmpty => _timeTable == null || !_timeTable.Any();

        public IEnumerable<TimeTableFieldsDto> GetCoupons()
        {
            return _timeTable
                .Where(row => row.IsCoupon());
        }

        /// <summary>
        /// Pay1Bond of the latest maturity row, or null when there is none.
        /// </summary>
        internal decimal? LastFaceValue()
        {
            return _timeTable
                .Where(row => row.IsMaturity())
                .Select(row => row.Pay1Bond)
                .LastOrDefault();
        }

        public IEnumerable<TimeTableFieldsDto> GetCalls()
        {
            return _timeTable
                .Where(row => row.IsAnyCall());
        }

        public IEnumerable<TimeTableFieldsDto> GetOffers()
        {
            return _timeTable
                .Where(row => row.IsOffer());
        }

        internal bool HasActiveOffer(DateTime calcDate)
        {
            // Uses the same condition as GetLastKnownOffer.
            return _timeTable.Any(t => t.IsOffer() && t.EventDate >= calcDate);
        }

        public IEnumerable<TimeTableFieldsDto> GetFullMaturity()
        {
            var fullMaturity = _timeTable
                .FirstOrDefault(row => row.IsFullMaturity());

            if(fullMaturity != null)
            {
                yield return fullMaturity;
            }
        }

        /// <summary>
        /// Decides whether only one payment remains from the given date on.
        /// </summary>
        internal bool IsSinglePayment(DateTime date)
        {
            var coupons = GetCoupons().Where(e => e.EventDate >= date); ;
            var maturities = _timeTable.Where(e => e.IsMaturity() && e.EventDate >= date);

            if (coupons.Count() == 0 && maturities.Count() == 1)
            {
                return true;
            }

            var fullMaturity = GetFullMaturity();

            // All is true for an empty set, so having no remaining coupons also returns true here.
            // A coupon whose Pay1Bond is null counts as non-zero.
            if (coupons.All(c => c.Pay1Bond == 0m))
            {
                return true;
            }

            // A single remaining coupon that falls on the full-maturity date also counts as one
            // payment.
            if (coupons.Count() == 1)
            {
                var mtyDate = fullMaturity.FirstOrDefault()?.EventDate;
                var cpnDate = coupons.Single().EventDate;

                if (mtyDate == cpnDate)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Coupons whose rate date is on or after calcDate, passed through FirstOccurencies keyed
        /// on RateDate.
        /// </summary>
        internal IEnumerable<TimeTableFieldsDto> GetRates(DateTime calcDate)
        {
            return _timeTable
                .Where(e => e.IsCoupon() && e.RateDate >= calcDate)
                .FirstOccurencies(row => row.RateDate);
        }

        public DateTime? GetEventDateByRateDate(DateTime rateDate)
        {
            return _timeTable.FirstOrDefault(row => row.RateDate == rateDate)?.EventDate;
        }

        public IEnumerable<(TimeTableFieldsDto current, TimeTableFieldsDto next)> WithNextValues()
        {
            return _timeTable.WithNextValues();
        }

        /// <summary>
        /// Chooses the fixing date for a row. A stored FixDate is rejected when it is missing,
        /// after the event date, equal to the event date for a non-call or for early redemption by
        /// agreement, or earlier than the rate date for early redemption by owners. In those cases
        /// the date is derived by shifting the event date by working days.
        /// </summary>
        public DateTime GetFixDt(TimeTableFieldsDto row)
        {
            if (row.FixDate == null ||
                row.FixDate > row.EventDate ||
                (row.IsEarlyRedemptionByAgreement() || !row.IsCall()) && row.FixDate == row.EventDate ||
                row.IsEarlyRedemptionByOwners() && row.FixDate < row.RateDate)
            {
                int daysToAdd = GetDaysToAdd();

                return _workingDays.AddDays(row.EventDate.Value, daysToAdd);
            }

            DateTime fixDt = row.FixDate.Value;

            // A usable FixDate that lands on a weekend or holiday moves back to the previous
            // working day.
            if (!fixDt.IsWeekend() && !_workingDays.IsHoliday(fixDt))
            {
                return fixDt;
            }

            return _workingDays.GetPrevious(fixDt);

            // For coupons the shift is one less than the most frequent fix-to-event working-day
            // gap, applied backwards: a typical gap of 3 gives -2. With no such gap it is -1.
            int GetDaysToAdd()
            {
                if (row.IsCoupon())
                {
                    int? expectedDaysFromEventDateToFixDate = GetExpectedDaysFromEventDateToFixDate();

                    if (expectedDaysFromEventDateToFixDate == null)
                    {
                        return -1;
                    }

                    return -expectedDaysFromEventDateToFixDate.Value + 1;
                }

                // Other rows move back one working day if the event falls on a weekend, the
                // adjusted pay date is a holiday, the row is a maturity, or it is a call by
                // agreement. Otherwise they stay on the event date.
                if (row.EventDate.Value.IsWeekend() ||
                    _workingDays.IsHoliday(row.GetAdjustedPayDate()) ||
                    row.IsMaturity() ||
                    row.IsCall() && row.IsEarlyRedemptionByAgreement())
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Wraps the estimated offer date in a synthetic offer row. The pay date moves to the next
        /// working day only when IsHoliday reports the date, the rate date is calcDate, and the fix
        /// date is the previous working day.
        /// </summary>
        private TimeTableFieldsDto GetNearestEstimatedOffer(Basis basis, DateTime calcDate)
        {
            DateTime? estimatedOfferDate = GetEstimatedOfferDate(basis, calcDate);

            if (estimatedOfferDate == null)
            {
                return null;
            }

            DateTime date = estimatedOfferDate.Value;

            DateTime estimatedPayDate = _workingDays.IsHoliday(date)
                ? _workingDays.GetNext(date)
                : date;

            return new TimeTableFieldsDto
            {
                EventType = "CALL",
                TypeOperation = "O",
                EventDate = date,
                PayDate = estimatedPayDate,
                RateDate = calcDate,
                FixDate = _workingDays.GetPrevious(date)
            };
        }
        /// <summary>
        /// Rows that are not coupons or lack a fix date contribute 0, and those zeros take part in
        /// the frequency count.
        /// </summary>
        private int? GetExpectedDaysFromEventDateToFixDate()
        {
            return _timeTable
                .Select(row => GetWorkingDaysFromFixDateToEventDate(row))
                .GetFirstMostFrequentValue();
        }

        private int? GetExpectedCouponPeriodInDays()
        {
            return _timeTable
                .Select(row => GetWorkingDaysFromRateToCoupon(row))
                .GetFirstMostFrequentValue();
        }

        private int? GetExpectedDaysToMaturity()
        {
            return _timeTable
                .Select(row => GetWorkingDaysToMaturity(row))
                .GetFirstMostFrequentValue();
        }

        /// <summary>
        /// Finds the date from which a row's rate counts as known. A rate date before the event
        /// date is used as is, with two exceptions: early redemption by owners falls back to an
        /// earlier fix date, and call-type rows whose rate date is more than a month before the
        /// event are moved back from the event date. Rows without such a rate date get
        /// type-specific working-day offsets back from the event date, or the stored rate date, or
        /// minRateDate.
        /// </summary>
        private DateTime? GetCorrectedRateDate(TimeTableFieldsDto cashFlowEvent, DateTime? minRateDate)
        {
            if (cashFlowEvent.RateDate != null && cashFlowEvent.RateDate < cashFlowEvent.EventDate)
            {
                if (cashFlowEvent.IsEarlyRedemptionByOwners())
                {
                    if (cashFlowEvent.FixDate != null && cashFlowEvent.RateDate > cashFlowEvent.FixDate)
                    {
                        return cashFlowEvent.FixDate;
                    }
                }

                if (cashFlowEvent.IsCallOptionOnDate() || cashFlowEvent.IsEarlyRedemptionByIssuer())
                {
                    DateTime monthBeforeEventDate = cashFlowEvent.EventDate.Value.AddMonths(-1);

                    if (cashFlowEvent.RateDate < monthBeforeEventDate)
                    {
                        return WithCorrection(-AverageWorkingDays.PerMonth);
                    }
                }

                return cashFlowEvent.RateDate ?? minRateDate;
            }

            if (cashFlowEvent.IsCallOptionOnDate() || cashFlowEvent.IsEarlyRedemptionByIssuer())
            {
                return WithCorrection(-AverageWorkingDays.Per2Weeks);
            }

            if (cashFlowEvent.IsEarlyRedemptionByAgreement())
            {
                return WithCorrection(-AverageWorkingDays.Per3Weeks);
            }

            if (cashFlowEvent.IsEarlyRedemptionByCovenant())
            {
                return WithCorrection(-AverageWorkingDays.Per2Months);
            }

            return cashFlowEvent.RateDate ?? minRateDate;

            // Both helpers capture cashFlowEvent.
            DateTime WithCorrection(int days) => _workingDays.AddDays(cashFlowEvent.EventDate.Value, ExtrapolateCorrection(days));

            // Coupon and maturity rows ignore the passed correction and use one less than the most
            // frequent rate-to-event working-day gap for their type, negated. With no such gap
            // they use one week back.
            int ExtrapolateCorrection(int correction)
            {
                if (cashFlowEvent.IsCoupon())
                {
                    int? expectedCouponPeriodInDays = GetExpectedCouponPeriodInDays();

                    if (expectedCouponPeriodInDays == null)
                    {
                        return -AverageWorkingDays.PerWeek;
                    }

                    return -expectedCouponPeriodInDays.Value + 1;
                }

                if (cashFlowEvent.IsMaturity())
                {
                    int? expectedDaysToMaturity = GetExpectedDaysToMaturity();

                    if (expectedDaysToMaturity == null)
                    {
                        return -AverageWorkingDays.PerWeek;
                    }

                    return -expectedDaysToMaturity.Value + 1;
                }

                return correction;
            }
        }

        private int GetWorkingDaysFromFixDateToEventDate(TimeTableFieldsDto timeTableEvent)
        {
            if (!timeTableEvent.IsCoupon() || !timeTableEvent.FixDate.HasValue)
            {
                return 0;
            }

            return _workingDays.GetWorkingDaysBetween(timeTableEvent.FixDate.Value, timeTableEvent.EventDate);
        }

        private int GetWorkingDaysFromRateToCoupon(TimeTableFieldsDto timeTableEvent)
        {
            return GetDaysBetweenByEventType("CPN", timeTableEvent);
        }

        private int GetWorkingDaysToMaturity(TimeTableFieldsDto timeTableEvent)
        {
            return GetDaysBetweenByEventType("MTY", timeTableEvent);
        }

        /// <summary>
        /// Rows of another type or without a rate date return 0. Otherwise the count runs from the
        /// rate date to the event of the earliest row sharing that rate date, which need not be
        /// this row.
        /// </summary>
        private int GetDaysBetweenByEventType(string eventType, TimeTableFieldsDto timeTableEvent)
        {
            if (timeTableEvent.EventType != eventType || !timeTableEvent.RateDate.HasValue)
            {
                return 0;
            }

            DateTime? eventDateForRateDate = GetEventDateByRateDate(timeTableEvent.RateDate.Value);

            return _workingDays.GetWorkingDaysBetween(timeTableEvent.RateDate.Value, eventDateForRateDate);
        }
    }
}
