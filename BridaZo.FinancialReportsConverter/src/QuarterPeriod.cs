/*
 * Represents one calendar quarter of one year. It can be built from exact quarter boundary dates,
 * from a year and quarter number, or parsed from text such as "3Q21". Begin and End work out the
 * boundary dates from Quarter and Year whenever they are read.
 */
using System;
using System.Text.RegularExpressions;
using BridaZo.FinancialReportsConverter.Exceptions;
using BridaZo.FinancialReportsConverter.Extensions;

namespace BridaZo.FinancialReportsConverter
{
    public class QuarterPeriod
    {
        /// <summary>
        /// The pattern is not anchored, so it matches the first quarter digit 1–4, then "Q", then
        /// two digits anywhere in the text.
        /// </summary>
        static readonly Regex _regex = new Regex(@"([1234])Q(\d\d)", RegexOptions.Compiled);

        /// <summary>
        /// Both dates must fall exactly on quarter boundaries, as decided by the StartOfQuarter and
        /// EndOfQuarter extensions, and both must be in the same year.
        /// </summary>
        public QuarterPeriod(DateTime begin, DateTime end)
        {
            if (begin != begin.StartOfQuarter())
                throw new ArgumentException("Expected to be a start of a quarter.", nameof(begin));
            if (end != end.EndOfQuarter())
                throw new ArgumentException("Expected to be an end of a quarter.", nameof(end));
            if (begin.Year != end.Year)
                throw new ArgumentException("Both dates must be in the same year.");

            Quarter = begin.Quarter();
            Year = end.Year;
        }

        /// <summary>
        /// The year must be in 1990–2100 inclusive and the quarter in 1–4; anything outside these
        /// ranges throws before the property is set.
        /// </summary>
        public QuarterPeriod(int year, int quarter)
        {
            if (year < 1990 || year > 2100)
                throw new ArgumentOutOfRangeException(nameof(year), "Year must be in range [1990;2100].");
            Year = year;

            if (quarter < 1 || quarter > 4)
                throw new ArgumentOutOfRangeException(nameof(quarter), "Invalid quarter value.");
            Quarter = quarter;
        }

        public int Quarter { get; private set; }
        public int Year { get; private set; }

        /// <summary>
        /// Gives the first day of the quarter's first month, for example Quarter 3 gives month 1 +
        /// 2*3 = 7, so July 1.
        /// </summary>
        public DateTime Begin => new DateTime(Year, 1 + (Quarter - 1) * 3, 1);
        /// <summary>
        /// Takes the quarter's last month, for example Quarter 3 gives month 9, and then the
        /// EndOfMonth extension.
        /// </summary>
        public DateTime End => new DateTime(Year, Quarter * 3, 1).EndOfMonth();

        /// <summary>
        /// For example, "3Q21" gives quarter 3 and year 2000 + 21 = 2021. Two-digit years always
        /// map to 2000–2099, which the range check then accepts.
        /// </summary>
        public static QuarterPeriod Parse(string value)
        {
            var match = _regex.Match(value);
            if (match == null || !match.Success)
                throw new ParseException("Could not parse period from string " + value);

            var quarter = int.Parse(match.Groups[1].Value);
            var year = 2000 + int.Parse(match.Groups[2].Value);
            return new QuarterPeriod(year, quarter);
        }
    }
}
