/*
 * Converts loosely typed values, such as boxed numbers, strings, dates and 2D object arrays, into
 * requested base types without throwing for ordinary mismatches. TryParseVal picks a per-type
 * TryParse method by target type, boxes its result and reports success. TryParseEnum calls back
 * into TryParseVal for its integer and string attempts. Nullable and non-nullable targets share
 * one branch, so a value that cannot be read fails for both rather than producing null. The
 * per-type methods can also be called directly as extension methods on object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace System
{
    public static class BaseTypesParser
    {
        /// <summary>
        /// TryParseExact tries these all together with the invariant culture: day-first dotted
        /// dates with or without time, two-digit years, US month-first dates, ISO dates, and the
        /// standard "u" and "s" sortable patterns.
        /// </summary>
        private static readonly string[] _dateFormats =
        {
            "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss", "dd.MM.yyyy h:mm:ss", "dd.MM.yy", "MM/dd/yyyy", "yyyy-MM-dd hh:mm tt",
            "yyyy-MM-dd", "u", "s"
        };

        /// <summary>
        /// The Russian culture that decimal and double text is read with, after points become commas.
        /// </summary>
        private static readonly CultureInfo _russianCulture = CultureInfo.CreateSpecificCulture("ru-RU");

        public static bool TryParseVal<T>(object val, out T result)
        {
            // Stays default(T) on failure; on success the boxed value is unboxed, which also works
            // when T is the nullable form of the boxed type.
            result = default(T);

            var success = TryParseVal(typeof(T), val, out object boxedResult);
            if (success) result = (T)boxedResult;

            return success;
        }

        public static bool TryParseVal(Type t, object val, out object result)
        {
            result = null;
            // Enums are checked first, so an enum target never falls into the integer branch;
            // IsEnumType supplies the type handed on to TryParseEnum.
            if (t.IsEnumType(out var underlyingType))
                return TryParseEnum(underlyingType, val, out result);
            if (t.IsDate())
            {
                DateTime? date;
                if (TryParseDate(val, out date))
                    result = date;
                // result stays null unless parsing succeeded, so result != null serves as the
                // success flag in every branch below.
                return result != null;
            }
            if (t == typeof(short) || t == typeof(short?))
            {
                short sh;
                if (TryParseShort(val, out sh))
                    result = sh;
                return result != null;
            }
            if (t == typeof(int) || t == typeof(int?))
            {
                int i;
                if (TryParseInt(val, out i))
                    result = i;
                return result != null;
            }
            if (t == typeof(long) || t == typeof(long?))
            {
                long l;
                if (TryParseLong(val, out l))
                    result = l;
                return result != null;
            }
            if (t == typeof(string))
            {
                string s;
                if (TryParseString(val, out s))
                    result = s;
                return result != null;
            }
            if (t == typeof(bool) || t == typeof(bool?))
            {
                bool b;
                if (TryParseBool(val, out b))
                    result = b;
                return result != null;
            }
            if (t == typeof(double) || t == typeof(double?))
            {
                double d;
                if (TryParseDouble(val, out d))
                    result = d;
                return result != null;
            }
            if (t == typeof(decimal) || t == typeof(decimal?))
            {
                decimal dec;
                if (TryParseDecimal(val, out dec))
                    result = dec;
                return result != null;
            }

            if (t == typeof(object))
            {
                result = val;
                return true;
            }
            // A null value matches no other target type.
            if (val != null && t.IsAssignableFrom(val.GetType()))
            {
                result = val;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A value counts as missing when it is null, Missing, an empty string, the text "#ERROR",
        /// or an array whose every element is missing, checked recursively. An empty object[] is
        /// missing because All holds when there are no elements. A string of spaces is not missing.
        /// </summary>
        private static bool IsMissing(object val)
        {
            if (val == null)
                return true;
            switch (val)
            {
                case Missing _: return true;
                case string s: return s == "" || s == "#ERROR";
                case object[] arr: return arr.All(o => IsMissing(o));
                case object[,] arr2:
                    if (arr2.Rank == 2)
                    {
                        // Walks the real bounds, so arrays with a lower bound of 1 work. A 2×2
                        // array with one "x" and three nulls keeps one element and is not missing.
                        var flat = new List<object>();
                        for (int rowNo = arr2.GetLowerBound(0); rowNo <= arr2.GetUpperBound(0); rowNo++)
                            for (int colNo = arr2.GetLowerBound(1); colNo <= arr2.GetUpperBound(1); colNo++)
                                if (!IsMissing(arr2[rowNo, colNo]))
                                    flat.Add(arr2[rowNo, colNo]);
                        return !flat.Any();
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Accepts a DateTime as is, a double as an OLE Automation date reduced to its date part,
        /// or a string matched against format when one is given, else against the shared format
        /// list. Any other type fails, as does every missing value.
        /// </summary>
        public static bool TryParseDate(this object val, out DateTime? result, DateTimeStyles styles = DateTimeStyles.RoundtripKind, string format = null)
        {
            result = null;

            if (IsMissing(val))
                return false;

            switch (val)
            {
                case DateTime d:
                    result = d;
                    return true;
                case double dVal:
                    try
                    {
                        // FromOADate throws for values outside its range, and the catch turns that
                        // into failure; .Date drops the fraction of a day, so 45000.75 gives
                        // midnight of day 45000.
                        result = DateTime.FromOADate(dVal).Date;
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                case string _:
                    result = ParseDate();
                    return result.HasValue;
            }

            return false;

            DateTime? ParseDate()
            {
                var formats = format.IsNone() ? _dateFormats : new[] { format! };
                // styles defaults to RoundtripKind, so a string ending in Z comes back with Kind
                // Utc.
                if (DateTime.TryParseExact(val?.ToString(), formats, CultureInfo.InvariantCulture, styles,
                        out var dateTime))
                    return dateTime;
                return null;
            }
        }

        /// <summary>
        /// Дата из текста в одном из известных форматов; null, если текст не является датой.
        /// </summary>
        public static DateTime? TryParseDateTime(this string val)
        {
            return val.TryParseDate(out var result) ? result : null;
        }

        /// <summary>
        /// Numeric sources are cast to short, and a double is truncated toward zero, so 3.9 gives 3
        /// and -3.9 gives -3. Strings go through short.TryParse with the current culture; any other
        /// type, decimal included, fails with 0.
        /// </summary>
        public static bool TryParseShort(this object val, out short result)
        {
            switch (val)
            {
                case short valShort:
                    result = valShort;
                    break;
                case int valInt:
                    result = (short)valInt;
                    break;
                case long valLong:
                    result = (short)valLong;
                    break;
                case double valDouble:
                    result = (short)valDouble;
                    break;
                case string s:
                    {
                        bool success = short.TryParse(s, out var shortVal);
                        result = shortVal;
                        return success;
                    }
                default:
                    result = 0;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Same scheme as TryParseShort, with decimal and enum sources added; double and decimal
        /// truncate toward zero.
        /// </summary>
        public static bool TryParseInt(this object val, out int result)
        {
            switch (val)
            {
                case short valShort:
                    result = valShort;
                    break;
                case int valInt:
                    result = valInt;
                    break;
                case long valLong:
                    result = (int)valLong;
                    break;
                case double valDouble:
                    result = (int)valDouble;
                    break;
                case decimal valDecimal:
                    result = (int)valDecimal;
                    break;
                case string s:
                    {
                        bool success = int.TryParse(s, out var intVal);
                        result = intVal;
                        return success;
                    }
                default:
                    if (val != null && val.GetType().IsEnum)
                        result = (int)val;
                    else
                    {
                        result = 0;
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Also accepts byte, and a single char read as a digit: '7' gives 7 and 'a' fails. Null
        /// fails with 0.
        /// </summary>
        public static bool TryParseLong(this object val, out long result)
        {
            switch (val)
            {
                case null:
                    result = 0L;
                    return false;
                case long valLong:
                    result = valLong;
                    return true;
                case int valInt:
                    result = valInt;
                    return true;
                case short valShort:
                    result = valShort;
                    return true;
                case byte valByte:
                    result = valByte;
                    return true;
                case double valDouble:
                    result = (long)valDouble;
                    return true;
                case string s:
                    return long.TryParse(s, out result);
                case char valChar:
                    return long.TryParse(valChar.ToString(), out result);
                default:
                    result = 0L;
                    return false;
            }
        }

        /// <summary>
        /// Only double, bool, int, decimal and short become text, by ToString under the current
        /// culture, so true becomes "True". Strings are trimmed, and an empty result still counts
        /// as success. Long, DateTime, null and other types fail with an empty string.
        /// </summary>
        public static bool TryParseString(this object val, out string result)
        {
            switch (val)
            {
                case double _:
                case bool _:
                case int _:
                case decimal _:
                case short _:
                    result = val.ToString();
                    break;
                case string s:
                    result = s.Trim();
                    break;
                default:
                    result = string.Empty;
                    return false;
            }
            return true;
        }

        public static bool TryParseDecimal(this object valItem, out decimal result)
        {
            switch (valItem)
            {
                case decimal valDecimal:
                    result = valDecimal;
                    return true;
                case double valDouble:
                    result = Convert.ToDecimal(valDouble);
                    return true;
                case int valInt:
                    result = Convert.ToDecimal(valInt);
                    return true;
                case long valLong:
                    result = Convert.ToDecimal(valLong);
                    return true;
                case short valShort:
                    result = Convert.ToDecimal(valShort);
                    return true;
                case string s:
                    {
                        // Points become commas so that "1.5" and "1,5" both parse under the
                        // Russian culture.
                        // No thousands separators or exponent are accepted.
                        const NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;
                        // "1.5" becomes "1,5" and reads as 1.5, and "-2,75" reads as -2.75.
                        bool success = decimal.TryParse(s.Replace(".", ","), style, _russianCulture, out var valDecimal);
                        result = valDecimal;
                        return success;
                    }
                default:
                    result = default(decimal);
                    return false;
            }
        }

        /// <summary>
        /// A string holding an integer maps by zero or non-zero: "0" gives false and "2" gives
        /// true. Otherwise the string must match the true or false text by EqualsInvariant;
        /// anything else returns false with result false.
        /// </summary>
        public static bool TryParseBool(this object val, out bool result)
        {
            result = false;
            switch (val)
            {
                case bool valBool:
                    result = valBool;
                    return true;
                case string s:
                    {
                        if (int.TryParse(s, out var intVal))
                        {
                            result = intVal != 0;
                            return true;
                        }
                        if (s.EqualsInvariant(bool.TrueString))
                        {
                            result = true;
                            return true;
                        }
                        return s.EqualsInvariant(bool.FalseString);
                    }
            }

            // Types that IsNumeric accepts go through Convert.ToInt32, which rounds to the nearest
            // even number, so 0.4 and 0.5 give false and 0.6 gives true.
            if (val == null || !val.GetType().IsNumeric())
                return false;
            result = Convert.ToInt32(val) != 0;
            return true;
        }

        public static bool TryParseDouble(this object val, out double result)
        {
            result = 0;
            switch (val)
            {
                case double valDouble:
                    result = valDouble;
                    return true;
                // The first attempt turns points into commas and allows a sign, an exponent,
                // surrounding spaces and group separators, so "2.5", "2,5" and "3e2" all succeed.
                case string s:
                    {

                        // The comma replacement is read with the Russian culture.
                        if (double.TryParse(s.Replace('.', ','), NumberStyles.Float | NumberStyles.AllowThousands,
                                _russianCulture, out result))
                        {
                            return true;
                        }
                        // Only when the first attempt fails is the original text read again, with
                        // a fresh NumberFormatInfo whose defaults use a point as the decimal
                        // separator; this attempt allows only a decimal point.
                        return (double.TryParse(s, NumberStyles.AllowDecimalPoint, new NumberFormatInfo
                        {
                            CurrencyDecimalSeparator = "."
                        }, out result));
                    }

                default:
                    try
                    {
                        result = Convert.ToDouble(val);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }

            }
        }

        /// <summary>
        /// Tries, in order: an enum value of exactly type t; an integer from TryParseVal, so
        /// numeric strings like "2" are read as values, not names; null for a nullable t; and last
        /// a string matched by name, ignoring case, or failing that by description.
        /// </summary>
        public static bool TryParseEnum(this Type t, object val, out object result)
        {
            result = null;

            var argType = val?.GetType();
            if (argType != null && argType.IsEnum)
            {
                if (argType != t)
                    return false;

                result = Enum.ToObject(t, val);
                return true;
            }

            var underlyingType = Nullable.GetUnderlyingType(t) ?? t;

            if (TryParseVal(val, out int valInt))
            {
                result = Enum.ToObject(underlyingType, valInt);

                // For a [Flags] enum, any value below twice the largest member is accepted: with
                // members 1, 2 and 4 the limit is 8, so 7 passes and 8 fails. Other enums need a
                // defined value. Cast<int> requires int as the underlying type.
                bool special = t.GetCustomAttributes(typeof(FlagsAttribute), false).Any();

                int maxVal = Enum.GetValues(underlyingType).Cast<int>().Max();
                return special
                    ? maxVal * 2 > (int)result
                    : Enum.IsDefined(underlyingType, valInt);
            }

            if (val == null && t.IsNullableType())
                return true;

            bool success;
            if (TryParseVal(val, out string sVal))
            {
                // A blank string, as judged by IsNone, is a success with a null result only for
                // nullable targets.
                if (sVal.IsNone())
                    return t.IsNullableType();

                try
                {
                    underlyingType.IsEnumType(out var eType);
                    result = Enum.Parse(eType, sVal, true);
                    success = Enum.IsDefined(eType, result);
                }
                catch
                {
                    // No match by name or description throws, naming the expected values.
                    var enumVal = underlyingType.GetEnumItems().FirstOrDefault(v => v.Descr.EqualsInvariant(sVal))
                                  ?? throw new ArgumentException(
                                      $"Значение {sVal} некорректно, ожидается {string.Join(", ", Enum.GetNames(t))}");
                    result = enumVal.Value;
                    success = true;
                }
            }
            else
            {
                return false;
            }
            return success;
        }
    }
}
