/*
 * Date helpers for period boundaries and literal formatting: start and end of year, quarter, month
 * and day, an endless series of quarter ends, day ranges, and date text for queries, where
 * ToSqlDateTime first shifts the time to Moscow. The end-of-period methods return the last tick of
 * the period, 23:59:59.9999999.
 */
using System;
using System.Collections.Generic;

namespace System
{
    public static class DateExtensions
    {
        public static DateTime StartOfYear(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime EndOfYear(this DateTime date)
        {
            // Needs a year below 9999, since the following year must be constructible.
            return new DateTime(date.Year + 1, 1, 1).AddTicks(-1);
        }

        public static DateTime? EndOfQuarter(this DateTime? date) =>
            date?.EndOfQuarter();

        public static DateTime EndOfQuarter(this DateTime date)
        {
            // For a day in May, (5 - 1) % 3 is 1, so two months are added and the date lands in
            // July; subtracting July's day number gives the last day of June, then EndOfDay.
            // AddMonths clamps the day, so a start on the 31st still lands in the right month.
            var currentMonth = date.Date.AddMonths(3 - ((date.Month - 1) % 3));
            return currentMonth.AddDays(-currentMonth.Day).EndOfDay();
        }

        public static DateTime EndOfDay(this DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime EndOfMonth(this DateTime date)
        {
            // Goes to the first of the next month at midnight and steps back one tick.
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind).AddMonths(1).AddTicks(-1);
        }

        public static IEnumerable<DateTime> EndOfQuarters(this DateTime start)
        {
            // Never ends, so callers must bound it with Take or TakeWhile. Each step moves one day
            // past the quarter end into the next quarter.
            while (true)
            {
                DateTime quarter = start.EndOfQuarter();
                yield return quarter;
                start = quarter.AddDays(1);
            }
        }

        public static string ToSqlDate(this DateTime date)
        {
            // The date is wrapped in # signs; time and kind are dropped.
            return $"#{date:yyyy-MM-dd}#";
        }

        public static string ToSqlDate(this DateTime? date)
        {
            return date?.ToSqlDate();
        }

        public static string ToSqlDateTime(this DateTime? date)
        {
            return date?.ToSqlDateTime();
        }

        public static string ToSqlDateTime(this DateTime date)
        {
            // ToUniversalTime treats an Unspecified value as local. If neither time zone id is
            // found, a fixed offset of three hours is added instead.
            var mskDate = date.ToUniversalTime().GetMskTimeFromUtc();
            return $"#{mskDate:o}#";
        }

        public static string ToSqliteDateTime(this DateTime? date)
        {
            return date?.ToSqliteDateTime();
        }

        public static string ToSqliteDateTime(this DateTime date)
        {
            return $"'{date:yyyy-MM-dd HH:mm:ss}'";
        }

        private static DateTime GetMskTimeFromUtc(this DateTime utcTime)
        {
            try
            {
                return TimeZoneInfo
                    .ConvertTimeFromUtc(utcTime, Environment.OSVersion.Platform == PlatformID.Unix
                        ? TimeZoneInfo.FindSystemTimeZoneById("Europe/Moscow")
                        : TimeZoneInfo.FindSystemTimeZoneById("Russian Standard Time"));
            }
            catch (Exception)
            {
                var defaultOffset = 3;
                return utcTime.AddHours(defaultOffset);
            }
        }

        public static DateTime ToUnspecified(this DateTime dateTime)
        {
            return dateTime.Kind == DateTimeKind.Unspecified ?
                dateTime : new DateTime(dateTime.Ticks, DateTimeKind.Unspecified);
        }

        public static bool IsInRange(this DateTime date, DateTime? dateFrom, DateTime? dateTo)
        {
            // Both bounds are inclusive, and a null bound leaves that side open.
            var ltFrom = !dateFrom.HasValue || date >= dateFrom;
            var ltTo = !dateTo.HasValue || date <= dateTo;
            return ltFrom && ltTo;
        }

        /// <summary>
        /// Gives the quarter number only on the last day of a quarter, so 30 June gives 2. Every
        /// other day, including the other days of those months, gives -1.
        /// </summary>
        public static int DateQuarter(this DateTime date) => date.Month switch
        {
            3 when date.Day == 31 => 1,
            6 when date.Day == 30 => 2,
            9 when date.Day == 30 => 3,
            12 when date.Day == 31 => 4,
            _ => -1
        };

        public static IEnumerable<DateTime> GetDates(this (DateTime dateBeg, DateTime dateEnd) dates)
        {
            // Times are dropped from both ends, so the range covers whole days inclusively; an end
            // before the start yields nothing.
            var dt = dates.dateBeg.Date;
            while (dt <= dates.dateEnd.Date)
            {
                yield return dt;
                dt = dt.AddDays(1);
            }
        }
    }
}
