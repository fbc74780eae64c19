using System;
using System.Linq;
using System.Text.RegularExpressions;
using BridaZo.FinancialReportsConverter.Extensions;

namespace BridaZo.FinancialReportsConverter.Models
{

    /// <summary>
    /// A thirteen-digit OGRN whose last digit is checked against the first twelve.
    /// </summary>
    public class Ogrn
    {
        /// <summary>
        /// This pattern is also unanchored, so substrings are matched.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"[\d]{13}", RegexOptions.Compiled);

        private readonly string _ogrn;

        public Ogrn(string ogrn)
        {
            if (!IsValid(ogrn))
                throw new ArgumentException(@"OGRN must be valid", nameof(ogrn));
            this._ogrn = ogrn;
        }

        public override string ToString() => this._ogrn;

        public static bool IsValid(string value)
        {
            if (value == null || !_regex.IsMatch(value))
                return false;
            // The number formed by the first twelve digits, taken mod 11, must equal the
            // thirteenth digit. A remainder of 10 is taken as 0.
            var num  = long.Parse(value.Substring(0, 12));
            var sum1 = num % 11 % 10;
            var dgt  = value.Last().DigitToInt();
            return dgt == sum1;
        }
    }
}
