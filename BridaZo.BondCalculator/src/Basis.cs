/*
 * Converts between date spans and year fractions under one day-count convention per instance,
 * fixed by the kind and day count a static factory passes to the private constructor.
 * GetYearFraction measures a span: the 30/360 kinds count adjusted calendar parts, while the
 * actual-day kinds divide elapsed days, less a leap-day correction for NL365 and Act/Act ISDA, by
 * a per-kind denominator. AddYears maps a fraction back to an end date.
 */
using System;

using BridaZo.BondCalculator.Models;
using BridaZo.Common.Enums;

namespace BridaZo.BondCalculator
{
    public class Basis
    {
        /// <summary>
        /// Read only by AddYears; GetYearFraction picks its own denominators.
        /// </summary>
        private readonly int _daysPerYear;
        private readonly BasisKind _kind;

        private Basis(BasisKind kind, int daysPerYear)
        {
            _kind = kind;
            _daysPerYear = daysPerYear;
        }

        internal static Basis GetAct360Basis() => new Basis(BasisKind.Act360, 360);

        internal static Basis GetActActISDABasis() => new Basis(BasisKind.ActActISDA, 365);

        internal static Basis GetAct365LBasis() => new Basis(BasisKind.Act365L, 365);

        internal static Basis GetNL365Basis() => new Basis(BasisKind.NL365, 365);

        internal static Basis GetActActBasis(FintoolDto fintool)
        {
            if (fintool == null)
                throw new ArgumentNullException(nameof(fintool));

            if (fintool.CouponPerYear == null)
                throw new ArgumentException();
            
            // E.g. a 182-day period gives round(2.005) × 182 = 364 and 30 gives 12 × 30 = 360; a
            // missing or non-positive period gives 364.
            var daysPerCouponPeriod = fintool.CouponPeriod > 0 ? Math.Round(365d / fintool.CouponPeriod.Value) * fintool.CouponPeriod : 364;

            return new Basis(BasisKind.ActAct, Convert.ToInt32(daysPerCouponPeriod));
        }

        /// <summary>
        /// Returns no instance, so the caller has nothing to call GetYearFraction or AddYears on.
        /// </summary>
        internal static Basis GetUnknownBasis() => null;

        public static Basis GetAct365Basis() => new Basis(BasisKind.Act365, 365);

        public static Basis Get30Eover360Basis() => new Basis(BasisKind.Basis30Eover360, 360);

        public static Basis Get30over360Basis() => new Basis(BasisKind.Basis30over360, 360);

        public static Basis Get30over360GermanBasis() => new Basis(BasisKind.Basis30over360German, 360);

        public static Basis GetAct366Basis() => new Basis(BasisKind.Act366, 366);

        public double GetYearFraction(DateTime date1, DateTime date2, double? couponPeriod = null)
        {
            // An empty or reversed span yields 0, never a negative fraction.
            if (date1 >= date2)
                return 0;

            // Counts the 29 Februaries in the span, treating every year divisible by 4 as leap;
            // e.g. begin 2019-03-01, end 2025-06-01 finds 2024-02-29, then 1 + (2024 − 2019 − 1) /
            // 4 = 2 in integer division.
            double GetCorrNL365(DateTime begin, DateTime end)
            {
                var year = end.Year;
                //ближайший 29 февраля для года end
                var date29Feb = new DateTime(year - year % 4, 2, 29);
                //ближайший 29 февраля для предшествующего года
                if (date29Feb > end) 
                    date29Feb = new DateTime(year - 4, 2, 29);
                
                // Every 29 February from begin to that one is removed, counting back every four
                // years.
                if (begin > date29Feb)
                    return 0;
                else
                    return 1 + (date29Feb.Year - begin.Year - (begin.Month > 2 ? 1 : 0)) / 4;
            }

            double corr = 0; //поправка(вычитается из разности дат)

            // These kinds return here, ignoring corr and the day denominator.
            if (_kind == BasisKind.Basis30over360 ||
                _kind == BasisKind.Basis30Eover360 ||
                _kind == BasisKind.Basis30over360German)
            {
                int day1 = date1.Day;
                int day2 = date2.Day;
                var month1 = date1.Month;
                var month2 = date2.Month;

                if (_kind == BasisKind.Basis30over360German)
                {
                    // German rule: an end day of 31 or a 28th or 29th of February becomes 30, and
                    // the start day gets the same February treatment below.
                    if (day2 == 31 || (month2 == 2 && day2 >= 28))
                        day2 = 30;
                }

                if (_kind == BasisKind.Basis30Eover360 && day2 == 31)
                    day2 = 30;

                // Here a 31st end day is shortened only when the unadjusted start day is 30 or 31.
                if (_kind == BasisKind.Basis30over360 && day2 == 31 && day1 > 29)
                    day2 = 30;

                if (day1 == 31 || _kind == BasisKind.Basis30over360German && month1 == 2 && day1 >= 28)
                    day1 = 30;

                // E.g. 30E/360 from 31 Jan to 31 Jul 2024 adjusts both days to 30: 0 + 6/12 + 0 =
                // 0.5.
                return date2.Year - date1.Year + (month2 - month1) / 12.0 + (day2 - day1) / 360.0;
            }

            // Act365, NL365 and Act/Act ISDA keep this denominator.
            double days = 365;
            switch (_kind)
            {
                case BasisKind.ActAct:
                    // Uses the couponPeriod argument, not the stored day count.
                    if (couponPeriod != null && couponPeriod.Value > 0)
                        days = Math.Round(365d / couponPeriod.Value) * couponPeriod.Value;
                    else
                        days = 364;
                    break;
                case BasisKind.Act360:
                    days = 360;
                    break;
                case BasisKind.Act366:
                    days = 366;
                    break;
                case BasisKind.Act365L:
                    // Chooses 366 from the end date's year alone.
                    if (date2.Year % 4 == 0)
                        days = 366;
                    break;
                case BasisKind.ActActISDA:
                    corr = GetCorrActISDA(date1, date2);
                    break;
                case BasisKind.NL365:
                    corr = GetCorrNL365(date1, date2);
                    break;
            }

            return (((date2 - date1).Days) - corr)/days;
        }

        /// <summary>
        /// Sums the remaining share of a leap start year over 366, one day per leap year between,
        /// and the elapsed share of a leap end year; e.g. 2023-07-01 to 2025-07-01 gives 2024/4 −
        /// 2022/4 = 1, so GetYearFraction returns (731 − 1) / 365 = 2.
        /// </summary>
        private static double GetCorrActISDA(DateTime begin, DateTime end)
        {
            double corr = 0;

            var year1 = begin.Year;
            if (begin.Year % 4 == 0)
            {
                // The day-of-year terms are fractions of a 366-day year; the leap-year count below
                // is a whole number.
                corr = 1 - (begin.DayOfYear - 1) / 366d;
                year1++;
            }

            corr += (end.Year - 1) / 4 - (year1 - 1) / 4;

            if (end.Year % 4 == 0)
            {
                corr += (end.DayOfYear) / 366d;
            }

            return corr;
        }
        
        public DateTime AddYears(DateTime date, double yearFraction)
        {
            DateTime AddYears30over360German()
            {
                // Whole days are rounded and years taken down to a whole number, and the result takes
                // the month part and day remainder from them; e.g. 0.5 gives 180 days, 0 years and 6 months.
                var days = Convert.ToInt32(Math.Round(yearFraction*360));
                var years = Convert.ToInt32(Math.Floor(yearFraction));
                var month = date.Month;
                var year = date.Year;
                var yearNew = year + years;
                var monthNew = (days - 360*years)/30;
                var monthResult = month + monthNew;
                var day = date.Day;
                // E.g. 15 Sep 2024 plus 0.5 reaches month 15, so monthNew becomes −6 and years 1,
                // and dayRes = 15 + 180 − 360 + 180 = 15 gives 15 Mar 2025.
                if (month + monthNew > 12)
                {
                    monthNew = monthNew - 12;
                    years++;
                    yearNew = year + years;
                    monthResult = month + monthNew;
                }

                var dayRes = day + days - 360 * years - 30 * monthNew;
                var daysInMonth = DateTime.DaysInMonth(yearNew, monthResult);
                // Only one month of day overflow is carried.
                if (dayRes > daysInMonth)
                {
                    dayRes = dayRes - daysInMonth;
                    if (monthResult < 12)
                        monthResult += 1;
                    else
                    {
                        monthResult = 1;
                        yearNew += 1;
                    }
                }

                return new DateTime(yearNew, monthResult, dayRes);
            }

            switch (_kind)
            {
                case BasisKind.ActAct:
                case BasisKind.Act360:
                case BasisKind.Act365:
                case BasisKind.Act366:
                case BasisKind.Act365L:
                    return date.AddDays(Math.Round(yearFraction*_daysPerYear));

                case BasisKind.NL365:
                    // The first 29 February from the start year on is the one the span can cross.
                    var leapYear = date.Year;
                    while (!DateTime.IsLeapYear(leapYear))
                        leapYear++;
                    var date29Feb = new DateTime(leapYear, 2, 29);
                    var dateEnd = date.AddDays(Math.Round(yearFraction*_daysPerYear));
                    // At most one day is added, for that 29 February only.
                    if (date <= date29Feb && date29Feb <= dateEnd)
                        return dateEnd.AddDays(1);
                    return dateEnd;

                case BasisKind.Basis30over360:
                case BasisKind.Basis30Eover360:
                case BasisKind.Basis30over360German:
                    // All three 30/360 kinds share this German-style arithmetic.
                    return AddYears30over360German();

                case BasisKind.ActActISDA:
                    // The day count is not rounded, so the result can carry a time of day before
                    // the ISDA correction is added.
                    var dateRes = date.AddDays(yearFraction*_daysPerYear);
                    var dayCorr = GetCorrActISDA(date, dateRes);
                    return dateRes.AddDays(dayCorr);

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
