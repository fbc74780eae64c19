using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RennoTra.Caches
{
    /// <summary>
    /// ISIN: two letters of the country, nine letters or digits and a check digit (ISO 6166).
    /// Letters are taken in any case; the code is returned in upper case.
    /// </summary>
    public class IsinValidator : ICodeValidator
    {
        private static readonly Regex _validator = new Regex(@"^[A-Z]{2}[A-Z0-9]{9}\d$", RegexOptions.Compiled);

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            var isin = code?.Trim().ToUpperInvariant();
            if (isin == null || !_validator.IsMatch(isin) || !HasValidCheckDigit(isin))
            {
                return (FindResult.IncorrectIsin, null);
            }

            return (FindResult.Success, new[] { isin });
        }

        /// <summary>
        /// Letters become two digits (A = 10 … Z = 35), then the Luhn sum of all digits, check
        /// digit included, must end in 0. For example US0378331005 passes.
        /// </summary>
        private static bool HasValidCheckDigit(string isin)
        {
            var digits = new StringBuilder();
            foreach (var c in isin)
            {
                digits.Append(char.IsDigit(c) ? (c - '0').ToString() : (c - 'A' + 10).ToString());
            }

            var sum = digits.ToString()
                .Reverse()
                .Select((c, i) =>
                {
                    var d = c - '0';
                    if (i % 2 == 1)
                    {
                        d *= 2;
                    }
                    return d > 9 ? d - 9 : d;
                })
                .Sum();

            return sum % 10 == 0;
        }
    }
}
