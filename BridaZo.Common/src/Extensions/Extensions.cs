/*
 * Assembly-internal conversion and rounding helpers. The nullable decimal conversion throws
 * ArgumentNullException on null, so GCurveParams fails on any missing curve field.
 */
using System;
using System.Collections.Generic;

namespace BridaZo.Common.Extensions
{
    internal static class Extensions
    {
        public static double ToDouble(this decimal? dec)
        {
            return dec == null ? throw new ArgumentNullException() : (double)dec;
        }

        public static double ToDouble(this decimal dec)
        {
            return (double)dec;
        }

        /// <summary>
        /// Both Round helpers use the default banker's rounding: 2.5 rounds to 2 at precision 0.
        /// </summary>
        public static decimal Round(this decimal dec, int prec) => decimal.Round(dec, prec);

        public static double Round(this double num, int prec) => Math.Round(num, prec);

        /// <summary>
        /// Value of the date, or NaN when the history has none for it.
        /// </summary>
        public static double GetValueOrNaN(this Dictionary<DateTime, double> history, DateTime date)
            => history != null && history.TryGetValue(date, out var value) ? value : double.NaN;
    }
}
