/*
 * String helpers built on null-or-empty checks: IsNone and Is guard the comparison, joining and
 * containment helpers, and TryParseToStringArray converts scalars, delimited strings, object
 * arrays and sequences of long to string arrays, using ItemToString for array items.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class StringExtensions
    {
        public static bool IsNone(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        public static bool Is(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Either side null or empty gives false, even when both are empty; otherwise case is
        /// ignored under the current culture.
        /// </summary>
        public static bool EqualsInvariant(this string one, string two)
        {
            return !one.IsNone() && !two.IsNone() && one.Equals(two, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Null and empty items are dropped, so a, empty, b with a comma gives "a,b"; input that
        /// HasNothing deems empty gives null.
        /// </summary>
        public static string Join(this IEnumerable<string> strings, string separator)
        {
            return strings.HasNothing() ? null : string.Join(separator, strings.Where(Is));
        }

        /// <summary>
        /// Returns false only for unsupported types, with an empty array; otherwise true when any
        /// entry is non-null, so an empty object array gives false but an empty string gives one
        /// empty entry and true.
        /// </summary>
        public static bool TryParseToStringArray(this object val, out string[] result)
        {
            switch (val)
            {
                case double _:
                case bool _:
                {
                    result = new[] {val.ToString()};
                    break;
                }

                case string s:
                {
                    // Commas and semicolons both split and each piece is trimmed, so "a; b,c"
                    // gives a, b and c.
                    result = s.Split(new[] {',', ';'}).Select(item => item.Trim()).ToArray();
                    break;
                }

                case object[] array:
                {
                    var list = new List<string>();
                    for (var index = array.GetLowerBound(0); index <= array.GetUpperBound(0); index++)
                    {
                        string item = ItemToString(array[index]);
                        if (item != null) 
                            list.Add(item);
                    }
                    result = list.ToArray();
                    break;
                }

                case object[,] array when array.Rank == 2:
                {
                    result = array.ToEnumerable().Select(item => ItemToString(item)).NoNulls().ToArray();
                    break;
                }

                case IEnumerable<long> enumerable:
                {
                    result = enumerable.Select(l => $"{l}").ToArray();
                    break;
                }

                default:
                {
                    result = new string[0];
                    return false;
                }
            }

            return result.Any(s => s != null);

        }

        public static string ClassName(this string fullName)
        {
            return fullName.Split('.').Last();
        }

        private static IEnumerable<object> ToEnumerable(this object[,] array2D)
        {
            for (var i = array2D.GetLowerBound(0); i <= array2D.GetUpperBound(0); i++)
            for (var j = array2D.GetLowerBound(1); j <= array2D.GetUpperBound(1); j++)
                yield return array2D[i, j];
        }

        public static string Capitalized(this string s)
        {
            return s.Is() ? s.Substring(0, 1).ToUpper() + s.Substring(1) : s;
        }

        public static string[] Split(this string s, string delimeter)
        {
            return s.Split(new[] { delimeter }, StringSplitOptions.None);
        }

        public static bool ContainsInvariant(this string where, string what)
        {
            if (@where.IsNone() || what.IsNone())
                return false;
            return @where.IndexOf(what, StringComparison.InvariantCultureIgnoreCase) != -1;
        }

        /// <summary>
        /// strings is enumerated twice, once to seed the counters and once to yield, so it must be
        /// re-enumerable; repeats get their running count appended, so a, b, a gives a, b, a2.
        /// </summary>
        public static IEnumerable<string> IndexDuplicates(this IEnumerable<string> strings)
        {
            var dict = strings.Distinct(StringComparer.InvariantCultureIgnoreCase).ToDictionaryInvariant(v => v, v => 0);
            foreach (var s in strings) {
                var num = ++dict[s];
                yield return num > 1 ? $"{s}{num}" : s;
            }
        }

        /// <summary>
        /// "42" with 5 gives "00042"; a string longer than totalLength makes the pad count negative
        /// and the string constructor throws.
        /// </summary>
        public static string AddLeadingZeroes(this string s, int totalLength)
        {
            return new string('0', totalLength - s.Length) + s;
        }

        /// <summary>
        /// Only positive hashes are negated, so the result is never positive and int.MinValue
        /// passes through without overflow.
        /// </summary>
        public static int GetHashNegative(this string s)
        {
            if (s.IsNone())
                return 0;
            var hash = s.GetHashCode();
            return hash > 0 ? -hash : hash;
        }

        internal static string ItemToString(object item)
        {
            switch (item)
            {
                case double _:
                case bool _:
                    return item.ToString();
                case string s:
                    return s.Trim();
                default:
                    // Unsupported items become empty strings, not null, so callers keep them as
                    // entries.
                    return string.Empty;
            }
        }

    }

}
