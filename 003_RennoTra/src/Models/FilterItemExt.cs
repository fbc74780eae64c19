/*
 * Turns FilterItem conditions, and trees of them, into filters on model properties, either applied
 * in memory to a sequence or written as SQL WHERE text. Field names are matched to the model's
 * properties, and an item on any other field is ignored in both forms. The in-memory path parses
 * the value as the property type, a double and a DateTime, and picks the comparison by which of
 * them parsed; the SQL path turns the value into a literal and joins the conditions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Common;
using RennoTra.Models;

namespace RennoTra.Models {
	public static class FilterItemExt {
		/// <summary>
		/// Returns null instead of an empty string when no item yields a condition.
		/// </summary>
		public static string CreateAndFilter<TModel>(this IEnumerable<FilterItem> filterItems, bool forSqlite = false) {
			return filterItems.CreateFilter(typeof(TModel), "and", forSqlite);
		}

		/// <summary>
		/// Each item adds another Where, so a row must pass all of them.
		/// </summary>
		public static IQueryable<TModel> CreateAndFilter<TModel>(this IEnumerable<TModel> source, IEnumerable<FilterItem> filterItems) {
			var result = source.AsQueryable();
			if (filterItems.HasNothing()) return result;
			var props = typeof(TModel).GetPropertiesDict();
			foreach (var item in filterItems)
				result = result.CreateCondition(item, props);
			return result;
		}

		public static Type GetParseType(this Type type, FilterConditions condition) => condition == FilterConditions.InList || condition == FilterConditions.NotInList ? type.MakeArrayType() : type;

		private static IQueryable<T> CreateCondition<T>(this IQueryable<T> source, FilterItem filterItem, Dictionary<string, PropertyInfo> model) {
			PropertyInfo prop;
			if (!model.TryGetValue(filterItem.FieldName, out prop)) return source;
			var filterItemValue = filterItem.Values?.FirstOrDefault();
			// For InList and NotInList all the values are parsed as an array of the property type, so
			// typedParsed reports whether the list parsed.
			var parseType = prop.PropertyType.GetParseType(filterItem.Condition);
			var typedParsed = global::Common.BaseParamsParser.TryParse(parseType, parseType != prop.PropertyType ? (object)filterItem.Values : filterItemValue, out var typedVar);
			// Less, Greater and their OrEqual forms use these parses and keep every row when
			// neither parses.
			var numberParsed = global::Common.BaseParamsParser.TryParse(filterItemValue, out double doubleVar);
			var dateParsed = global::Common.BaseParamsParser.TryParse(filterItemValue, out System.DateTime dateVar);
			switch (filterItem.Condition) {
				case FilterConditions.Equal:
					// If the value does not parse as the property type, Equal and NotEqual keep
					// every row; NotEqual also keeps rows whose property is null.
					return source.Where(v => (!typedParsed) || (prop.GetValue(v) != null && CheckEqual(prop.GetValue(v), numberParsed, dateParsed, typedVar, doubleVar, dateVar)));
				case FilterConditions.NotEqual:
					return source.Where(v => (!typedParsed) || (prop.GetValue(v) == null || !CheckEqual(prop.GetValue(v), numberParsed, dateParsed, typedVar, doubleVar, dateVar)));
				case FilterConditions.Contains:
					// CompareStrings rejects null property values, so Contains and NotContains
					// both drop them.
					return source.Where(v => CompareStrings(prop.GetValue(v), filterItemValue, (one, two) => one.ContainsInvariant(two)));
				case FilterConditions.NotContains:
					return source.Where(v => CompareStrings(prop.GetValue(v), filterItemValue, (one, two) => !one.ContainsInvariant(two)));
				case FilterConditions.StartsWith:
					return source.Where(v => CompareStrings(prop.GetValue(v), filterItemValue, (one, two) => one.StartsWith(two, StringComparison.InvariantCultureIgnoreCase)));
				case FilterConditions.NotStartsWith:
					return source.Where(v => CompareStrings(prop.GetValue(v), filterItemValue, (one, two) => !one.StartsWith(two, StringComparison.InvariantCultureIgnoreCase)));
				case FilterConditions.InList:
					// CompareList returns false for a null property value, so both InList and
					// NotInList drop that row.
					return source.Where(v => (typedParsed && CompareList(prop.GetValue(v), typedVar, (one, two) => two.Contains(one))) || !typedParsed);
				case FilterConditions.NotInList:
					return source.Where(v => (typedParsed && CompareList(prop.GetValue(v), typedVar, (one, two) => !two.Contains(one))) || !typedParsed);
				case FilterConditions.IsNull:
					return source.Where(v => prop.GetValue(v) == null);
				case FilterConditions.IsNotNull:
					return source.Where(v => prop.GetValue(v) != null);
				case FilterConditions.Less:
					return source
						.Where(v =>
							(numberParsed && Convert.ToDouble(prop.GetValue(v)) < doubleVar) ||
							(dateParsed && prop.GetValue(v) != null && (System.DateTime)prop.GetValue(v) < dateVar) ||
							(!numberParsed && !dateParsed));
				case FilterConditions.Greater:
					return source
						.Where(v =>
							(numberParsed && Convert.ToDouble(prop.GetValue(v)) > doubleVar) ||
							(dateParsed && prop.GetValue(v) != null && (System.DateTime)prop.GetValue(v) > dateVar) ||
							(!numberParsed && !dateParsed));
				case FilterConditions.LessOrEqual:
					return source
						.Where(v =>
							(numberParsed && Convert.ToDouble(prop.GetValue(v)) <= doubleVar) ||
							(dateParsed && prop.GetValue(v) != null && (System.DateTime)prop.GetValue(v) <= dateVar) ||
							(!numberParsed && !dateParsed));
				case FilterConditions.GreaterOrEqual:
					return source
						.Where(v =>
							(numberParsed && Convert.ToDouble(prop.GetValue(v)) >= doubleVar) ||
							(dateParsed && prop.GetValue(v) != null && (System.DateTime)prop.GetValue(v) >= dateVar) ||
							(!numberParsed && !dateParsed));
				default:
					// The switch runs when the filter is built, so an unknown condition throws at
					// that point.
					throw new Exception($"Unknown condition {filterItem.Condition}");
			}
		}

		private static bool CheckEqual(object value, bool numberParsed, bool dateParsed, object typedVar, double numVar, System.DateTime dateVar) {
			if (dateParsed && value is System.DateTime) return (System.DateTime)value == dateVar;
			if (numberParsed && !(value is string)) return Convert.ToDouble(value) == numVar;
			return CStr(value).EqualsInvariant(typedVar.ToString());
		}

		private static bool CompareList(object itemVal, object filterVar, Func<object, IEnumerable<object>, bool> comparer) {
			if (itemVal == null) return false;
			var filterList = new List<object>();
			foreach (var v in filterVar as Array)
				filterList.Add(v);
			return comparer(itemVal, filterList);
		}

		private static string CStr(this object value) {
			// A decimal zero of any scale, such as 0.00m, becomes "0" so that it matches a filter
			// of 0 in CheckEqual's text branch.
			return value == null ? null : value is decimal dec && dec == decimal.Zero ? "0" : value.ToString();
		}

		private static bool CompareStrings(object itemVal, string filterVal, Func<string, string, bool> comparer) {
			return itemVal != null && comparer(itemVal.ToString(), filterVal);
		}

		#region Sql filter

		private static string CreateFilter(this IEnumerable<FilterItem> filterItems, Type model, string condition, bool forSqlite) {
			var props = model.GetPropertiesDict();
			// Null conditions, such as those for unknown fields, are skipped before joining.
			var result = filterItems?.Select(v => v.CreateCondition(props, forSqlite)).NoNulls().Join(" " + condition + " ");
			return result.Is() ? result : null;
		}

		private static string CreateCondition(this FilterItem item, Dictionary<string, PropertyInfo> model, bool forSqlite) {
			PropertyInfo prop;
			if (!model.TryGetValue(item.FieldName, out prop))
				return null;
			var type = prop.PropertyType.GetParseType(item.Condition);
			// String literals are upper-cased by ToSqlValue, so wrapping the field in upper()
			// makes the match ignore case.
			var field = type.IsStringType() ? $"upper({item.FieldName})" : item.FieldName;
			if (item.Condition == FilterConditions.InList || item.Condition == FilterConditions.NotInList) {
				var arrayType = prop.PropertyType.MakeArrayType();
				// Example: an int property with values "1" and "2" gives Field in (1,2); a string
				// property with "a" gives upper(Field) in ('A').
				var parsed = global::Common.BaseParamsParser.ParseType(arrayType, item.Values, null);
				var values = EnumerableExtensions.EnumerateArray(parsed)
					.Select(v => arrayType.ToSqlValue(v, forSqlite))
					.Join(",");
				return item.Condition == FilterConditions.NotInList ? $"{field} not in ({values})" : $"{field} in ({values})";
			}
			if (item.Condition == FilterConditions.IsNull)
				return $"{item.FieldName} is null";
			if (item.Condition == FilterConditions.IsNotNull)
				return $"{item.FieldName} is not null";
			var rawValue = item.Values.FirstOrDefault();
			// Relies on the order of FilterConditions, in which the text conditions come before
			// Equal; a numeric non-enum field whose value does not parse yields no condition.
			if (item.Condition >= FilterConditions.Equal && type.IsNumeric() && !type.IsEnumType(out _) && !BaseParamsParser.TryParse(type, rawValue, out _))
				return null;
			var value = type.ToSqlValue(rawValue, forSqlite);

			// Example: Name Contains "O'Brien" gives the literal 'O''BRIEN', GetContains strips
			// its quotes and the result is upper(Name) like '%OBRIEN%'; Price Greater "12.5" on a
			// decimal gives Price>12.5.
			return item.Condition < FilterConditions.Equal ? GetContains(item, value.ToString().ToUpperInvariant()) : $"{field}{GetSign(item.Condition)}{value}";
		}

		private static string ToSqlValue(this Type t, object value, bool forSqlite) {
			if (t.IsDate() || t == typeof(DateTime[]) || t == typeof(DateTime?[])) return ParseDate(BaseParamsParser.Parse<System.DateTime>(value), forSqlite);
			// A comma separator becomes a dot, so "12,5" is written as 12.5.
			if (t == typeof(decimal) || t == typeof(decimal?) || t == typeof(decimal[]) || t == typeof(decimal?[])) return value?.ToString().Replace(",", ".");
			// Each single quote is doubled inside the quoted literal.
			if (t.IsStringType()) return "'" + value?.ToString().ToUpperInvariant().Replace("'", "''") + "'";
			return value?.ToString();
		}

		private static string ParseDate(DateTime date, bool forSqlite) => forSqlite ? date.ToSqliteDateTime() : date.ToSqlDate();

		private static string GetSign(this FilterConditions condition) {
			switch (condition) {
				case FilterConditions.Less:
					return "<";
				case FilterConditions.LessOrEqual:
					return "<=";
				case FilterConditions.Greater:
					return ">";
				case FilterConditions.GreaterOrEqual:
					return ">=";
				case FilterConditions.NotEqual:
					return "!=";
			}
			return "=";
		}

		private static string GetContains(this FilterItem item, string value) {
			// Removes every quote, both the literal's outer quotes and the doubled ones, before
			// the value goes inside its own like pattern.
			value = value.Replace("'", "");
			switch (item.Condition) {
				case FilterConditions.NotStartsWith:
					return $"upper({item.FieldName}) not like '{value}%'";
				case FilterConditions.StartsWith:
					return $"upper({item.FieldName}) like '{value}%'";
				case FilterConditions.NotContains:
					return $"upper({item.FieldName}) not like '%{value}%'";
				case FilterConditions.Contains:
					return $"upper({item.FieldName}) like '%{value}%'";
			}
			throw new Exception("Incorrect FilterCondition for text");
		}

		private static bool IsStringType(this Type t) => t == typeof(string) || t == typeof(string[]);

		public static string CreateFilter<TModel>(this FilterExpr expr, bool forSqlite = false) => expr.CreateFilter(typeof(TModel), forSqlite);

		private static string CreateFilter(this FilterExpr expr, Type model, bool forSqlite) {
			var props = model.GetPropertiesDict();
			string Go(FilterExpr e, int parentPrec) {
				// OR binds at 1, AND at 2 and a leaf at 3; a term is wrapped in parentheses only
				// when it binds more loosely than its parent.
				int myPrec = e is FilterOr ? 1 : e is FilterAnd ? 2 : 3;
				string result;
				switch (e) {
					case FilterLeaf leaf:
						result = CreateCondition(leaf.Item, props, forSqlite) ?? string.Empty;
						break;
					case FilterAnd and:
						result = string.Join(" AND ", and.Terms.Select(t => Go(t, myPrec)).Where(x => !string.IsNullOrWhiteSpace(x)));
						break;
					case FilterOr oR:
						result = string.Join(" OR ", oR.Terms.Select(t => Go(t, myPrec)).Where(x => !string.IsNullOrWhiteSpace(x)));
						break;
					default:
						throw new NotSupportedException();
				}
				// An empty group is returned without parentheses, so its parent's filter drops it.
				if (result.IsNone()) return result;
				// Example: an And of (Or of a, b) and c gives (a OR b) AND c, while an Or of (And
				// of a, b) and c gives a AND b OR c, which SQL reads the same way.
				return myPrec < parentPrec ? $"({result})" : result;
			}
			// Starting from 0 leaves the outermost expression unwrapped.
			var filter = Go(expr, 0);
			return filter.Is() ? filter : null;
		}

		#endregion
	}
}
