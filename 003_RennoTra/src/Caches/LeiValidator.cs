/*
 * Accepts any code of exactly 20 characters, returning it unchanged. The characters themselves are
 * not checked.
 */
using System.Diagnostics.CodeAnalysis;
using static RennoTra.Caches.FindResult;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class LeiValidator : ICodeValidator
    {
        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            return code.Length != 20 ? (WrongLength, null) : (FindResult.Success, new[] { code });
        }
    }
}
