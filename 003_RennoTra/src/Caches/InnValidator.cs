/*
 * Checks a numeric code against a check-digit scheme. The input and zero-padded variants of it are
 * each tested, and a variant passes only if it is 10 or 12 characters long and its trailing check
 * digits match weighted digit sums. ValidateCode returns Success with the passing variants, or
 * InvalidCheckSum.
 */
using System;
using RennoTra.Models;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using static RennoTra.Caches.FindResult;

namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    public class InnValidator : ICodeValidator
    {
        /// <summary>
        /// Weight tables: each digit is multiplied by the weight at its position, and the sum is
        /// reduced modulo 11, then modulo 10, to give the expected check digit.
        /// </summary>
        private static readonly byte[] _n1ForEntitiesCoefficients =    { 2, 4, 10, 3,  5,  9, 4, 6, 8 };
        private static readonly byte[] _n2ForIndividualsCoefficients = { 7, 2, 4, 10, 3, 5, 9, 4, 6, 8 };
        private static readonly byte[] _n1ForIndividualsCoefficients = { 3, 7, 2,  4, 10, 3, 5, 9, 4, 6, 8 };

        /// <summary>
        /// Sentinel that GetNumericValue returns for any character other than '0' to '9'.
        /// </summary>
        private const byte NonDigitByte = 255;

        /// <summary>
        /// A null code throws at code.Length. Example: an 11-character code yields [code, "0" +
        /// code]; the 11-character entry always fails ValidateInn, so only the padded one can pass.
        /// Codes longer than 12 return a null array.
        /// </summary>
        public (FindResult errCode, string[] additional) ValidateCode(string code)
        {
            var codes = new List<string>
            {
                code
            };

            switch (code.Length)
            {
                case 10:
                {
                    codes.Add("00" + code);
                    break;
                }
                case 11:
                {
                    codes.Add("0" + code);
                    break;
                }
                case 12:
                {
                    break;
                }
                default:
                {
                    if (code.Length > 12)
                    {
                        return (InvalidCheckSum, null);
                    }

                    // Shorter codes, the empty string included, are tried in both a 10- and a
                    // 12-character form.
                    codes.Add(code.AddLeadingZeroes(10));
                    codes.Add(code.AddLeadingZeroes(12));
                    break;
                }
            }

            var innCodes = codes.Where(ValidateInn).ToArray();

            // additional holds every variant that passed, and is empty when none did.
            return (innCodes.Length > 0 ? FindResult.Success : InvalidCheckSum, innCodes);
        }

        private static bool ValidateInn(string innString)
        {
            switch (innString.Length)
            {
                case 10:
                    return ValidateEntityInn(innString);
                case 12:
                    return ValidateIndividualInn(innString);
                default:
                    return false;
            }
        }

        private static bool ValidateIndividualInn(string innString)
        {
            var n1 = 0;
            var n2 = 0;

            // The first ten digits feed both sums at once. n1 still lacks its eleventh term, which
            // needs the first check digit.
            for (var i = 0; i < 10; i++)
            {
                var nChar = innString[i];

                var digitValue = GetNumericValue(in nChar);
                if (digitValue == NonDigitByte)
                {
                    return false;
                }

                n2 += _n2ForIndividualsCoefficients[i] * digitValue;
                n1 += _n1ForIndividualsCoefficients[i] * digitValue;
            }

            var n2Char = innString[10];
            var n2Digit = GetNumericValue(in n2Char);

            // A remainder of 10 maps to digit 0. For example, a sum of 21 gives 21 % 11 = 10, then
            // 10 % 10 = 0.
            if (n2Digit == NonDigitByte || n2 % 11 % 10 != n2Digit)
            {
                return false;
            }

            var n1Char = innString[11];
            var n1Digit = GetNumericValue(in n1Char);

            if (n1Digit == NonDigitByte)
            {
                return false;
            }

            // The second check digit also weighs the first check digit, so it is tested only after
            // the first one has passed.
            n1 += _n1ForIndividualsCoefficients[10] * n2Digit;

            return n1 % 11 % 10 == n1Digit;
        }

        private static bool ValidateEntityInn(string innString)
        {
            var n1 = 0;

            var i = 0;
            for (; i < 9; i++)
            {
                var nChar = innString[i];
                var digitValue = GetNumericValue(in nChar);
                if (digitValue == NonDigitByte)
                {
                    return false;
                }

                n1 += _n1ForEntitiesCoefficients[i] * digitValue;
            }

            // After the loop i is 9, so this reads the tenth and last character.
            var n1Char = innString[i];
            var n1Digit = GetNumericValue(in n1Char);

            if (n1Digit == NonDigitByte)
            {
                return false;
            }

            return n1 % 11 % 10 == n1Digit;
        }

        /// <summary>
        /// Only ASCII digits map to values. Any other character, including other Unicode digits,
        /// yields NonDigitByte.
        /// </summary>
        internal static byte GetNumericValue(in char c)
        {
            switch (c)
            {
                case '0':
                    return 0;
                case '1':
                    return 1;
                case '2':
                    return 2;
                case '3':
                    return 3;
                case '4':
                    return 4;
                case '5':
                    return 5;
                case '6':
                    return 6;
                case '7':
                    return 7;
                case '8':
                    return 8;
                case '9':
                    return 9;
                default:
                    return NonDigitByte;
            }
        }
    }
}
