/*
 * Assigns a position with interest-rate risk to a numbered timing group, a date band counted from
 * the calculation date, and records which input fixed that band. GetTimingGroupResult drives the
 * flow: GetRiskDate picks the earliest candidate date, RiskDateToTimingGroup finds the first group
 * whose end reaches it, and GetTimingGroupRule names the cause, checking amortizations first.
 * Group boundaries come from nested calculators chosen per call by the coupon yield band (below 3%
 * or not) and by the constructor's day-count flag, which is the instance's only state.
 * TimingGroupExt turns groups and rules into display labels, and TimingGroupResult carries the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.TimingGroup
{
    public class TimingGroupCalculator
    {
        /// <summary>
        /// Upper bound on group numbers scanned: amortization counting sums groups 1 to 20, and
        /// RiskDateToTimingGroup tries groups 1 to 21.
        /// </summary>
        public const int MaxTimingGroup = 20;
        /// <summary>
        /// True selects the calendar-month (Act365) boundary calculators, false the fixed
        /// 30/90/180-day (30Act) ones; see GetDateCalculator.
        /// </summary>
        private readonly bool _actualDaysInMonth;

        public TimingGroupCalculator(bool actualDaysInMonth)
        {
            _actualDaysInMonth = actualDaysInMonth;
        }

        /// <summary>
        /// The three steps run in this order because the group depends on the risk date and the
        /// rule depends on both. HasAmortisations is true for any non-empty list, even when the
        /// rule is not Amortisation, which needs more than one date inside the group range.
        /// </summary>
        public TimingGroupResult GetTimingGroupResult(bool hasPercentRisk, DateTime calculationDate, DateTime? positionDate, List<DateTime> amortizations,
            decimal? couponYield, int? issueMty, int? issueRate, int? issueDivid, DateTime? tMin, string couponType)
        {
            if (!hasPercentRisk)
            {
                return new TimingGroupResult
                {
                    TimingGroup = TimingGroup.InvalidGroup,
                    Date = null,
                    HasAmortisations = false,
                    Rule = TimingGroupRule.NoRule
                };
            }

            var date = GetRiskDate(calculationDate, positionDate, issueMty, issueRate, issueDivid, tMin, couponType);
            var group = RiskDateToTimingGroup(calculationDate, couponYield, date);
            var rule = GetTimingGroupRule(group, couponYield, date, calculationDate, positionDate, amortizations, issueMty, issueRate, issueDivid);
            
            return new TimingGroupResult
            {
                TimingGroup = group,
                Date = date,
                HasAmortisations = (amortizations?.Count ?? 0) > 0,
                Rule = rule
            };
        }

        /// <summary>
        /// Checks run in a fixed priority, so ties go to the earlier rule: more than one
        /// amortization, then the position date, then the issue maturity, dividend and coupon-rate
        /// day counts. When nothing matches, FloatingRate is returned, as happens when the risk
        /// date came from tMin.
        /// </summary>
        public TimingGroupRule GetTimingGroupRule(TimingGroup timingGroup, decimal? couponYield, DateTime riskDate, DateTime calculationDate,
            DateTime? positionDate, List<DateTime> amortizations, int? issueMty, int? issueRate, int? issueDivid)
        {
            if (timingGroup == TimingGroup.InvalidGroup)
            {
                return TimingGroupRule.NoRule;
            }

            var dateCalculator = GetDateCalculator(couponYield);
            
            // Example: amortizations at +20 and +60 days with timingGroup Group3 fall in Group1
            // and Group2, giving a count of 2 and so Amortisation; a single amortization date does
            // not trigger this rule.
            if (GetAmortizationsCount(timingGroup, calculationDate, amortizations, dateCalculator) > 1)
            {
                return TimingGroupRule.Amortisation;
            }
            
            // Compared on .Date so a time of day on either value does not prevent the match.
            if (positionDate != null && riskDate.Date == positionDate.Value.Date)
            {
                return TimingGroupRule.PositionMaturity;
            }

            // Days is the whole-day part of the span, so a fraction of a day is dropped; comparing
            // with a null int? is false, so absent issue counts never match. Example: risk date 25
            // days out with issueMty 100, issueDivid null and issueRate 25 gives IssueRate.
            int calcDays = (riskDate - calculationDate).Days;
            if (calcDays == issueMty)
            {
                return TimingGroupRule.IssueMaturity;
            }

            if (calcDays == issueDivid)
            {
                return TimingGroupRule.IssueDividend;
            }
            
            if (calcDays == issueRate)
            {
                return TimingGroupRule.IssueRate;
            }

            return TimingGroupRule.FloatingRate;
        }

        /// <summary>
        /// Sums, for each group from 1 up to timingGroup (capped at MaxTimingGroup), the
        /// amortization dates in that group's half-open range (start, end]. For the groups
        /// RiskDateToTimingGroup can return, each group starts where the previous one ends, so the
        /// sum is the count of dates after calculationDate and no later than the end of
        /// timingGroup. Dates on or before calculationDate are never counted, and Group0 selects no
        /// groups and yields 0.
        /// </summary>
        private static int GetAmortizationsCount(TimingGroup timingGroup, DateTime calculationDate, List<DateTime> amortizations, IDateCalculator dateCalculator)
        {
            if (amortizations == null)
            {
                return 0;
            }

            int GetIntersectionCount(TimingGroup group)
            {
                DateTime start = dateCalculator.StartOfTimingGroup(calculationDate, group);
                DateTime end = dateCalculator.EndOfTimingGroup(calculationDate, group);
                return amortizations.Count(date => date > start && date <= end);
            }
            
            return Enumerable.Range(1, MaxTimingGroup)
                .Where(g => g <= (int)timingGroup).Select(g => GetIntersectionCount(GetTimingGroup(g)))
                .Sum();
        }

        /// <summary>
        /// Returns Group0 for a risk date on or before calculationDate; otherwise returns the first
        /// group from 1 to 21 whose end is on or after the risk date, so an end boundary belongs to
        /// its own group. Example with the 30-day calculator at or above 3%: +90 days gives Group2
        /// and +100 days gives Group3 (ends +90, +180). Past a band's last bounded group the end is
        /// DateTime.MaxValue or 1000 years out, so later dates land in Group13 at or above 3% and
        /// Group15 below 3%.
        /// </summary>
        public TimingGroup RiskDateToTimingGroup(DateTime calculationDate, decimal? couponYield, DateTime riskDate)
        {
            if (riskDate <= calculationDate)
            {
                return TimingGroup.Group0;
            }

            var dateCalculator = GetDateCalculator(couponYield);
            
            var result = Enumerable.Range(1, MaxTimingGroup+1)
                .Select(g => GetTimingGroup(g))
                .FirstOrDefault(timingGroup => riskDate <= dateCalculator.EndOfTimingGroup(calculationDate, timingGroup));

            return result == TimingGroup.InvalidGroup ? TimingGroup.InvalidGroup : result;
        }


        /// <summary>
        /// Treats a group number as the enum's underlying value; the scans and the Act365
        /// StartOfTimingGroup rely on this numbering, and Enum.ToObject accepts a number even if it
        /// has no named member.
        /// </summary>
        private static TimingGroup GetTimingGroup(int g)
        {
            return (TimingGroup) Enum.ToObject(typeof(TimingGroup), g);
        }

        /// <summary>
        /// Exposes one boundary to callers, choosing the calculator with the same yield and
        /// day-count rules that classification uses.
        /// </summary>
        public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup, decimal? couponYield)
        {
            return GetDateCalculator(couponYield).StartOfTimingGroup(calculationDate, timingGroup);
        }

        public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup, decimal? couponYield)
        {
            return GetDateCalculator(couponYield).EndOfTimingGroup(calculationDate, timingGroup);
        }

        /// <summary>
        /// The yield band picks the schedule: below 3% uses the 1.9, 2.8, 3.6 and later
        /// fractional-year bands up to Group15, otherwise whole-year bands up to Group13.
        /// _actualDaysInMonth then picks the Act365 or 30Act variant. A new calculator is built per
        /// call; none of them holds state.
        /// </summary>
        private IDateCalculator GetDateCalculator(decimal? couponYield)
        {
            if (IsYieldLesser3pct(couponYield))
            {
                return _actualDaysInMonth ? (IDateCalculator)new LessThan3prcAct365Calculator() : new LessThan3prc30ActCalculator();
            }
            else
            {
                return _actualDaysInMonth ? (IDateCalculator)new GreaterThan3prcAct365Calculator() : new GreaterThan3prc30ActCalculator();
            }
        }

        /// <summary>
        /// Candidate day counts are the position date offset and the three issue counts, and the
        /// smallest non-null one wins. Example: position +40 days, issueMty 100, issueRate 25 and
        /// issueDivid null give calculationDate + 25 days. A negative offset (position date before
        /// calculationDate) can win and then leads to Group0.
        /// </summary>
        public DateTime GetRiskDate(DateTime calculationDate, DateTime? positionDate, int? issueMty, int? issueRate, int? issueDivid, DateTime? tMin, string couponType)
        {
            // Floating-coupon shortcut: when couponType matches the literal after a
            // culture-sensitive ToLower, no coupon-rate count is set (null or 0), and tMin lies
            // after calculationDate, tMin is returned and the other candidates are ignored.
            if ((couponType?.ToLower() == "плавающий") && (!issueRate.HasValue || (issueRate==0)) && (tMin!=null) && (tMin > calculationDate)) 
                return tMin.Value;
            
            // Convert.ToInt32 rounds TotalDays to the nearest integer with ties to even, so a
            // time-of-day difference can shift the count: 10.5 days becomes 10, 11.5 becomes 12.
            int? days = positionDate == null ? (int?) null : Convert.ToInt32((positionDate.Value - calculationDate).TotalDays);
            List<int?> daysList = new List<int?>
            {
                days,
                issueMty,
                issueRate,
                issueDivid,
            };
            
            // With no candidate at all, tMin is used even when it is on or before calculationDate;
            // without tMin the calculation date itself is returned, which RiskDateToTimingGroup
            // maps to Group0.
            if (daysList.TrueForAll(day => day == null))
                return tMin ?? calculationDate;

            // OfType<int> drops the nulls; at least one value remains because the all-null case
            // returned above, so Min does not throw.
            int minDays = daysList.OfType<int>().Min();
            return calculationDate.AddDays(Convert.ToDouble(minDays));
        }

        /// <summary>
        /// Yield is a fraction: 0.025 is in the band and 0.03 is not. Negative yields and a missing
        /// yield (replaced by DefaultYield, -1) fall outside it, so they get the at-or-above-3%
        /// calculators and labels.
        /// </summary>
        public static bool IsYieldLesser3pct(decimal? couponYield)
        {
            decimal yield = couponYield ?? TimingGroupExt.DefaultYield;
            return (yield >= 0) && (yield < .03M);
        }
        
        /// <summary>
        /// Callers treat group g as the half-open range (StartOfTimingGroup, EndOfTimingGroup],
        /// both counted from the given date.
        /// </summary>
        private interface IDateCalculator
        {
            DateTime StartOfTimingGroup(DateTime date, TimingGroup timingGroup);
            DateTime EndOfTimingGroup(DateTime date, TimingGroup timingGroup);
        }

        /// <summary>
        /// Adds the whole years with DateTime.AddYears, then adds the fractional part as days of
        /// the resulting year, truncated. Example: 1.9 years adds one year, then 0.9 × 365 = 328.5
        /// gives 328 days, or 0.9 × 366 = 329.4 gives 329 when that year is a leap year.
        /// </summary>
        private static DateTime AddYears(DateTime date, decimal years)
        {
            int integerPart = (int)decimal.Truncate(years);
            DateTime result = date.AddYears (integerPart);
            int remainder = (int)decimal.Truncate((new DateTime(result.Year, 12, 31).DayOfYear * (years - integerPart)));
            result = result.AddDays(remainder);
            return result;
        }

        /// <summary>
        /// At-or-above-3% band with fixed 30, 90 and 180-day first groups and whole years after
        /// that; Group13 is open-ended.
        /// </summary>
        private class GreaterThan3prc30ActCalculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate;
                    case TimingGroup.Group2:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group1);
                    case TimingGroup.Group3:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group2);
                    case TimingGroup.Group4:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group3);
                    case TimingGroup.Group5:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group4);
                    case TimingGroup.Group6:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group5);
                    case TimingGroup.Group7:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group6);
                    case TimingGroup.Group8:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group7);
                    case TimingGroup.Group9:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group8);
                    case TimingGroup.Group10:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group9);
                    case TimingGroup.Group11:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group10);
                    case TimingGroup.Group12:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group11);
                    // Groups past Group12, along with Group0 and any other unlisted value, start
                    // at the 20-year end of Group12.
                    default:
                        return EndOfTimingGroup(calculationDate, TimingGroup.Group12);
                }
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddDays(30);
                    case TimingGroup.Group2:
                        return calculationDate.AddDays(90);
                    case TimingGroup.Group3:
                        return calculationDate.AddDays(180);
                    case TimingGroup.Group4:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group5:
                        return calculationDate.AddYears(2);
                    case TimingGroup.Group6:
                        return calculationDate.AddYears(3);
                    case TimingGroup.Group7:
                        return calculationDate.AddYears(4);
                    case TimingGroup.Group8:
                        return calculationDate.AddYears(5);
                    case TimingGroup.Group9:
                        return calculationDate.AddYears(7);
                    case TimingGroup.Group10:
                        return calculationDate.AddYears(10);
                    case TimingGroup.Group11:
                        return calculationDate.AddYears(15);
                    case TimingGroup.Group12:
                        return calculationDate.AddYears(20);
                    // Groups past Group12 end at DateTime.MaxValue, so RiskDateToTimingGroup stops
                    // at Group13 for any later risk date.
                    default:
                        return DateTime.MaxValue;
                }
            }
        }

        /// <summary>
        /// Below-3% band with fixed 30, 90 and 180-day first groups and fractional-year bands
        /// through the AddYears helper; the starts are listed explicitly but each equals the
        /// previous group's end below.
        /// </summary>
        private class LessThan3prc30ActCalculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate;
                    case TimingGroup.Group2:
                        return calculationDate.AddDays(30);
                    case TimingGroup.Group3:
                        return calculationDate.AddDays(90);
                    case TimingGroup.Group4:
                        return calculationDate.AddDays(180);
                    case TimingGroup.Group5:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group6:
                        // The AddYears helper with the same 1.9 gives the same day as Group5's
                        // end, which keeps the ranges contiguous for amortization counting.
                        return AddYears(calculationDate, 1.9M);
                    case TimingGroup.Group7:
                        return AddYears(calculationDate, 2.8M);
                    case TimingGroup.Group8:
                        return AddYears(calculationDate, 3.6M);
                    case TimingGroup.Group9:
                        return AddYears(calculationDate, 4.3M);
                    case TimingGroup.Group10:
                        return AddYears(calculationDate, 5.7M);
                    case TimingGroup.Group11:
                        return AddYears(calculationDate, 7.3M);
                    case TimingGroup.Group12:
                        return AddYears(calculationDate, 9.3M);
                    case TimingGroup.Group13:
                        return AddYears(calculationDate, 10.6M);
                    case TimingGroup.Group14:
                        return calculationDate.AddYears(12);
                    // Group15 and any other unlisted value start at 20 years, the end of Group14.
                    default:
                        return calculationDate.AddYears(20);
                }
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddDays(30);
                    case TimingGroup.Group2:
                        return calculationDate.AddDays(90);
                    case TimingGroup.Group3:
                        return calculationDate.AddDays(180);
                    case TimingGroup.Group4:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group5:
                        return AddYears(calculationDate, 1.9M);
                    case TimingGroup.Group6:
                        return AddYears(calculationDate, 2.8M);
                    case TimingGroup.Group7:
                        return AddYears(calculationDate, 3.6M);
                    case TimingGroup.Group8:
                        return AddYears(calculationDate, 4.3M);
                    case TimingGroup.Group9:
                        return AddYears(calculationDate, 5.7M);
                    case TimingGroup.Group10:
                        return AddYears(calculationDate, 7.3M);
                    case TimingGroup.Group11:
                        return AddYears(calculationDate, 9.3M);
                    case TimingGroup.Group12:
                        return AddYears(calculationDate, 10.6M);
                    case TimingGroup.Group13:
                        return calculationDate.AddYears(12);
                    case TimingGroup.Group14:
                        return calculationDate.AddYears(20);
                    // Groups past Group14 end at DateTime.MaxValue, making Group15 the open-ended
                    // last band.
                    default:
                        return DateTime.MaxValue;
                }
            }
        }

        private class GreaterThan3prcActActCalculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate;
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group4:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group5:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group6:
                        return calculationDate.AddYears(2);
                    case TimingGroup.Group7:
                        return calculationDate.AddYears(3);
                    case TimingGroup.Group8:
                        return calculationDate.AddYears(4);
                    case TimingGroup.Group9:
                        return calculationDate.AddYears(5);
                    case TimingGroup.Group10:
                        return calculationDate.AddYears(7);
                    case TimingGroup.Group11:
                        return calculationDate.AddYears(10);
                    case TimingGroup.Group12:
                        return calculationDate.AddYears(15);
                    default:
                        return calculationDate.AddYears(20);
                }
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group4:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group5:
                        return calculationDate.AddYears(2);
                    case TimingGroup.Group6:
                        return calculationDate.AddYears(3);
                    case TimingGroup.Group7:
                        return calculationDate.AddYears(4);
                    case TimingGroup.Group8:
                        return calculationDate.AddYears(5);
                    case TimingGroup.Group9:
                        return calculationDate.AddYears(7);
                    case TimingGroup.Group10:
                        return calculationDate.AddYears(10);
                    case TimingGroup.Group11:
                        return calculationDate.AddYears(15);
                    case TimingGroup.Group12:
                        return calculationDate.AddYears(20);
                    default:
                        return DateTime.MaxValue;
                }
            }
        }

        private class LessThan3prcActActCalculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate;
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group4:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group5:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group6:
                        return AddYears(calculationDate, 1.9M);
                    case TimingGroup.Group7:
                        return AddYears(calculationDate, 2.8M);
                    case TimingGroup.Group8:
                        return AddYears(calculationDate, 3.6M);
                    case TimingGroup.Group9:
                        return AddYears(calculationDate, 4.3M);
                    case TimingGroup.Group10:
                        return AddYears(calculationDate, 5.7M);
                    case TimingGroup.Group11:
                        return AddYears(calculationDate, 7.3M);
                    case TimingGroup.Group12:
                        return AddYears(calculationDate, 9.3M);
                    case TimingGroup.Group13:
                        return AddYears(calculationDate, 10.6M);
                    case TimingGroup.Group14:
                        return calculationDate.AddYears(12);
                    default:
                        return calculationDate.AddYears(20);
                }
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group4:
                        return calculationDate.AddYears(1);
                    case TimingGroup.Group5:
                        return AddYears(calculationDate, 1.9M);
                    case TimingGroup.Group6:
                        return AddYears(calculationDate, 2.8M);
                    case TimingGroup.Group7:
                        return AddYears(calculationDate, 3.6M);
                    case TimingGroup.Group8:
                        return AddYears(calculationDate, 4.3M);
                    case TimingGroup.Group9:
                        return AddYears(calculationDate, 5.7M);
                    case TimingGroup.Group10:
                        return AddYears(calculationDate, 7.3M);
                    case TimingGroup.Group11:
                        return AddYears(calculationDate, 9.3M);
                    case TimingGroup.Group12:
                        return AddYears(calculationDate, 10.6M);
                    case TimingGroup.Group13:
                        return calculationDate.AddYears(12);
                    case TimingGroup.Group14:
                        return calculationDate.AddYears(20);
                    default:
                        return DateTime.MaxValue;
                }
            }
        }

        /// <summary>
        /// Below-3% band on calendar months, where a fractional year is whole 12-month steps plus
        /// that fraction of 365 days.
        /// </summary>
        private class LessThan3prcAct365Calculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                // Any group other than Group1 starts at the end of the group numbered one lower,
                // so the ranges are contiguous by construction.
                return timingGroup == TimingGroup.Group1 ? calculationDate : EndOfTimingGroup(calculationDate, GetTimingGroup((int) timingGroup - 1));
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group4:
                        return calculationDate.AddMonths(12);
                    case TimingGroup.Group5:
                        // 1.9 years is 12 months plus 0.9 × 365 = 328.5 days. AddDays adds the
                        // half day and .Date drops it, so a midnight calculation date lands 328
                        // days after the 12 months; one at or after noon rolls to 329.
                        return calculationDate.AddMonths(12).AddDays(328.5).Date;
                    case TimingGroup.Group6:
                        // Same pattern: 2.8 years is 24 months plus 0.8 × 365 = 292 days. The
                        // following cases add 0.6, 0.3 and 0.7 of 365 (219, 109.5, 255.5) to reach
                        // 3.6, 4.3, 5.7, 7.3, 9.3 and 10.6 years, the bounds named in GetName.
                        return calculationDate.AddMonths(24).AddDays(292).Date;
                    case TimingGroup.Group7:
                        return calculationDate.AddMonths(36).AddDays(219).Date;
                    case TimingGroup.Group8:
                        return calculationDate.AddMonths(48).AddDays(109.5).Date;
                    case TimingGroup.Group9:
                        return calculationDate.AddMonths(60).AddDays(255.5).Date;
                    case TimingGroup.Group10:
                        return calculationDate.AddMonths(84).AddDays(109.5).Date;
                    case TimingGroup.Group11:
                        return calculationDate.AddMonths(108).AddDays(109.5).Date;
                    case TimingGroup.Group12:
                        return calculationDate.AddMonths(120).AddDays(219).Date;
                    case TimingGroup.Group13:
                        return calculationDate.AddMonths(144);
                    case TimingGroup.Group14:
                        return calculationDate.AddMonths(240);
                    default:
                        // Group15 and beyond end 12000 months (1000 years) out, so Group15 catches
                        // any risk date past 20 years within that span.
                        return calculationDate.AddMonths(12000);
                }
            }
        }
        /// <summary>
        /// At-or-above-3% band on calendar months with whole-year bounds. Group13 ends 1000 years
        /// out and catches everything past 20 years, while later groups start and end on that same
        /// date and so hold no dates.
        /// </summary>
        private class GreaterThan3prcAct365Calculator : IDateCalculator
        {
            public DateTime StartOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                return timingGroup == TimingGroup.Group1 ? calculationDate : EndOfTimingGroup(calculationDate, GetTimingGroup((int)timingGroup - 1));
            }

            public DateTime EndOfTimingGroup(DateTime calculationDate, TimingGroup timingGroup)
            {
                switch (timingGroup)
                {
                    case TimingGroup.Group1:
                        return calculationDate.AddMonths(1);
                    case TimingGroup.Group2:
                        return calculationDate.AddMonths(3);
                    case TimingGroup.Group3:
                        return calculationDate.AddMonths(6);
                    case TimingGroup.Group4:
                        return calculationDate.AddMonths(12);
                    case TimingGroup.Group5:
                        return calculationDate.AddMonths(24);
                    case TimingGroup.Group6:
                        return calculationDate.AddMonths(36);
                    case TimingGroup.Group7:
                        return calculationDate.AddMonths(48);
                    case TimingGroup.Group8:
                        return calculationDate.AddMonths(60);
                    case TimingGroup.Group9:
                        return calculationDate.AddMonths(84);
                    case TimingGroup.Group10:
                        return calculationDate.AddMonths(120);
                    case TimingGroup.Group11:
                        return calculationDate.AddMonths(180);
                    case TimingGroup.Group12:
                        return calculationDate.AddMonths(240);
                    case TimingGroup.Group13:
                        return calculationDate.AddMonths(12000);
                    default:
                        return calculationDate.AddMonths(12000);
                }
            }
        }
    }

    public static class TimingGroupExt
    {
        /// <summary>
        /// Used when a coupon yield is missing; because it is negative, it puts the position
        /// outside the below-3% band.
        /// </summary>
        public const decimal DefaultYield = -1M;

        /// <summary>
        /// Hides Date whenever HasAmortisations is set, whichever rule was chosen.
        /// </summary>
        public static DateTime? GetGroupDate(this TimingGroupResult result)
        {
            return result.HasAmortisations ? null : result.Date;
        }

        /// <summary>
        /// Maps each rule to a Russian display label; Overdue, NoRule and any other value map to an
        /// empty string.
        /// </summary>
        public static string DecodeRule(this TimingGroupRule rule)
        {
            switch (rule)
            {
                case TimingGroupRule.PositionMaturity:
                    return "срок договора";
                case TimingGroupRule.IssueMaturity:
                    return "погашение";
                case TimingGroupRule.IssueOffer:
                    return "оферта";
                case TimingGroupRule.IssueRate:
                    return "купон";
                case TimingGroupRule.IssueDividend:
                    return "дивиденд";
                case TimingGroupRule.Amortisation:
                    return "амортизация";
                case TimingGroupRule.FloatingRate:
                    return "ставка";
                case TimingGroupRule.AverageFloatingRate:
                    return "средняя RUONIA";
                case TimingGroupRule.KeyRate:
                    return "непрерывная КС";
                case TimingGroupRule.Overdue:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Labels for Group0 to Group4 are shared. From Group5 on, the label follows the same yield
        /// test as GetDateCalculator, so it matches the boundaries only when given the yield used
        /// for classification. Group14 and Group15 exist only in the below-3% band and get an empty
        /// label otherwise; Group20 is labelled as amortization, and other values get an empty
        /// string.
        /// </summary>
        public static string GetName(this TimingGroup timingGroup, decimal? couponYield)
        {
            switch (timingGroup)
            {
                case TimingGroup.InvalidGroup:
                    return "некорректная группа";
                case TimingGroup.Group0:
                    return "истечение";
                case TimingGroup.Group1:
                    return "до 1 месяца";
                case TimingGroup.Group2:
                    return "от 1 до 3 месяцев";
                case TimingGroup.Group3:
                    return "от 3 до 6 месяцев";
                case TimingGroup.Group4:
                    return "от 6 до 12 месяцев";
                case TimingGroup.Group5:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 1,0 до 1,9 года" : "от 1 до 2 лет";
                case TimingGroup.Group6:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 1,9 до 2,8 года" : "от 2 до 3 лет";
                case TimingGroup.Group7:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 2,8 до 3,6 года" : "от 3 до 4 лет";
                case TimingGroup.Group8:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 3,6 до 4,3 года" : "от 4 до 5 лет";
                case TimingGroup.Group9:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 4,3 до 5,7 года" : "от 5 до 7 лет";
                case TimingGroup.Group10:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 5,7 до 7,3 года" : "от 7 до 10 лет";
                case TimingGroup.Group11:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 7,3 до 9,3 года" : "от 10 до 15 лет";
                case TimingGroup.Group12:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 9,3 до 10,6 года" : "от 15 до 20 лет";
                case TimingGroup.Group13:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 10,6 до 12,0 лет" : "более 20 лет";
                case TimingGroup.Group14:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "от 12 до 20 лет" : "";
                case TimingGroup.Group15:
                    return TimingGroupCalculator.IsYieldLesser3pct(couponYield) ? "более 20 лет" : "";
                case TimingGroup.Group20:
                    return "амортизация";
                default:
                    return "";
            }
        }
    }

    /// <summary>
    /// Outcome of GetTimingGroupResult: the group, the risk date (null for the no-risk result), the
    /// amortization flag and the deciding rule.
    /// </summary>
    public class TimingGroupResult
    {
        public TimingGroupResult()
        {
            // Starts as InvalidGroup so a result that is never filled does not report whichever
            // member has the value zero.
            TimingGroup = TimingGroup.InvalidGroup;
        }
        
        public TimingGroup TimingGroup { get; set; }
        
        public DateTime? Date { get; set; }
        
        public bool HasAmortisations { get; set; }
        
        public TimingGroupRule Rule { get; set; }
    }
}
