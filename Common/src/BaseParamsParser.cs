/*
 * Turns raw Excel worksheet-function arguments into typed .NET values, and builds the text of
 * argument error messages. Inputs can be COM ranges, ExcelReference objects, missing or empty
 * markers, 1-D and 2-D arrays, delimited text or JSON. TryParse(Type, ...) does the central
 * dispatch: it unwraps ranges and references and stops on missing or error values. It then routes
 * to JSON, TypedId, filter, enum, nullable, array or scalar parsing, and several of these call
 * TryParse again for each element. ParseArguments and TryCreateRequest both pass each argument
 * through the private TryAssign, which applies optional defaults, checks AcceptableValues and
 * records failures. The last members find the calling worksheet through the Excel C API and
 * measure its used ranges.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ExcelDna.Integration;
using Newtonsoft.Json;
using NetOffice;
using NetOffice.ExcelApi;
using RennoTra.Models;

#endregion

namespace Common
{
    public static class BaseParamsParser
    {
        public const string AllItems = "*";
        public const string ExistingItems = "#";

        /// <summary>
        /// Returns true for null, Excel-DNA's missing and empty markers, Reflection's Missing, an
        /// empty string, the literal text "#ERROR", a reference whose cell value is missing, and
        /// arrays whose every element is missing. All() on a zero-length object[] yields true, so
        /// an empty 1-D array also counts as missing. Numbers, booleans and ExcelError values count
        /// as present.
        /// </summary>
        public static bool IsMissing(this object val)
        {
            if (val == null)
                return true;
            switch (val)
            {
                case ExcelMissing _:
                case ExcelEmpty _:
                case Missing _:
                    return true;
                case string errorString:
                    return errorString == "" || errorString == "#ERROR";
                case ExcelReference reference:
                    // GetValue reads the referenced cells; a multi-cell reference yields an
                    // object[,] that this same method then handles in the 2-D case.
                    return IsMissing(reference.GetValue());
                case object[] array:
                    return array.All(o => IsMissing(o));
                case object[,] obj:
                {
                    if (obj.Rank == 2)
                    {
                        // Gathers the cells that are not missing and reports missing only when
                        // none remain. For example, a 2x2 block whose only filled cell holds 5 is
                        // not missing, while a 0x0 array is.
                        var items = new List<object>();

                        for (int i = obj.GetLowerBound(0); i <= obj.GetUpperBound(0); i++)
                        for (int j = obj.GetLowerBound(1); j <= obj.GetUpperBound(1); j++)
                        {
                            var o = obj[i, j];
                            if (IsMissing(o))
                                continue;
                            items.Add(o);
                        }

                        return !items.Any();
                    }

                    break;
                }
            }

            // Every other value, including zero, false and Excel error values, is treated as
            // supplied.
            return false;
        }
        
        /// <summary>
        /// A failed parse gives back the caller's fallback instead of throwing.
        /// </summary>
        public static object ParseType(this Type t, object val, object missingValue = null)
        {
            return t.TryParse(val, out object res) ? res : missingValue;
        }
        
        /// <summary>
        /// The checks run in a fixed order: exact type match, then COM range, then reference
        /// unwrapping, then the missing or error stop, then format-specific parsers, and finally
        /// the scalar or array fallback. Moving a check changes which parser sees a value first.
        /// keepNulls is forwarded only to the TypedId array parser.
        /// </summary>
        public static bool TryParse(this Type t, object val, out object result, bool keepNulls = false)
        {
            result = null;
            
            //Уже нужный тип
            if (val != null && val.GetType() == t)
            {
                // A DateTime with Utc or Local kind is rebuilt from the same ticks with
                // Unspecified kind, so 10:00 UTC becomes 10:00 with no offset shift and no
                // time-zone conversion.
                result = t == typeof(DateTime) ? ((DateTime) val).SetUnspecifiedIfNot() : val;
                return true;
            }

            //Преобразуем Range в значение        
            if (TryComRange(ref val) && t == typeof(object[,]))
            {
                // Only an object[,] target takes the range contents directly. For any other
                // target, val now holds the range's value, and parsing continues with it.
                result = val;
                return true;
            }

            //Преобразуем  ExcelReference в значение 
            if (!TryReference(ref val))
                return false;
            // Missing and error inputs end parsing here. result is still null at this point, so
            // the method returns false and callers fall back to their defaults.
            if (IsMissing(val) || IsError(val))
                return result != null;

            //Десериализуем 
            if (t.IsModelClass() && val is string json && TryDeserialize(t, json, out result))
                return true;
            //Не зная, чем обусловлено, что типом входного параметра был object, приходится преобразовывать массивы не с нулевой базой
            if (val.GetType().Name == "Object[*]")
                val = ConvertNonZeroBasedArray(val).ToArray();

            //Существующие классы и типы
            if (t == typeof(TypedId))
                return TryParseTypedId(val, out result);
            // Array and IEnumerable targets of TypedId share one parser, and that parser is the
            // only one that honours keepNulls.
            if (t == typeof(TypedId[]) || t == typeof(IEnumerable<TypedId>))
                return TryParseTypedIdArray(val, out result, keepNulls);

            // The `as string` cast hands null to the line-based parser for any input that is not
            // text.
            if (t == typeof(FilterItem[]) || t == typeof(IEnumerable<FilterItem>))
                return TryParseFilterItemArray(val as string, out result);

            // Parsing of filter expressions is delegated; input that is not text reaches it as
            // null.
            if (t == typeof(FilterExpr))
                return FilterExprHelper.TryParseFilterExpr(val as string, out result);
            

            //Enum-ы
            if (t.IsEnumType(out Type enumType) || t.IsArray && t.GetElementType().IsEnum)
            {
                // A single enum is parsed through the type reported by IsEnumType. For an enum
                // array, the element values are parsed first and then copied into a real typed
                // array, such as a Color[], rather than left as object[].
                if (!t.IsArray)
                    return enumType.TryParseEnum(val, out result);

                if (!TryParseEnumArray(t.GetElementType(), val, out var enumResult))
                    return false;

                result = ToTArray(t.GetElementType(), enumResult);
                return true;
            }

            //Нулабл
            var nullable = Nullable.GetUnderlyingType(t);
            // For a Nullable<T> target the underlying type is parsed. The boxed result, for
            // example an int, fits both int and int?.
            if (nullable != null)
                return nullable.TryParse(val, out result);

            //Остальные классы
            return t.IsArray || t.IsIEnumerable() ? TryParseArray(t, val, out result) : TryParseVal(t, val, out result);
        }

        /// <summary>
        /// TryEnum returns false for types that are not enums, so those go on to the general path.
        /// An enum that TryEnum cannot parse also falls through and is tried once more by TryParse.
        /// </summary>
        public static bool TryParse<T>(this object val, out T result)
        {
            if (TryEnum<T>(val, out result))
                return true;

            bool b = TryParse(typeof(T), val, out var objRes);
            if (b)
                result = (T) objRes;
            return b;
        }

        /// <summary>
        /// A null dictionary or an absent key gives defaultValue. A present key is parsed by
        /// Parse&lt;T&gt;(object), which also returns defaultValue when parsing fails.
        /// </summary>
        public static T Parse<T>(this Dictionary<string, object> dict, string key, T defaultValue = default)
        {
            return dict == null 
                ? defaultValue 
                : !dict.TryGetValue(key, out object value) 
                    ? defaultValue 
                    : Parse(value, defaultValue);
        }

        /// <summary>
        /// Unlike Parse, this throws an ArgumentException when a key is present but its value
        /// cannot be parsed to T. An absent key leaves parsed at defaultValue.
        /// </summary>
        public static void EnsureValid<T>(this Dictionary<string, object> dict, string key, out T parsed, T defaultValue = default)
        {
            parsed = defaultValue;
            if (dict == null || !dict.TryGetValue(key, out object value))
            {
                return;
            }

            // For a nullable T, a stored null is accepted and keeps the default. Without this
            // check, null would reach TryParse, be treated as missing, return false and throw.
            if (Nullable.GetUnderlyingType(typeof(T)) != null && value == null)
            {
                return;
            }
            
            if (!TryParse(value, out parsed))
                throw new ArgumentException(
                    InvalidArgument(value, key.ToString(), typeof(T))
                );
        }

        /// <summary>
        /// missingValue is passed to TryEnum as well, so a failed single-enum parse and a failed
        /// general parse both end in the same fallback.
        /// </summary>
        public static T Parse<T>(this object val, T missingValue = default)
        {
            if (TryEnum(val, out T res, missingValue))
                return res;

            return TryParse(typeof(T), val, out object result)
                ? (T) result
                : missingValue;
        }

        /// <summary>
        /// Each scalar branch calls an extension TryParseX and judges success by whether result was
        /// set. Nullable and plain forms share a branch because the boxed value is identical. This
        /// method is reached only after TryParse has rejected missing values, so val is never null
        /// here.
        /// </summary>
        private static bool TryParseVal(Type t, object val, out object result)
        {
            //Значения        
            result = null;
            // The date branch is chosen whenever IsDate holds for the target type.
            if (t.IsDate())
            {
                if (TryParseDate(val, out DateTime? val2))
                    result = val2;
                return result != null;
            }

            if (t == typeof(short) || t == typeof(short?))
            {
                if (val.TryParseShort(out var val3))
                    result = val3;
                return result != null;
            }

            if (t == typeof(int) || t == typeof(int?))
            {
                if (val.TryParseInt(out var val4))
                    result = val4;
                return result != null;
            }

            if (t == typeof(long) || t == typeof(long?))
            {
                if (val.TryParseLong(out var val5))
                    result = val5;
                return result != null;
            }

            if (t == typeof(string))
            {
                if (val.TryParseString(out var val6))
                    result = val6;
                return result != null;
            }

            if (t == typeof(bool) || t == typeof(bool?))
            {
                if (val.TryParseBool(out var val7))
                    result = val7;
                return result != null;
            }

            if (t == typeof(double) || t == typeof(double?))
            {
                if (val.TryParseDouble(out var val8))
                    result = val8;
                return result != null;
            }

            if (t == typeof(decimal) || t == typeof(decimal?))
            {
                if (val.TryParseDecimal(out var val9))
                    result = val9;
                return result != null;
            }

            // An object target takes the unwrapped value unchanged.
            if (t == typeof(object))
            {
                result = val;
                return true;
            }
            

            // This is the last resort for types without a branch: an instance already assignable
            // to the target, such as an int for an IComparable target, is passed through
            // unchanged.
            if (t.IsAssignableFrom(val.GetType()))
            {
                result = val;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Targets of string arrays or string enumerables are handled first. Otherwise the input's
        /// shape decides. A delimited string can become an object[,] or a typed array. A 1-D array
        /// is parsed element by element, and a 2-D array is flattened row by row. Any element that
        /// fails makes the whole conversion fail.
        /// </summary>
        private static bool TryParseArray(Type t, object val, out object result)
        {
            result = null;
            // GetTypeOfEnumerableElement lets IEnumerable<string> targets share the string-array
            // path with string[].
            if (t == typeof(string[]) || t.GetTypeOfEnumerableElement() == typeof(string))
            {
                if (TryParseStringArray(val, out var val2))
                    result = val2;
                return result != null;
            }

            switch (val)
            {
                // Example: "a,b\r\nc" has rows "a,b" and "c" and column delimiter ",". It becomes
                // a 2x2 array {{"a","b"},{"c",null}}, with the short row padded by null.
                case string value when t == typeof(object[,]):
                    result = ParseTo2dArray(value);
                    return true;
                // This case applies when the string converts to a string array; each item is then
                // parsed as the element type.
                case string value when TryParseStringArray(value, out var array):
                {
                    var list = new List<object>();
                    foreach (string item in array)
                    {
                        if (t.GetElementType().TryParse(item, out object val2))
                            list.Add(val2);
                        else
                            return false;
                    }

                    result = ToTArray(t, list.ToArray());
                    // An empty list still stores an empty typed array in result but reports false.
                    return list.Any();
                }
                case string value:
                    return t.TryParse(value, out var val3) && (result = ToTArray(t, new object[]
                    {
                        val3
                    })) != null;
                // Any rank-1 array arrives here, including arrays that were earlier copied out of
                // a non-zero-based form. One element that does not parse gives false, with result
                // still null.
                case Array array when array.Rank == 1:
                {
                    var list2 = new List<object>();
                    var elementType = t.GetElementType();
                    foreach (object val5 in array)
                    {
                        if (elementType.TryParse(val5, out object val4))
                            list2.Add(val4);
                        else
                            return false;
                    }

                    result = ToTArray(t, list2.ToArray());
                    return list2.Any();
                }
                // A 2-D input is flattened in row-major order, so {{a,b},{c,d}} becomes [a,b,c,d].
                // An object[,] target keeps the matrix as it is.
                case object[,] matrix:
                {
                    if (t == typeof(object[,]))
                    {
                        result = matrix;
                        return true;
                    }

                    var list3 = new List<object>();
                    var elementType2 = t.GetElementType();
                    for (int i = matrix.GetLowerBound(0); i <= matrix.GetUpperBound(0); i++)
                    for (int j = matrix.GetLowerBound(1); j <= matrix.GetUpperBound(1); j++)
                    {
                        if (elementType2.TryParse(matrix[i, j], out var val6))
                            list3.Add(val6);
                        else
                            return false;
                    }

                    result = ToTArray(t, list3.ToArray());
                    return list3.Any();
                }
            }

            return false;
        }


        /// <summary>
        /// Выполнить парсинг аргумента в строковом или числовом выражении 
        /// </summary>
        private static bool TryEnum<T>(object val, out T result, T missingValue = default)
        {
            result = default;
            // Enum parsing needs cell values rather than COM objects. The reassignment changes
            // only this method's copy of val.
            TryComRange(ref val);
            Type t = typeof(T);
            // Types that are neither enums nor enum arrays return false with result at default, so
            // the caller uses its general path instead.
            if (!t.IsEnumType(out Type enumType) && !(t.IsArray && t.GetElementType().IsEnum))
                return false;

            if (t.IsArray)
            {
                if (!TryParseEnumArray(t.GetElementType(), val, out var enumResult))
                    return false;

                // ToTArray takes the element type from the array type, so the result casts to T,
                // for example a Color[].
                result = (T) ToTArray(t, enumResult);
            }
            else
            {
                if (!t.TryParseEnum(val, out object objectResult))
                {
                    // missingValue is applied only when a single enum value fails. A failed enum
                    // array leaves result at default.
                    result = missingValue;
                    return false;
                }

                result = (T) objectResult;
            }

            return true;
        }

        /// <summary>
        /// Copies boxed items into an array whose element type is taken from t, or is t itself when
        /// t is not an array. Array.SetValue does the unboxing, so an item that does not fit the
        /// element type throws.
        /// </summary>
        private static object ToTArray(Type t, object[] enumResult)
        {
            var res = Array.CreateInstance(t.GetElementType() ?? t, enumResult.Length);
            for (int i = 0; i < enumResult.Length; i++)
                res.SetValue(enumResult[i], i);
            return res;
        }

        /// <summary>
        /// Fixes RoundtripKind with no format string for the internal callers that only need a
        /// yes-or-no date parse.
        /// </summary>
        private static bool TryParseDate(object val, out DateTime? result)
        {
            return TryParseDate(val, out result, DateTimeStyles.RoundtripKind);
        }

        /// <summary>
        /// Missing values fail before any unwrapping. A reference that cannot be read also fails.
        /// Otherwise references and COM ranges are reduced to values and handed to the object
        /// extension TryParseDate with the given styles and format.
        /// </summary>
        public static bool TryParseDate(object val, out DateTime? result, DateTimeStyles styles = DateTimeStyles.RoundtripKind, string format = null)
        {
            result = null;
            if (IsMissing(val))
                return false;
            if (!TryReference(ref val))
                return false;
            TryComRange(ref val);
            return val.TryParseDate(out result, styles, format);
        }

        /// <summary>
        /// The ticks are kept, so the wall-clock time stays the same and only the Kind label
        /// changes.
        /// </summary>
        private static DateTime? SetUnspecifiedIfNot(this DateTime kindUnspecified)
            => kindUnspecified.Kind == DateTimeKind.Unspecified
                ? kindUnspecified
                : new DateTime(kindUnspecified.Ticks, DateTimeKind.Unspecified);


        /// <summary>
        /// On missing input result is an empty array rather than null, so callers can enumerate it
        /// even after a false return.
        /// </summary>
        public static bool TryParseStringArray(object val, out string[] result)
        {
            if (IsMissing(val))
            {
                result = new string[0];
                return false;
            }

            return val.TryParseToStringArray(out result);
        }
 
        /// <summary>
        /// Проверка параметра на тип Range
        /// </summary>
        private static bool TryComRange(ref object val)
        {
            // Cases run in order. A NetOffice Range gives up its Value. null and ordinary .NET
            // objects are left alone and return false. Any remaining object whose runtime type
            // name is __ComObject is wrapped as a NetOffice Range and its Value is read.
            switch (val)
            {
                case Range range:
                    val = range.Value;
                    return true;
                case null:
                    return false;
                case object comObject when comObject.GetType().Name != "__ComObject":
                    return false;
                default:
                    val = new Range(new COMObject(val)).Value;
                    return true;
            }
        }

        /// <summary>
        /// Integer codes are tried before names, so {1, 2} maps by number and {"Red", "Blue"} by
        /// name. If the input parses as int[] but one number has no matching enum member, the
        /// method returns false without trying names.
        /// </summary>
        private static bool TryParseEnumArray(Type type, object value, out object[] result)
        {
            result = null;
            if (TryParse(value, out int[] intValues))
            {
                (bool parsed, object[] enums) = ParseObjectsToEnums(type, intValues.Cast<object>());
                result = enums;
                return parsed;
            }

            if (TryParse(value, out string[] strValues))
            {
                (bool parsed, object[] enums) = ParseObjectsToEnums(type, strValues);
                result = enums;
                return parsed;
            }
            return false;
        }

        /// <summary>
        /// All or nothing: one value that does not convert discards the whole list and returns
        /// (false, null).
        /// </summary>
        private static (bool, object[]) ParseObjectsToEnums(Type type, IEnumerable<object> objects)
        {
            var enumResult = new List<object>();
            foreach (var o in objects)
            {
                if (!type.TryParseEnum(o, out object objectResult))
                    return (false, null);

                enumResult.Add(objectResult);
            }
            return (true, enumResult.ToArray());
        }

        /// <summary>
        /// An ExcelReference is replaced by its cell value. A raw COM object is read through
        /// late-bound Value and kept as it is when Value is null. An exception on that read returns
        /// false. null matches no case and yields true.
        /// </summary>
        private static bool TryReference(ref object val)
        {
            bool ret = true;
            switch (val)
            {
                
                case ExcelReference reference:
                    val = reference.GetValue();
                    break;
                case object obj:
                    if (obj?.GetType().Name == "__ComObject")
                    {
                        dynamic range = obj;
                        try
                        {
                            object value = range.Value;
                            if (value != null)
                                val = value;
                        }
                        catch { ret = false; }
                    }
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Проверка параметра на тип ошибка
        /// </summary>
        private static bool IsError(object val)
        {
            // Catches both an error value passed directly and a reference whose cell holds an
            // error.
            return val is ExcelError || (val is ExcelReference reference && reference.GetValue() is ExcelError);
        }

        /// <summary>
        /// Parses as a list and keeps the first entry, so "A,B" gives the TypedId for A. keepNulls
        /// is false here, so entries the NoNulls filters drop are removed first.
        /// </summary>
        private static bool TryParseTypedId(object val, out object result)
        {
            bool success = TryParseTypedIdArray(val, out object arr);
            result = success ? ((TypedId[]) arr).FirstOrDefault() : default(TypedId);
            return success;
        }
        
        /// <summary>
        /// keepNulls is true here, so entries are kept even when their Id is null. The result is
        /// null when nothing was produced.
        /// </summary>
        public static TypedId[] ParseTypedIds(object val)
        {
            TryReference(ref val);
            return TryParseTypedIdArray(val, out object ids, true) ? (TypedId[])ids : null;
        }
        
        
        /// <summary>
        /// Преобразование в массив TypedId. Входное значение записывается в свойство Id
        /// </summary>
        private static bool TryParseTypedIdArray(object val, out object result, bool keepNulls = false)
        {
            // Unless keepNulls is set, the sequence is filtered by NoNulls on the entries and then
            // on their Id. A null sequence from ConstructTypedIdArray falls to the HasAny check.
            IEnumerable<TypedId?> ret = ConstructTypedIdArray(val);
            var everything = keepNulls ? ret : ret?.NoNulls().NoNulls(v => v.Value.Id);
            result = everything.HasAny() ? everything.Select(v => v.Value).ToArray() : null;
            return everything.HasAny();
        }

        /// <summary>
        /// Any other non-null value, such as a double, is turned into text and parsed as a
        /// one-element array with a comma delimiter. null yields a null sequence.
        /// </summary>
        private static IEnumerable<TypedId?> ConstructTypedIdArray(object val)
        {
            switch (val)
            {
                case object[,] array:
                    return ParseTypedIdArray(array);
                case object[] array:
                    return ParseTypedIdArray(array);
                case int[] array:
                    return ParseTypedIdArray(array.Cast<object>().ToArray());
                case string value:
                    return ParseTypedIdArray(value);
            }

            return val == null ? null : ParseTypedIdArray(new object[] {val.ToString()});
        }

        /// <summary>
        /// Выполняет парсинг двухмерного массива в массив TypedId[] 
        /// </summary>
        internal static IEnumerable<TypedId?> ParseTypedIdArray(object[,] array)
        {
            // Bounds counted from 0, so a macro's 1-based array is read as the 0-based one.
            int toRow = array.GetUpperBound(0) - array.GetLowerBound(0);
            // toRow and toCol are row and column counts minus one.
            int toCol = array.GetUpperBound(1) - array.GetLowerBound(1);

            // onlyIds is true for a single row with more than two columns, or for a one-column
            // range; then no name column is read.
            bool onlyIds = toRow == 0 && toCol > 1 || toCol == 0;
            
            // The horizontal layout needs at least three columns and more columns than rows. A 2x3
            // block reads ids from row 1 and names from row 2. A 1x3 block reads ids only. A 3x2
            // block is vertical, with ids in column 1 and names in column 2. A 1x2 block gives one
            // id with its name. A 3x4 block reads rows 1 and 2 and ignores row 3.
            return toCol > toRow && toCol > 1
                ? ConstructHorizontal()
                : ConstructVertical();

            //строим массив[[Id],[Name]]
            string GetTypeName(object typeId) => !onlyIds && !IsMissing(typeId) ? typeId.ToString() : null;

            List<TypedId?> ConstructVertical()
            {
                var res = new List<TypedId?>();
                int col = array.GetLowerBound(1);
                for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                {
                    // A missing cell still adds an entry with a null id, so positions stay aligned
                    // with the range; the later NoNulls filtering decides whether it survives.
                    var id = IsMissing(array[i, col]) ? null : array[i, col].ToString();
                    string name = onlyIds ? null : GetTypeName(array[i, col + 1]);

                    res.Add(new TypedId(id.NormalizeSpaces(), name));
                }
                return res;
            }

            List<TypedId?> ConstructHorizontal()
            {
                var res = new List<TypedId?>();
                int row = array.GetLowerBound(0);
                for (int i = array.GetLowerBound(1); i <= array.GetUpperBound(1); i++)
                {
                    var id = IsMissing(array[row, i]) ? null : array[row, i].ToString();
                    string name = onlyIds ? null : GetTypeName(array[row + 1, i]);

                    res.Add(new TypedId(id.NormalizeSpaces(), name));
                }
                return res;
            }
        }
        /// <summary>
        /// Выполняет парсинг массива в массив TypedId[] 
        /// </summary>
        internal static IEnumerable<TypedId?> ParseTypedIdArray(object[] array)
        {
            // Each element is split on a comma into id and name, and null elements stay as null
            // entries.
            return array.Select(typeId => typeId?.IdToTypedId(","));
        }

        /// <summary>
        /// Выполняет парсинг строки в массив TypedId[] 
        /// </summary>
        internal static IEnumerable<TypedId?> ParseTypedIdArray(string value)
        {
            // Example: "A:Name1\r\nB:Name2" splits into two rows. The column delimiter is ":",
            // taken from the first row that holds tab, comma or colon, so the result is (A, Name1)
            // and (B, Name2).
            string rowDelim = GetRowDelim(value);
            //если строка одна
            if (rowDelim == null)
                return ParseOneRow(value);

            string[] rows = value.Split(rowDelim);
            string colDelim = GetColDelim(rows);
            return rows.Select(typeId => typeId.IdToTypedId(colDelim));
        }

        internal static IEnumerable<TypedId?> ParseOneRow(string value)
        {
            // The colon is checked before the comma. "A:x,y" becomes one id A with the name "x,y",
            // and only the first two colon parts are kept. "A,B,C" becomes three ids without
            // names. Text with neither delimiter becomes a single id.
            var delim = GetDelimiter(value, ":", ",");
            if (delim == null)
                return new TypedId?[] {new TypedId(value)};
            var split = value.Split(delim);
            return delim == ":"
                ? new TypedId?[]
                    {new TypedId(split[0].NormalizeSpaces(), split[1])}
                : split.Select<string, TypedId?>(id => new TypedId(id.NormalizeSpaces()));
        }

        internal static TypedId? IdToTypedId(this object typeId, string delimiter)
        {
            // The text is trimmed before splitting, and parts after the second are ignored. For "X
            // , Y" with ",", the id is "X " passed through NormalizeSpaces and the name is the
            // trimmed "Y".
            var pair = typeId.ToString().Trim().Split(delimiter);
            return new TypedId(pair[0].NormalizeSpaces(), pair.Length > 1 ? pair[1].Trim() : null);
        }


        /// <summary>
        /// Each "\r\n" line is read as "Field Condition value...". The parts split on spaces, and
        /// the rest is joined back with single spaces. For example, "Price Greater 100" gives
        /// FieldName Price, Condition Greater and Value "100". Malformed lines throw
        /// ArgumentException rather than returning false. An unknown condition word parses to the
        /// enum default, because Parse&lt;T&gt; does not throw.
        /// </summary>
        [Obsolete("Переходим на FilterExpr")]
        private static bool TryParseFilterItemArray(string val, out object result)
        {
            result = val.Split("\r\n").Select(item =>
                {
                    var parts = item.Trim().Split(new[] {" "}, StringSplitOptions.RemoveEmptyEntries);
                    var message = $"Блок фильтра \"{item.Trim()}\" некорректный.";
                    if (parts.Length < 2)
                        throw new ArgumentException($"{message} Блок должен состоять как минимум из наименования поля и условия, разделенных пробелом");

                    var fieldName = parts[0];
                    var condition = Parse<FilterConditions>(parts[1]);
                    var value = parts.Skip(2).Join(" ");

                    if ((condition == FilterConditions.IsNull || condition == FilterConditions.NotNull) 
                        && value != null)
                        throw new ArgumentException($"{message} Блок с условием IsNull или NotNull должен состоять из 2х частей");
                    
                    // Ordering conditions require a third part that parses either as a decimal or
                    // as a date.
                    if (condition == FilterConditions.Less
                        || condition == FilterConditions.Greater
                        || condition == FilterConditions.LessOrEqual
                        || condition == FilterConditions.GreaterOrEqual)
                    {
                        var isNumber = value.TryParseDecimal(out decimal num);
                        var isDate = TryParseDate(value, out DateTime? date);
                        
                        if (!isNumber && !isDate)
                            throw new ArgumentException(
                                $"{message} В блоке с условием Less/Greater/LessEqual/GreaterEqual в третьей части должно быть число или дата");
                    }

                    return new FilterItem {FieldName = fieldName, Condition = condition, Value = value};
                }
            ).ToArray();
            return true;
        }
        

        /// <summary>
        /// With a row delimiter but no column delimiter, the whole original string becomes a single
        /// 1x1 cell. For example, "a\r\nb" yields {{"a\r\nb"}}, not two rows.
        /// </summary>
        private static object[,] ParseTo2dArray(string value)
        {
            var rowDelim = GetRowDelim(value);
            string[] rows = rowDelim.IsNone() ? new [] {value} : value.Split(rowDelim);
            var colDelim = GetColDelim(rows);
            if (colDelim.IsNone())
                return new object[,] {{value}};
            string[][] cells = rows.Select(r => r.Split(colDelim)).ToArray();
            int maxLength = cells.Max(v => v.Length);
            var res = new object[rows.Length, maxLength];
            for (int i = 0; i < rows.Length; i++)
            for (int j = 0; j < maxLength; j++)
                res[i, j] = j < cells[i].Length ? cells[i][j] : null;
            return res;
        }

        /// <summary>
        /// "\r\n" is checked before "\n" so Windows line breaks leave no stray "\r". Text that
        /// holds both ";" and "\n" is split on ";".
        /// </summary>
        private static string GetRowDelim(string value) => GetDelimiter(value, "\r\n", ";", "\n");

        /// <summary>
        /// The first row that holds any column delimiter decides for all rows. Within that row, tab
        /// beats comma and comma beats colon. For rows ["x", "a\tb,c"], tab is used.
        /// </summary>
        private static string GetColDelim(string[] rows)
        {
            for (int i = 0; i < rows.Length; i++)
            {
                var colDelim = GetDelimiter(rows[i], "\t", ",", ":");
                if (colDelim.Is())
                    return colDelim;
            }

            return null;
        }

        /// <summary>
        /// Delimiters are tried in list order, not by their position in the text. So "a,b:c"
        /// checked with (":", ",") yields ":".
        /// </summary>
        private static string GetDelimiter(string value, params string[] delim)
        {
            if (value == null)
                return null;
            for (int i = 0; i < delim.Length; i++)
            {
                if (value.Contains(delim[i]))
                    return delim[i];
            }

            return null;
        }

        /// <summary>
        /// Only such targets try JSON, and only when the value is a string. Strings, arrays and
        /// collections never reach the deserializer.
        /// </summary>
        private static bool IsModelClass(this Type t)
        {
            return t != typeof(string)
                   && t.IsClass
                   && !t.IsArray
                   && !t.IsIEnumerable();
        }

        /// <summary>
        /// Any exception during deserialization becomes false. Json.NET returns null for the JSON
        /// text "null", which here counts as success with a null result.
        /// </summary>
        private static bool TryDeserialize(this Type t, string json, out object result)
        {
            result = null;
            try
            {
                result = JsonConvert.DeserializeObject(json, t);
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Enumerating a System.Array visits elements in storage order whatever its lower bounds
        /// are. A 1-D array starting at index 1 therefore becomes an ordinary zero-based sequence.
        /// </summary>
        private static IEnumerable<object> ConvertNonZeroBasedArray(object array)
        {
            foreach (var val in (Array) array)
                yield return val;
        }

        #region InvalidArgument

        /// <summary>
        /// The argument's own AcceptableType takes priority, and the type parameter is used only
        /// when it is null. The acceptable values are converted to text for the message.
        /// </summary>
        public static string InvalidArgument(CallInfo.Argument argument, Type type = null)
        {
            return InvalidArgument(
                argument.CallValue,
                argument.HelpName,
                argument.AcceptableType ?? type,
                argument.AcceptableValues?.Select(v => v.ToString()));
        }

        /// <summary>
        /// The message differs depending on whether IsNone holds for the id: it either names the
        /// missing instrument code or reports that none was given.
        /// </summary>
        public static string InvalidInstrumentId(string id)
        {
            return !id.IsNone() ? $"Инструмент с кодом \"{id}\" не найден" : "Не задан код инструмента";
        }
        
        public static string InvalidInstrumentType(string id)
        {
            return $"Инструмент с кодом \"{id}\" не поддерживается";
        }
        public static string NotFoundInstrumentId(IEnumerable<string> ids)
        {
            return $"Следующие инструменты не найдены: {string.Join(", ", ids)}";
        }
        public static string NotFoundCompanyId(IEnumerable<string> ids)
        {
            return $"Следующие организации не найдены: {string.Join(", ", ids)}";
        }
        public static string Intersection()
        {
            return "Аргумент формулы ссылается на ячейку в области вывода результатов.";
        }
        public static string GenericMessage(string errText)
        {
            return errText ?? "";
        }

        private static string InvalidArgument(string argument, IEnumerable<object> incorrect, IEnumerable<object> acceptable)
        {
            string incorrectValues = string.Join(", ", incorrect);
            string acceptableValues = string.Join(", ", acceptable);
            
            return $"Аргумент \"{argument}\" содержит массив с неверными значениями: {incorrectValues}. Массив может содержать значения: {acceptableValues}";
        }

        /// <summary>
        /// This overload names the argument by LogName. The public overloads receive the name from
        /// their callers, which pass HelpName.
        /// </summary>
        private static string InvalidArgument(this CallInfo.Argument argument, IEnumerable<string> incorrectValues)
        {
            return InvalidArgument(argument.LogName, incorrectValues, argument.AcceptableValues);
        }

        public static string InvalidArgument(string argument, string incorrect, IEnumerable<string> acceptable)
        {
            return $"Аргумент \"{argument}\" содержит неверное значение: {incorrect}. Допустимые значения: {string.Join(", ", acceptable)}";
        }

        public static string InvalidArgument(string argument, IEnumerable<string> incorrect, IEnumerable<string> acceptable)
        {
            return $"Аргумент \"{argument}\" содержит массив с неверными значениями: {string.Join(", ", incorrect)}. Массив может содержать значения: {string.Join(", ", acceptable)}";
        }

        /// <summary>
        /// The message is chosen by the shape of the value. A missing value gets a "not specified"
        /// text. A 2-D array is flagged as a wrong format and marked empty if all cells are blank.
        /// A 1-D array is listed, with the allowed members added for enum arrays. Otherwise the
        /// acceptable values are listed if there are any, or else the expected kind of type is
        /// described.
        /// </summary>
        private static string InvalidArgument(object value, string argument, Type type, IEnumerable<string> acceptable = null)
        {
            if (IsMissing(value))
                return $"Аргумент \"{argument}\" не указан";

            if (value is object[,] arr)
                return $"Аргумент \"{argument}\" имеет неправильный формат: {(IsArrayEmpty(arr) ? "пустой " : "")}массив";
            
            if (value is object[] array)
            {
                string arrayStr = IsArrayEmpty(array) ? "пустой массив" : "[ " + array.Select(v => v.ToString()).Join(", ") + " ]";
                
                return type.GetElementType().IsEnum
                    ? $"Аргумент \"{argument}\" имеет неправильный формат: {arrayStr}, {GetExpected(type)}"
                    : $"Аргумент \"{argument}\" имеет неправильный формат: {arrayStr}";
            }
            
            if (acceptable.HasAny())
            {
                var desc = $"Неверное значение аргумента \"{argument}\": {GetReferenceValue(value)}. " +
                                            $"Может принимать значения: {string.Join(", ", acceptable)}";
                // Nullable is unwrapped so that a FlagsAttribute on the underlying enum of an int?
                // style target is still detected and the bitmask hint added.
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type.IsEnum && type.GetCustomAttributes(typeof(FlagsAttribute), false).HasAny())
                    desc += " или их комбинации в виде битовой маски";
                return desc;
            }
            
            return $"Аргумент \"{argument}\" имеет неправильный формат или значение: \"{GetReferenceValue(value)}\", {GetExpected(type)}";
        }

        /// <summary>
        /// Builds the prefix from the calling function's name with the address in parentheses,
        /// followed by a line break.
        /// </summary>
        public static string ErrorPrefix(CallInfo callInfo)
        {
            return callInfo.CallFunction + " (" + callInfo.Address + "):\r\n";
        }

        /// <summary>
        /// A reference whose value cannot be read is shown as the reference object itself rather
        /// than failing the message.
        /// </summary>
        private static object GetReferenceValue(object value)
        {
            if (value is ExcelReference reference)
                try
                {
                    return reference.GetValue();
                }
                catch { }
            return value;
        }

        /// <summary>
        /// Works recursively for arrays, so an int[] target is described as an array of numbers.
        /// Enum members are listed as "number - name" pairs, and nullable types are described by
        /// their underlying type.
        /// </summary>
        private static string GetExpected(Type t)
        {
            string EnumValues() => t.GetEnumItems().Select(v => $"{Convert.ToInt32(v.Value)} - {v.Name}").Join(", ");
            
            t = Nullable.GetUnderlyingType(t) ?? t;

            return t.IsArray
                ? $"ожидался массив: [{GetExpected(t.GetElementType())}]"
                : t.IsEnum
                    ? $"может принимать значения {EnumValues()}"
                    : t == typeof(DateTime)
                        ? "ожидалась дата"
                        : t.IsNumeric()
                            ? "ожидалось число"
                            : $"ожидался тип {t.Name}";
        }

        /// <summary>
        /// In this 1-D check a null element counts as not empty, so any null makes the array
        /// non-empty.
        /// </summary>
        private static bool IsArrayEmpty(object[] array) => array.All(v => v?.ToString().IsNone() ?? false);

        /// <summary>
        /// In the 2-D check, by contrast, null cells count as empty, and the first non-blank cell
        /// ends the scan with false.
        /// </summary>
        private static bool IsArrayEmpty(object[,] array)
        {
            for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
            {
                for (int j = array.GetLowerBound(1); j <= array.GetUpperBound(1); j++)
                {
                    if (!(array[i, j]?.ToString().IsNone() ?? true))
                        return false;
                }
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Arguments are handled in order, and the first failure calls SetError and returns without
        /// setting Parsed. object targets get the unwrapped raw value. Dictionary targets are read
        /// from COM dictionaries. A value whose runtime type already equals the target is checked
        /// by TryAssign. Everything else goes through TryAssign's full parse.
        /// </summary>
        public static void ParseArguments(this CallInfo callInfo)
        {
            foreach (var arg in callInfo.Arguments.Select(a => a.Value))
            {
                // Arguments that already hold a non-null ParsedValue are skipped. A second call
                // therefore handles only those still null, including arguments that parsed to
                // null.
                if (arg.ParsedValue != null)
                    continue;

                try
                {
                    //Нативный object
                    //Словари object и string
                    if (arg.AcceptableType == typeof(object))
                    {
                        var val = arg.CallValue;
                        TryReference(ref val);
                        arg.ParsedValue = val;
                    }
                    else if (arg.AcceptableType == typeof(Dictionary<object, object>))
                        arg.ParsedValue = ParseScriptingDictionary(arg.CallValue);
                    else if (arg.AcceptableType == typeof(Dictionary<string, object>))
                        arg.ParsedValue = ParseStringDictionary(arg.CallValue);
                    else if (arg.CallValue?.GetType() == arg.AcceptableType)
                    {
                        // Even when the runtime type matches, a supplied value still goes through
                        // TryAssign so that AcceptableValues are checked.
                        if (!IsMissing(arg.CallValue))
                        {
                            //недостаточно просто задать ParsedValue, есть валидация 
                            if (TryAssign(callInfo, arg, value => { arg.ParsedValue = value; })) continue;

                            callInfo.SetError(InvalidArgument(arg, arg.AcceptableType));
                            return;
                        }

                        if (!arg.IsOptional)
                        {
                            callInfo.SetError(InvalidArgument(arg.CallValue, arg.HelpName, null, null));
                            return;
                        }

                        // The optional default is used exactly as declared, without parsing.
                        arg.ParsedValue = arg.DefaultValue;
                    }
                    else if (!TryAssign(callInfo, arg, value => { arg.ParsedValue = value; }))
                        //Присваеваем все сложные типы значений
                    {
                        callInfo.SetError(InvalidArgument(arg, arg.AcceptableType));
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown while parsing any argument becomes an error that names
                    // the argument, followed by the exception's FullMessage, and ends the loop.
                    callInfo.SetError("Ошибка получения значения аргумента \"" + arg.HelpName + "\": \r\n " + ex.FullMessage());
                    return;
                } 
            }

            callInfo.Parsed = true;
        }


        /// <summary>
        /// Each argument key is matched against the request type's property dictionary, and the
        /// value is converted to that property's type. With ignoreErrors set, failures do not stop
        /// the loop, but the result still depends on request.Error at the end. getWsRange
        /// additionally records used-range sizes for ExcelInvokeParams requests.
        /// </summary>
        public static bool TryCreateRequest<T>(this CallInfo callInfo, out T request, bool ignoreErrors = false, bool getWsRange = false) where T : IRequest, new()
        {
            var props = typeof(T).GetPropertiesDict();

            request = new T{CallInfo = callInfo};
            
            foreach (var arg in callInfo.Arguments)
            {
                if (props.TryGetValue(arg.Key, out var prop))
                {
                    try
                    {
                        var callValue = arg.Value.CallValue;
                        
                        request.Protect(ref callValue);
                        //Если свойство запроса является object - просто передаем - без всех преобразований
                        if (prop.PropertyType == typeof(object))
                        {
                            // object properties receive the unwrapped value without any type
                            // conversion.
                            TryReference(ref callValue);
                            prop.SetValue(request, callValue);
                        }
                        else if (prop.PropertyType == typeof(decimal?[]) && TryParse(arg.Value.CallValue, out double[] arrDouble))
                        {
                            // A decimal?[] property takes the value as double[] and converts each
                            // element with Convert.ToDecimal. If the double[] parse fails, the
                            // else branch below handles it.
                            prop.SetValue(request, arrDouble.Select(v => new decimal?(Convert.ToDecimal(v))).ToArray());
                        }
                        else
                        {
                            // Writes the protected value and the property type back onto the
                            // shared argument object, so later readers of this CallInfo see the
                            // same AcceptableType.
                            arg.Value.CallValue = callValue;
                            arg.Value.AcceptableType = prop.PropertyType;
                            // request is an out parameter, and C# forbids capturing out parameters
                            // in a lambda, so a local copy is captured instead.
                            var lambdaRequest = request;
                            if (!request.TryAssign(arg.Value, value => { prop.SetValue(lambdaRequest, value); }) && !ignoreErrors)
                                return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        request.ErrorMsg = GenericMessage($"Ошибка присвоения аргумента \"{arg.Value.HelpName}\": \r\n {ex.FullMessage()}");
                        if (!ignoreErrors)
                            return false;
                    }
                }
                else
                {
                    // A CallInfo argument with no matching property is an error unless
                    // ignoreErrors is set.
                    request.ErrorMsg = GenericMessage($"Не найдено свойство {arg.Value.Name} в объекте {typeof(T).Name}");
                    if (!ignoreErrors)
                        return false;
                }
            }

            if (getWsRange)
            {
                var worksheet = GetWorksheet(request.Caller);
                if (worksheet != null)
                {
                    if (request is ExcelInvokeParams eip)
                    {
                        try
                        {
                            // Sizes are filled only when the calling worksheet is found, and any
                            // COM failure while measuring leaves both properties unset.
                            eip.UsedAroundCells = GetAroundCellUsedRange(worksheet, request.Caller);
                            eip.UsedWorksheetCells = GetWorksheetUsedRange(worksheet);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // Success is judged by request.Error rather than by the loop, so an error recorded
            // under ignoreErrors still yields false.
            return request.Error.IsNone();
        }


        /// <summary>
        /// Flow: unwrap a reference, reject a missing value for a required argument, then parse a
        /// supplied value and check it against AcceptableValues. A missing optional value takes its
        /// default instead. All failures set request.ErrorMsg and return false, and the setter is
        /// called only on success.
        /// </summary>
        private static bool TryAssign(this IErrorMessage request, CallInfo.Argument argument, Action<object> assign)
        {
            var value = argument.CallValue;
            //Для парсинга обязательно нужны значения, а не object-и 
            if (value is ExcelReference reference)
                value = reference.GetValue();
            var type = argument.AcceptableType;
            bool isMissing = IsMissing(value);
            // A missing value is acceptable only for optional arguments, and then parsing is
            // skipped entirely in favour of the default branch.
            bool missingAllowed = isMissing && argument.IsOptional;

            //Значение не указано, а параметр - обязательный
            if (isMissing && !argument.IsOptional)
            {
                request.ErrorMsg = InvalidArgument(argument, type);
                return false;
            }

            // KeepEmptyStrings is passed as TryParse's keepNulls, so it affects only how TypedId
            // lists treat entries without an id.
            if (!missingAllowed && type.TryParse(value, out var parsed, argument.KeepEmptyStrings))
            {
                if (!argument.AcceptableValues.HasAny())
                {
                    assign(parsed);
                    return true;
                }

                var acceptable = argument.AcceptableValues.Select(v => v.ToString());

                if (parsed is string[] arrRes)
                {
                    // Every item of a string array for which IsNone does not hold must appear in
                    // the acceptable list. Blank items are ignored, and the unmatched ones are
                    // listed in the error.
                    var incorrect = arrRes.Where(v => !v.IsNone()).NotIn(acceptable);
                    if (incorrect.Any())
                    {
                        request.ErrorMsg = InvalidArgument(argument, incorrect);
                        return false;
                    }
                }
                else
                {
                    if (!Acceptable(acceptable, parsed.ToString()))
                    {
                        var err = type.IsEnum
                            ? GetErrorMessageEnumType()
                            : InvalidArgument(argument, type);
                        
                        request.ErrorMsg = err;
                        return false;
                    }
                }

                assign(parsed);
                return true;
            }

            if (missingAllowed)
            {
                // A null default assigns null. A default of the array's element type is wrapped,
                // so a Color[] argument with default Red receives [Red]. Other defaults are parsed
                // to the type. A default that does not parse assigns nothing, yet the method still
                // reports success.
                if (argument.DefaultValue == null)
                {
                    assign(null);
                }
                else if (type.IsArray && type.GetElementType() == argument.DefaultValue.GetType())
                {
                    assign(ToTArray(type, new[] {argument.DefaultValue}));
                }
                else if (type.TryParse(argument.DefaultValue, out var def, false))
                {
                    assign(def);
                }
                return true;
            }
            
            // This is reached when a supplied value failed to parse or did not convert to the
            // target. The message depends on whether the target is an enum, an array of any kind,
            // or something else.
            request.ErrorMsg = type.IsEnum 
                ? GetErrorMessageEnumType()
                : type.IsArray 
                    ? GetErrorMessageArrayEnumType()
                        //Вернуть строку ошибки из-за неправильного значения
                    : InvalidArgument(argument, type);
            return false;
            
            // A Flags enum value formats as "Read, Write". Each comma-separated name must then be
            // acceptable on its own, so with {"Read","Write"} the value Read|Write passes. Other
            // values are compared against the list case-insensitively.
            bool Acceptable(IEnumerable<string> acceptable, string val)
                => argument.AcceptableType.IsEnum && val.IndexOf(",") > 0
                    ? !val.Split(new[] { ", " }, StringSplitOptions.None).NotIn(acceptable).Any()
                    : acceptable.Contains(val, StringComparer.InvariantCultureIgnoreCase);

            // Lists allowed values as "name (number)", such as "Red (1)", using AcceptableValues
            // when they are set and otherwise every member of the enum.
            IEnumerable<string> GetAcceptable(Type enumType)
                => (argument.AcceptableValues ?? Enum.GetValues(enumType)).Cast<object>().Select(v => $"{v} ({(int) v})");
            
            // Used for arrays of any element type; GetEnumType words the expected element kind and
            // GetEnumTypesName lists the items that fail to parse as that type.
            string GetErrorMessageArrayEnumType()
            {
                var elementType = type.GetElementType();
                elementType = Nullable.GetUnderlyingType(elementType) ?? elementType;

                var enumTypesName = GetEnumTypesName();

                var valueName = IsMissing(value)
                    ? "значение не указано"
                    : enumTypesName.IsNone()
                        ? $"получено неверное значение: {value}"
                        : $"получен массив, содержащий неверные значения: {enumTypesName}";

                return GenericMessage($"В аргументе {argument.HelpName} ожидался массив {GetEnumType()}, {valueName}");
                
                string GetEnumTypesName()
                {
                    var strArr = Parse<string[]>(value);
                    if (!strArr.HasAny())
                        return "";
                    var wrongValues = strArr.Select(v => elementType.TryParse(v, out _, false) ? null : v).NoNulls();
                    return ": " + wrongValues.Join(", ");
                }

                string GetEnumType()
                {
                    return elementType.IsEnum ? "фиксированных значений (" + GetAcceptable(elementType).Join(", ") + ")"
                        : elementType.IsNumeric() ? "чисел" 
                        : elementType == typeof(DateTime) ? "дат"
                        : elementType == typeof(bool) ? "булевых значений"
                        : elementType == typeof(string) ? "строк" 
                        : "типа " + elementType.Name;
                }
            }

            // Shows the value in integer form when it parses as int, and otherwise its raw text,
            // next to the allowed list.
            string GetErrorMessageEnumType()
            {
                var acceptable = GetAcceptable(type);
                if (!TryParse(value, out int intValue))
                    return InvalidArgument($"{value}", argument.HelpName, type, acceptable);
                return InvalidArgument($"{intValue}", argument.HelpName, type, acceptable);
            }
        }

        /// <summary>
        /// Парсинг ScriptingDictionary к удобному Dictionary
        /// </summary>
        private static Dictionary<object, object> ParseScriptingDictionary(dynamic dictionary)
        {
            try
            {
                // Keys() and the indexer are called late-bound on the COM dictionary. Any failure
                // returns null, as does ToDictionary when two keys are equal.
                object[] keys = (object[]) dictionary.Keys();
                return keys.ToDictionary(key => key, key => dictionary[key]);
            }
            catch
            {
                return null;
            }
        }
        
        private static Dictionary<string, object> ParseStringDictionary(dynamic dictionary)
        {
            try
            {
                object[] keys = (object[]) dictionary.Keys();
                // Keys are compared case-insensitively, so a source holding both "A" and "a" makes
                // ToDictionary throw and this method return null.
                return keys.ToDictionary(key => key.ToString(), key => dictionary[key], StringComparer.InvariantCultureIgnoreCase);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Special assigners run in order: object-address settings, value addresses, TypedId
        /// arrays, then filter arrays. When one of them returns false, the next rule is tried. A
        /// string for which IsNone holds then clears any property that is not a string. Anything
        /// else is parsed to the property type.
        /// </summary>
        public static bool TryAssign(this PropertyInfo prop, object settings, object value)
        {
            //Если на входе интерфейс - проверим по особому
            if (typeof(IObjectsAddressSettings).IsAssignableFrom(prop.PropertyType) 
                && TryAssignIObjectsAddress(prop, settings, value)) return true;
            
            if (typeof(IValueAddress).IsAssignableFrom(prop.PropertyType) 
                && TryAssignIValueAddress(prop, settings, value)) return true;

            if (prop.PropertyType == typeof(TypedId[]) && TryAssignTypedId(prop, settings, value)) return true;
            
            if (prop.PropertyType == typeof(FilterItem[]) && TryAssignFilter(prop, settings, value)) return true;
            
            if (value is string str && prop.PropertyType != typeof(string) && str.IsNone())
            {
                prop.SetValue(settings, null);
                return true;
            }
            
            if (!prop.PropertyType.TryParse(value, out object parsed))
                return false;
            prop.SetValue(settings, parsed);
            return true;
        }

        private static bool TryAssignIObjectsAddress(this PropertyInfo prop, object settings, object value)
        {
            // The property's type must have a parameterless constructor for Activator. Text
            // beginning with "=" is stored as an address, and anything else is tried as a list of
            // TypedId.
            var address = Activator.CreateInstance(prop.PropertyType) as IObjectsAddressSettings;
            if (TryParse(value, out string objAddr) && objAddr.IsAddress())
            {
                address.CodesAddress = objAddr;
                prop.SetValue(settings, address);
                return true;
            }
            if (TryParse(value, out TypedId[] typedIds))
            {
                address.Codes = typedIds;
                prop.SetValue(settings, address);
                return true;
            }
            return false;
        }
        
        private static bool TryAssignTypedId(this PropertyInfo prop, object settings, object value)
        {
            if (!TryParse(value, out TypedId[] ti))
                return false;
            prop.SetValue(settings, ti);
            return true;
        }

        private static bool TryAssignIValueAddress(this PropertyInfo prop, object settings, object value)
        {
            // A formula-style address is kept as text. Otherwise the value is parsed to the type
            // reported by GetValueType and stored in the address object.
            var address = Activator.CreateInstance(prop.PropertyType) as IValueAddress;
            if (TryParse(value, out string addr) && addr.IsAddress())
            {
                address.Address = addr;
                prop.SetValue(settings, address);
                return true;
            }
            if (address.GetValueType().TryParse(value, out object parsed))
            {
                address.SetValue(parsed);
                prop.SetValue(settings, address);
                return true;
            }
            return false;
        }

        private static bool TryAssignFilter(this PropertyInfo prop, object settings, object value)
        {
            var filter = new List<FilterItem>();
            // The value must be an object[] or the cast throws. Elements that do not convert to a
            // dictionary are skipped. A dictionary without the FieldName, Condition or Values key
            // throws KeyNotFoundException from the indexer.
            var arr = (object[]) value;
            foreach (var v in arr)
            {
                var dic = ParseScriptingDictionary(v);
                if (dic == null)
                    continue;
                FilterItem item = new FilterItem
                {
                    FieldName = Parse<string>(dic["FieldName"]) ,
                    Condition = Parse<FilterConditions>(dic["Condition"]), 
                    Values = Parse<string[]>(dic["Values"])
                };
                filter.Add(item);
            }

            prop.SetValue(settings, filter.ToArray());
            return true;
        }

        /// <summary>
        /// Only a leading "=" marks an address, as in "=Sheet1!A1:A5".
        /// </summary>
        private static bool IsAddress(this string address) => address.StartsWith("=");

        /// <summary>
        /// First asks xlSheetNm for the "[Book]Sheet" text. It looks up that workbook by name and
        /// matches the sheet name, first among Worksheets and then among Sheets filtered to
        /// worksheets. If that fails, it asks xlfSheet for the sheet number. Exceptions inside both
        /// steps are caught locally, and the whole lookup runs through SuppressException with null
        /// as the fallback.
        /// </summary>
        public static Worksheet GetWorksheet(ExcelReference reference)
        {
            return SystemExtensions.SuppressException<Worksheet>(() =>
            {
                object sh;
                if (XlCall.TryExcel(XlCall.xlSheetNm, out sh, reference) == XlCall.XlReturn.XlReturnSuccess)
                {
                    string shRef = sh?.ToString();
                    int shRefOpenBr = shRef?.IndexOf('[') ?? -1;
                    int shRefCloseBr = shRef?.IndexOf(']') ?? -1;
                    if (!string.IsNullOrEmpty(shRef) && shRefOpenBr >= 0 && shRefCloseBr > shRefOpenBr)
                    {
                        // For "[Book1.xlsx]'My ''Data'''", the workbook name is Book1.xlsx and the
                        // sheet text after "]" is "'My ''Data'''", which unescapes to "My 'Data'".
                        string wbName = shRef.Substring(shRefOpenBr + 1, shRefCloseBr - shRefOpenBr - 1);
                        string sheetName = shRef.Substring(shRefCloseBr + 1);
                        sheetName = UnescapeSheetName(sheetName);
                        try
                        {
                            var wb = ExcelAppExtensions.GetExcel().Workbooks[wbName];
                            foreach (Worksheet wbSheet in wb.Worksheets)
                            {
                                if (string.Equals(wbSheet.Name, sheetName, StringComparison.CurrentCulture))
                                    return wbSheet;
                            }

                            Worksheet ws = wb.Sheets.Cast<object>().OfType<Worksheet>().FirstOrDefault(w => string.Equals(w.Name, sheetName, StringComparison.CurrentCulture));
                            if (ws != null)
                                return ws;
                        }
                        catch { }
                    }
                }
                if (XlCall.TryExcel(XlCall.xlfSheet, out sh, reference) == XlCall.XlReturn.XlReturnSuccess && !(sh is ExcelError))
                {
                    int shIdx = ParseSheetIndex(sh);
                    if (shIdx > 0)
                    {
                        try
                        {
                            // Application.Sheets refers to the active workbook, so this fallback
                            // index is applied to that workbook's sheets.
                            return ExcelAppExtensions.GetExcel().Sheets[shIdx] as Worksheet;
                        }
                        catch { }
                    }
                }
                return null;
            }, null, "GetWorksheet");
        }
        
        /// <summary>
        /// UsedRange need not start at A1, so these counts give the size of the used block, not its
        /// extent from the sheet's origin.
        /// </summary>
        public static (int Rows, int Columns) GetWorksheetUsedRange(Worksheet worksheet)
        {
            var rng = worksheet.UsedRange;
            return (rng.Rows.Count, rng.Columns.Count);
        }

        public static (int Rows, int Columns) GetAroundCellUsedRange(Worksheet worksheet, ExcelReference reference)
        {
            try
            {
                // ExcelReference rows and columns are zero-based while Cells is one-based, hence
                // the +1 on both.
                var addressCell = worksheet.Cells[reference.RowFirst + 1, reference.ColumnFirst + 1];
 
                var range = addressCell.CurrentRegion;
                // A cell that is part of an array formula is measured by its array, and any other
                // cell by the contiguous CurrentRegion around it.
                if ((bool) addressCell.HasArray)
                    range = addressCell.CurrentArray;

                return range == null
                    ? (0, 0)
                    : (range.Rows.Count, range.Columns.Count);
            }
            catch (Exception)
            {
                // Any COM failure reports a 0x0 size rather than throwing to the caller.
                return (0, 0);
            }
        }

        internal static int ParseSheetIndex(object sheetIndex)
        {
            switch (sheetIndex)
            {
                case double d:
                    // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5
                    // gives 2. Other types are unboxed by the cast in the default case, which
                    // throws when they are not int.
                    return Convert.ToInt32(d);
                case int i:
                    return i;
                default:
                    return (int) sheetIndex;
            }
        }

        internal static string UnescapeSheetName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            // Strips the enclosing quotes and turns doubled quotes back into single ones. A name
            // consisting of a single quote character is left unchanged.
            if (name.Length >= 2 && name[0] == '\'' && name.Last() == '\'')
                name = name.Substring(1, name.Length - 2).Replace("''", "'");
            return name;
        }
    }
}
