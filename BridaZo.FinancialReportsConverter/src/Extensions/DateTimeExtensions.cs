using System;

namespace BridaZo.FinancialReportsConverter.Extensions
{
    /// <summary>
    /// Period bounds of reports; all results are dates at midnight.
    /// </summary>
    internal static class DateTimeExtensions
    {
        public static int Quarter(this DateTime date) => (date.Month - 1) / 3 + 1;

        public static DateTime StartOfYear(this DateTime date) => new DateTime(date.Year, 1, 1);

        public static DateTime EndOfMonth(this DateTime date)
            => new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

        public static DateTime StartOfQuarter(this DateTime date) => new DateTime(date.Year, (date.Quarter() - 1) * 3 + 1, 1);

        public static DateTime EndOfQuarter(this DateTime date) => new DateTime(date.Year, date.Quarter() * 3, 1).EndOfMonth();

        /// <summary>
        /// Name of the reporting period that ends on the date: the year for annual accounts, else
        /// the months since the start of the year, e.g. "9 мес. 2023".
        /// </summary>
        public static string ToRsbuPeriod(this DateTime dateEnd)
            => dateEnd.Month == 12 ? dateEnd.Year.ToString() : $"{dateEnd.Month} мес. {dateEnd.Year}";
    }
}
