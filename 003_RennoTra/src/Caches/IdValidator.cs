/*
 * Accepts a code only if it parses as a positive 64-bit integer. It returns the number
 * re-formatted, or WrongFormat with no codes.
 */
using RennoTra.Models;
using System.Diagnostics.CodeAnalysis;
using static RennoTra.Caches.FindResult;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    public class IdValidator : ICodeValidator
    {
        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            if (!long.TryParse(code, out var id))
            {
                return (WrongFormat, null);
            }

            if (id <= 0)
            {
                return (WrongFormat, null);
            }

            // Returns the parsed value, not the input, so " +007" comes back as "7".
            return (FindResult.Success, new[] { id.ToString() });
        }
    }
}
