/*
 * Accepts a code purely by length: 8 or 11 characters succeed and echo the code, anything else
 * gives ClassifierError with null.
 */
namespace RennoTra.Caches
{
    internal class SwiftValidator : ICodeValidator
    {
        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            if (code.Length != 8 && code.Length != 11)
            {
                return (FindResult.ClassifierError, null);
            }

            return (FindResult.Success, new[] { code });
        }
    }
}
