/*
 * Builds SQL-like filter text that matches cache records against a set of typed codes. GetInFilter
 * and GetOrFragments group the accepted codes per id field into 'in' lists, or inValues calls for
 * SQLite with upper-cased names and values, and add case-insensitive upper() equality terms.
 * GetFilterSetAjusted splits the code set so each such filter stays under a length budget.
 * GetFilterSet takes a separate route: one equality term per code, growing or shrinking the batch
 * until each filter fits maxLength. Codes reach fields by type name, numeric shape and the field's
 * validator, and quotes inside string values are doubled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RennoTra.Caches
{
	public static class CacheFilterExt
	{
        /// <summary>
        /// Each fragment is a complete condition on its own, so the joined result matches a record
        /// when any one fragment does.
        /// </summary>
        public static string GetInFilter(this IEnumerable<CacheIdField> idFields, IEnumerable<TypedId> codes, bool forSqlite = false)
        {
            return GetOrFragments(idFields, codes, forSqlite).Join(" or ");
        }


        public static IEnumerable<string> GetOrFragments(this IEnumerable<CacheIdField> idFields, IEnumerable<TypedId> codes, bool forSqlite = false)
        {
            // For each field, keeps only the codes it accepts and skips fields with none. A
            // numeric list goes into one 'in'. A string list is split back into separate values at
            // unquoted commas and passed to PrepareBatch with 126. Each resulting group becomes
            // its own condition, and the groups are joined with 'or'.
            var directFilters = idFields
                .Select(v => (idField: v, ids: codes.GetAcceptableCodeTypes(v).ToArray()))
                .Where(v => v.ids.Any())
                .SelectMany(v => GetInFragments(v.idField, v.ids, forSqlite))
                .Select(v => v.isNumber
                    ? $"{v.name} in ({v.list})"
                    : BatchParallelInvoker.PrepareBatch(SplitList(v.list).ToArray(), 126)
                        .Select(f => GetInCondition(v.name, f.Join(","), forSqlite))
                        .Join(" or "))
                .ToArray();
            

            // Fields marked Uppercase get one upper(name)='VALUE' term per acceptable code that
            // has cased letters. A code such as '12-34' equals both its lower and upper form, so
            // it gets no term.
            var correctedFilters = idFields
                .Where(v => v.Uppercase)
                .Select(v => (prop: v, ids: codes.Where(c => v.IsAcceptableUppercase(c)).ToArray()))
                .Where(v => v.ids.Any())
                .SelectMany(v => v.ids.Select(c => $"upper({v.prop.Name})='{EscapeLiteral(c.Id.ToUpper())}'"));

            return directFilters.Concat(correctedFilters);
        }


        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted literal: O'Neil becomes
            // O''Neil. Null passes through as null.
            return value?.Replace("'", "''");
        }


        /// <summary>
        /// Splits at commas that are outside single quotes. A doubled quote toggles quoted twice
        /// and leaves the state unchanged, so 'a,b','c''d' yields 'a,b' and 'c''d'. The last piece
        /// is always yielded, so an empty list gives one empty string.
        /// </summary>
        private static IEnumerable<string> SplitList(string list)
        {
            var start = 0;
            var quoted = false;
            for (var i = 0; i < list.Length; i++)
            {
                if (list[i] == '\'')
                    quoted = !quoted;
                else if (list[i] == ',' && !quoted)
                {
                    yield return list.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return list.Substring(start);
        }


        /// <summary>
        /// Yields the main fragment under QueryName, falling back to Name. When NormalizeCode is
        /// set, a second fragment targets FieldName with normalized values.
        /// </summary>
        private static IEnumerable<(string name, bool isNumber, string list)> GetInFragments(this CacheIdField idField, TypedId[] ids, bool forSqlite)
        {
            var name = GetCasedValue(idField.QueryName ?? idField.Name, forSqlite);
            yield return (name, idField.IsNumeric, idField.GetInList(ids, forSqlite));

            if (idField.NormalizeCode)
                yield return (GetCasedValue(idField.FieldName, forSqlite), idField.IsNumeric, idField.GetInList(ids, forSqlite, true));
        }


        /// <summary>
        /// SQLite gets an inValues call whose result is compared with 1. Other targets get a plain
        /// 'in' list.
        /// </summary>
        private static string GetInCondition(string idField, string filter, bool forSqlite)
        {
            return forSqlite
                ? $"inValues ({idField}, {filter}) = 1"
                : $"{idField} in ({filter})";
        }


        /// <summary>
        /// Without a validator, numeric fields take only numeric codes and text fields take any
        /// code. With a validator, a code passes when it is reported Found or the field allows
        /// invalid values. The passing code is rebuilt with the validator's second result.
        /// </summary>
        private static IEnumerable<TypedId> GetAcceptableCodeTypes(this IEnumerable<TypedId> codes, CacheIdField idField)
        {
            foreach (var code in codes)
            {
                if (!IsAcceptableType(idField, code))
                    continue;

                if (idField.Validator != null)
                {
                    var validation = idField.Validator.ValidateCode(code.Id);
                    if (idField.MayHaveInvalidValues || validation.Item1 == FindResult.Found)
                        yield return new TypedId(code.Id, code.Type, validation.Item2);
                    continue;
                }

                var isNumeric = code.IsNumeric();
                // Numeric fields take only numeric codes, while text fields take any code.
                if (idField.IsNumeric && isNumeric || !idField.IsNumeric)
                    yield return code;
            }
        }

        private static bool IsAcceptableUppercase(this CacheIdField idField, TypedId code)
        {
            return idField.IsAcceptableType(code) && (code.Id != code.Id.ToLower() || code.Id != code.Id.ToUpper());
        }

        private static bool IsAcceptableType(this CacheIdField idField, TypedId code)
        {
            // An untyped code fits every field. A typed code fits only the field whose Name equals
            // its type under EqualsInvariant.
            return code.Type.IsNone() || code.Type.EqualsInvariant(idField.Name);
        }

        private static string GetInList(this CacheIdField idField, TypedId[] codes, bool forSqlite, bool normalize = false)
        {
            // Numeric lists hold raw ids, deduplicated and unquoted. String lists hold
            // deduplicated codes, each rendered as a literal.
            return idField.IsNumeric
                ? codes.GetIds().Distinct().Join(",")
                : codes.Distinct().Select(f => idField.GetStringValue(f, forSqlite, normalize)).Join(",");
        }

        private static string GetStringValue(this CacheIdField idField, TypedId code, bool forSqlite, bool normalize)
        {
            // A corrected code renders as its quoted id followed by GetCorrectedIdsFilter output,
            // so one code can add several list entries. Otherwise the id, normalized when
            // requested, is quoted. For SQLite the whole text is upper-cased.
            return code.IsCorrected()
                ? GetCasedValue($"'{EscapeLiteral(code.Id)}'," + code.GetCorrectedIdsFilter(), forSqlite)
                : GetCasedValue($"'{EscapeLiteral(NormalizeCode(idField, code, normalize))}'", forSqlite);
        }


        private static string GetCasedValue(this string value, bool forSqlite)
        {
            return forSqlite ? value?.ToUpper() : value;
        }
        

        
        /// <summary>
        /// Normalizes only when the field allows it and the caller asks for it.
        /// </summary>
        public static string NormalizeCode(this CacheIdField idField, TypedId code, bool normalize)
        {
            return idField.NormalizeCode && normalize
                ? NormalizeRegCode(code.Id)
                : code.Id;
        }

        private static string NormalizeRegCode(string code)
        {
            // Removes every character except ASCII letters, digits, dots and asterisks, then
            // upper-cases: 'ab-12 .x' becomes 'AB12.X'.
            return _regCodeNorm.Replace(code, "").ToUpper();
        }

        private static readonly Regex _regCodeNorm = new Regex(@"[^a-zA-Z0-9\.\*]", RegexOptions.Compiled);


        public static IEnumerable<string> GetFilterSetAjusted(this IEnumerable<CacheIdField> idFields, IEnumerable<TypedId> codes, int maxLength = 25000)
        {
            var filter = GetInFilter(idFields, codes);
            if (filter.IsNone())
                return Enumerable.Empty<string>();

            // A single filter is returned only when it is at most maxLength long and covers at
            // most 1000 codes.
            if (filter.Length <= maxLength && codes.Count() <= 1000)
                return new[] { filter };

            // Scales the code count by maxLength over the length and caps the result at 1000. For
            // example, 3000 codes producing 50000 characters against 25000 give ratio 2 and 1500,
            // which is capped to 1000. Each batch recurses with the default maxLength, so a batch
            // still too long splits again, and Is() drops empty results.
            var ratio = (double)filter.Length / maxLength;
            var batchSize = (int)Math.Floor(codes.Count() / ratio);
            if (batchSize > 1000)
                batchSize = 1000;

            return BatchParallelInvoker
                .PrepareBatch(codes, batchSize, batch => GetFilterSetAjusted(idFields, batch))
                .SelectMany(v => v)
                .Where(v => v.Is());
        }


        public static IEnumerable<string> GetFilterSet(this IEnumerable<CacheIdField> idFields, IEnumerable<TypedId> codes, int maxLength = 5000)
        {
            // Returns null, not an empty sequence, when there are no codes.
            if (!codes.HasAny())
                return null;

            var props = idFields.ToDictionaryInvariant(v => v.Name);
            var take = codes.Count();
            var skip = 0;
            var filters = new List<string>();

            do
            {
                var filter = "";
                while (true)
                {
                    // Each pass starts with take equal to the last accepted batch size (all codes
                    // on the first pass) and adjusts it until the filter is accepted.
                    var batch = codes.Skip(skip).Take(take);
                    var prevLength = filter.Length;
                    filter = GetOrFilter(props, batch);

                    // A batch is accepted once it fits after a previous attempt that was too long,
                    // or when it already covers all remaining codes.
                    if (filter.Length <= maxLength &&
                        (prevLength > maxLength || skip + take >= codes.Count()))
                    {
                        // Records the real batch size, which can be smaller than take near the end
                        // of the codes.
                        take = batch.Count();
                        break;
                    }

                    // Scales take by the length ratio. For example, 100 codes producing 10000
                    // characters against 5000 give ratio 2 and step 50 - 100 = -50, so the next
                    // try takes 50. A zero step is forced to 1 or -1 so that take always changes.
                    var ratio = (double)filter.Length / maxLength;
                    var step = Convert.ToInt32(take / ratio) - take;
                    if (step == 0)
                        step = filter.Length > maxLength ? -1 : 1;

                    take += step;
                }

                skip += take;
                filters.Add(filter);
            } while (skip < codes.Count());

            return filters;
        }

        private static string GetOrFilter(Dictionary<string, CacheIdField> props, IEnumerable<TypedId> collection)
        {
            return collection
                .Select(v => GetCodeFilter(props, v))
                .NoNulls()
                .Join(" or ");
        }

        private static string GetCodeFilter(Dictionary<string, CacheIdField> props, TypedId code)
        {
            // A typed code with a matching field of the same numeric shape gets one term. Any
            // other typed code gets null, which GetOrFilter drops.
            if (TryGetIdField(props, code, out var prop))
                return code.ToFilter(prop);

            if (!code.Type.IsNone())
                return null;

            // An untyped code is tried on several fields: a numeric code such as '12' on every
            // field, a text code such as 'AB' only on text fields.
            return props
                .Where(p => !p.Value.IsNumeric && !code.IsNumeric() || code.IsNumeric())
                .Select(p => code.ToFilter(p.Value))
                .Join(" or ");
        }

        private static bool TryGetIdField(Dictionary<string, CacheIdField> props, TypedId code, out CacheIdField prop)
        {
            prop = null;
            return !code.Type.IsNone()
                && props.TryGetValue(code.Type, out prop)
                && prop.IsNumeric == code.IsNumeric();
        }


        private static string ToFilter(this TypedId code, CacheIdField prop)
        {
            return prop.IsNumeric
                ? code.ToNumberFilter(prop.Name)
                : code.ToStringFilter(prop.Name);
        }

        private static string ToStringFilter(this TypedId code, string propName)
        {
            return $"{propName} = '{EscapeLiteral(code.Id)}'";
        }

        private static string ToNumberFilter(this TypedId code, string propName)
        {
            // Only numeric codes reach here, because GetCodeFilter sends a numeric field nothing
            // but numeric codes, so the id is written unquoted.
            return $"{propName} = {code.Id}";
        }
    }
}
