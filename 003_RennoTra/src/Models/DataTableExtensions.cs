/*
 * Builds a DataTable by reflection, with one upper-cased column per selected property and one row
 * per item. Nullable<T> property types are unwrapped, because DataColumn takes the underlying
 * type, and nullability sets AllowDBNull.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace RennoTra.Models
{
    public static class DataTableExtensions
    {
        public static DataTable AsDataTable<T>(this IEnumerable<T> items, IEnumerable<string> fields = null)
        {
            if (items == null)
            {
                return null;
            }

            var type = typeof(T);
            // Without a field list, the columns come from the runtime type of the first item, so
            // derived properties are included. An empty sequence falls back to T.
            if (!fields.HasAny())
            {
                type = items.Any() ? items.First().GetType() : typeof(T);
                fields = type.GetPropertyNames();
            }

            var properties = GetProperties(fields, type);
            var tb = new DataTable();
            tb.Columns.AddRange(properties.Select(p => new DataColumn(p.Name.ToUpper(), p.Type()) { AllowDBNull = p.IsNullable() }).ToArray());
            foreach (var item in items)
            {
                tb.Rows.Add(properties.Select(p => p.GetValue(item, null)).ToArray());
            }

            return tb;
        }

        private static List<PropertyInfo> GetProperties(IEnumerable<string> fields, Type type)
        {
            // No fields, or "*" as the first field, selects every public property. Otherwise names
            // match case-insensitively and keep the requested order, and unknown names are
            // dropped.
            if (fields == null || !fields.Any() || fields?.FirstOrDefault() == "*")
            {
                return type.GetProperties().ToList();
            }

            var allProps = type.GetProperties();
            return fields.Select(field => allProps.FirstOrDefault(p => p.Name.Equals(field, StringComparison.InvariantCultureIgnoreCase))).Where(prop => prop != null).ToList();
        }

        private static Type Type(this PropertyInfo prop)
        {
            var t = prop.PropertyType;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return t.GetGenericArguments()[0];
            }

            return prop.PropertyType;
        }
    }
}
