using RennoTra.Models;
using Common;
using BridaZo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.Providers
{
    /// <summary>
    /// Extensions that build and format result columns, and a reflection-based mapper from untyped
    /// rows onto typed records.
    /// </summary>
    public static class UniversalFieldsProviderExtensions
    {
        /// <summary>
        /// Добавляем поля-колонки для запрошенного кода и типа запрошенного кода
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static IEnumerable<T> WithRequested<T>(this IEnumerable<T> columns, bool withCheckIdentifier = false) where T: BaseColumns, new()
        {
            // The requested-code columns take orders 0..2, and 3..4 when identifier checking is
            // on, so they always lead the output.
            var requested = new[]
            {
                new T { Code = "RequestedCode", NameRus = "Запрошенный код", 
                    Order = 0, NumberFormat = ExcelNumberFormat.Text},
                new T { Code = "RequestedType", NameRus = "Тип запрошенного кода", 
                    Order = 1},
                new T { Code = "RequestedCodeError", NameRus = "Ошибка при запросе кода", 
                    Order = 2}
            };
            // если требуется, то добавить так же поля: найденного типа и признака корректности идентификатора
            var checkIdentifier = withCheckIdentifier 
                ? new[]
                {
                    new T { Code = "FoundType", NameRus = "Найденный тип", 
                        Order = 3},
                    new T { Code = "IsValid", NameRus = "Признак корректности идентификатора",
                        Order = 4 }
                }
                : Array.Empty<T>();
            var requestedWithCheckIdentifier = requested.Concat(checkIdentifier).ToArray();

            // A second call must not duplicate or re-shift the columns, so existing ones whose
            // code matches are replaced by the fresh definitions instead.
            if (columns.HasRequested())
            {
                // если они уже есть - то обновляем
                return columns.Select(v =>
                {
                    var found = requestedWithCheckIdentifier.FirstOrDefault(r => r.Code == v.Code);
                    return found ?? v;
                });
            }
            // Existing columns are shifted by the number of added ones; with five added, a column
            // at order 2 moves to 7 and a null order becomes 5. The shift mutates the caller's
            // objects once, when this method runs.
            var withShift = columns.Select(v =>
            {
                v.Order = (v.Order ?? 0) + requestedWithCheckIdentifier.Length;
                return v;
            }).ToArray();
            return requestedWithCheckIdentifier.Concat(withShift);
        }

        private static bool HasRequested<T>(this IEnumerable<T> columns) where T: BaseColumns
        {
            // A null column set counts as having no requested columns.
            return columns?.Any(v => v.Code == "RequestedCode") ?? false;
        }

        /// <summary>
        /// Установка форматов для колонок согласно полученной информации
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="columns"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        public static IEnumerable<T> FormatByTypes<T>(this IEnumerable<T> columns, Dictionary<string, Type> types) where T : BaseColumns
        {
            // Only columns whose code has a known type are touched; the rest keep their format and
            // type.
            return columns.ForEach(v =>
            {
                if (types.TryGetValue(v.Code, out var type))
                {
                    v.NumberFormat = GetExcelFormat(type);
                    v.ColumnType = type;
                }
            });
        }

        /// <summary>
        /// Получаем словарь типов свойств по их именам
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Dictionary<string, Type> GetPropertyTypesDict(this Type t)
        {
            return t.GetPropertiesDict().ToDictionaryInvariant(v => v.Key, v => v.Value.PropertyType);
        }

        /// <summary>
        /// Every column is overwritten, so a code missing from the formats ends up with a null
        /// format.
        /// </summary>
        public static IEnumerable<T> WithFormats<T>(this IEnumerable<T> columns, Dictionary<string,string> formats) where T : BaseColumns
        {
            return columns.Select(field =>
            {
                field.NumberFormat = formats.GetValueOrDefault(field.Code);
                return field;
            });
        }

        public static string GetExcelFormat(this Type type)
        {
            // Integers get a number format with zeros shown; types with decimals fall through to
            // General.
            if (type.IsNumeric() && !type.HasDecimals())
                // так как целые могут иметь разряды группированные точкой
                return ExcelNumberFormat.NumberShowZero;

            if (type == typeof(string))
                return ExcelNumberFormat.Text;

            if (type.IsDate())
                return ExcelNumberFormat.Date;  // Знач в формате 07.12.2020
            
            return null; // General
        }

        /// <summary>
        /// Если данные имеют типизацию
        /// </summary>
        /// <typeparam name="TOut">Тип на который мапим</typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public static IEnumerable<TOut> SimpleMapTo<TOut>(this IEnumerable<object> data) where TOut : class, new()
        {
            // Null input stays null and empty input yields an empty sequence, so callers can tell
            // the two apart.
            if (data == null) return null;
            var hasData = data.Any();
            if (!hasData) return Enumerable.Empty<TOut>();
            // The first non-null row fixes the source type for all rows; when all rows are null
            // the result is one null per row.
            var inType = data.FirstOrDefault(v => v != null)?.GetType();
            if (inType == null) return data.Select(v => (TOut)null);  // заполнить нуллами целиком

            var inProps = inType.GetPropertiesDict();
            var outProps = typeof(TOut).GetProperties();
            return data.Select(v =>
            {
                if (v == null) return null;
                var result = new TOut();
                foreach (var outPropInfo in outProps)
                {
                    // A target property is set only when a same-named source property exists and
                    // its value parses into the target type; otherwise it keeps its default.
                    if (inProps.TryGetValue(outPropInfo.Name, out var inPropInfo)
                        && BaseParamsParser.TryParse(outPropInfo.PropertyType, inPropInfo.GetValue(v), out var parsed, false))
                    {
                        outPropInfo.SetValue(result, parsed);
                    }
                }

                return result;
            }).ToList();
        }
    }
}
