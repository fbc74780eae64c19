/*
 * Builds "field in (...)" text, or null when values is empty. Quoted mode doubles single quotes,
 * so it's becomes 'it''s', and null items become ''.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class FilterExtensions
    {
        public static string CreateInFilter<T>(this IEnumerable<T> values, string field, bool useSingleQuote = false)
        {
            if (!values.HasAny())
                return null;
            return useSingleQuote
                ? $"{field} in ({values.Select(v => $"'{v?.ToString().Replace("'", "''")}'").Join(",")})"
                : $"{field} in ({values.Select(v => v.ToString()).Join(",")})";
        }
    }
}
