/*
 * Checks a code against a nine-digit pattern and also tries a zero-padded form of a shorter code.
 * It returns whichever form matches with Success, or InvalidCode with an empty array when none
 * matches.
 */
using System;
using RennoTra.Models;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using static RennoTra.Caches.FindResult;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    public class BikValidator : ICodeValidator
    {
        private static readonly Regex _validator = new Regex(@"^\d{9}$", RegexOptions.Compiled);

        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            var codes = new List<string>();

            // At most one candidate can match. A nine-character code can match only as given, a
            // shorter one only once padded, and a longer one never.
            AddCodeIfCorrect(codes, code);

            // A short code on its own fails the pattern. Only its padded form can be returned.
            if (code.Length < 9)
            {
                AddCodeIfCorrect(codes, code.AddLeadingZeroes(9));
            }

            return (codes.Count > 0 ? FindResult.Success : InvalidCode, codes.ToArray());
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
