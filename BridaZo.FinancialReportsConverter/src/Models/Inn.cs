using System;
using System.Linq;
using System.Text.RegularExpressions;
using BridaZo.FinancialReportsConverter.Extensions;

namespace BridaZo.FinancialReportsConverter.Models
{

    /// <summary>
    /// A ten-digit INN checked by its check digit. Construction throws if the check fails.
    /// </summary>
    public class Inn
    {
        /// <summary>
        /// The pattern is unanchored, so any string containing ten digits in a row passes this
        /// step. The weights are then applied to the first characters of the string.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"[\d]{10}", RegexOptions.Compiled);

        private readonly string _inn;

        public Inn(string inn)
        {
            if (!IsValid(inn))
                throw new ArgumentException(@"INN must be valid", nameof(inn));

            this._inn = inn;
        }

        public override string ToString() => this._inn;

        public static bool IsValid(string value)
        {
            if (value == null || !_regex.IsMatch(value))
                return false;
            var sum  = 0;
            // The first nine digits are weighted, summed, and reduced mod 11, and the result must
            // equal the last digit. A remainder of 10 is reduced mod 10, so it must match a
            // check digit of 0.
            var args = new[] { 2, 4, 10, 3, 5, 9, 4, 6, 8 };
            for (var i = 0; i < args.Length; i++)
                sum += value[i].DigitToInt() * args[i];
            var mod1 = sum % 11 % 10;
            var dgt  = value.Last().DigitToInt();
            return mod1 == dgt;
        }
    }
}
