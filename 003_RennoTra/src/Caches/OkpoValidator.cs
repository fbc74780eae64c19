/*
 * Validates a code by length and digits, trying it as given and as widened forms from
 * AddLeadingZeroes, and returns every form that is exactly 8 or 10 digits, so a caller may get
 * several candidates.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RennoTra.Caches
{
    public class OkpoValidator : ICodeValidator
    {
        /// <summary>
        /// The whole string must be 8 or 10 digits; any other length or a non-digit character
        /// fails.
        /// </summary>
        private static readonly Regex _validator = new Regex(@"^(\d{8}|\d{10})$", RegexOptions.Compiled);

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            var codes = new List<string>();
            AddCodeIfCorrect(codes, code);

            // Below 8 characters both the 8- and 10-width forms are tried, a code of 8 or 9
            // characters gets only the 10-width form, and a code of 10 or more gets none.
            if (code.Length < 8)
            {
                var eightLength = code.AddLeadingZeroes(8);
                AddCodeIfCorrect(codes, eightLength);
                var tenLength = code.AddLeadingZeroes(10);
                AddCodeIfCorrect(codes, tenLength);
            }
            else if (code.Length < 10)
            {
                var tenLength = code.AddLeadingZeroes(10);
                AddCodeIfCorrect(codes, tenLength);
            }

            // CodeError only when no form matched.
            return (codes.Count > 0 ? FindResult.Success : FindResult.CodeError, codes.ToArray());
        }

        private static void AddCodeIfCorrect(List<string> codes, string code)
        {
            if (_validator.Match(code).Success)
            {
                codes.Add(code);
            }
        }
    }
}
