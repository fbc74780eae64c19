/*
 * Accepts a code only when the whole string is thirteen digits, returning it unchanged. Anything
 * else gives InvalidFormat and no codes.
 */
using RennoTra.Models;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using static RennoTra.Caches.FindResult;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class OgrnValidator : ICodeValidator
    {
        private static readonly Regex _validator = new Regex(@"^\d{13}$", RegexOptions.Compiled);

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            // No padding is tried, so a twelve-digit code is rejected rather than given a leading
            // zero.
            if (!_validator.Match(code).Success)
            {
                return (InvalidFormat, null);
            }

            return (FindResult.Success, new []{ code });
        }
    }
}
