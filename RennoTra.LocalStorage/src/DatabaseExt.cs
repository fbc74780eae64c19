/*
 * Builds the SQLite statements and parameter bindings that repositories use, all derived by
 * reflection from a model type's properties. CreateModelSql, CreateIndexesSql and the insert,
 * replace and update builders read RepoTableName, PrimaryKey and [Index] attributes from an
 * IRepository and turn each non-ignored property into a column or an @Name parameter.
 * GenericCommand<T> uses CreateParameters and SetParameters to bind a model's values, and
 * ExecuteReader<T> maps rows back by column name through ToType. Column types come from
 * GetSqlType, so a model property of a type it does not know makes table creation throw.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Indicator;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Models;

namespace RennoTra.LocalStorage
{  
    public static class DatabaseExt
    {
        private const string SQLITE_TEXT = "TEXT";
        private const string SQLITE_INT = "INTEGER";
        private const string SQLITE_REAL = "REAL";

        /// <summary>
        /// Looks a column up by name; when GetOrdinal reports -1 the result is null rather than a
        /// value.
        /// </summary>
        internal static object GetByName(this IDataReader reader, string fieldName)
        {
            var ordinal = reader.GetOrdinal(fieldName);
            return ordinal == -1 ? null : reader.GetValue(ordinal);
        }
        
        public static IDbCommand CreateCommand(this IDbConnection connection, string commandText)
        {
            var cmd = connection.CreateCommand();
            cmd.CommandText = commandText;
            return cmd;
        }
        
        /// <summary>
        /// Wraps the connection in a GenericCommand&lt;T&gt;, whose parameters are bound from a T
        /// instance when the command first runs.
        /// </summary>
        internal static GenericCommand<T> CreateCommand<T>(this IDbConnection connection, string commandText) where T : new()
        {
            return new GenericCommand<T>(connection) { CommandText = commandText };
        }        

        /// <summary>
        /// Produces one column per non-ignored property, typed by GetSqlType and suffixed by
        /// GetPrimaryKey; for example, Id (int) and Name (string) with key Id give CREATE TABLE IF
        /// NOT EXISTS t (Id INTEGER PRIMARY KEY,Name TEXT NULL).
        /// </summary>
        internal static string CreateModelSql(this IRepository repo)
        {
            var props = repo.GetModelType().GetPropertiesDict().WithoutPagingBase().Values
                .Where(v => !v.IgnoreProperty())
                .Select(v => $"{v.Name} {v.PropertyType.GetSqlType()}{v.GetPrimaryKey(repo.PrimaryKey)}")
                .Join(",");
            return $"CREATE TABLE IF NOT EXISTS {repo.RepoTableName} ({props})";
        }

        /// <summary>
        /// Makes one CREATE INDEX statement per [Index] attribute on the repository class and skips
        /// any index already listed in sqlite_master. The Select is lazy, so these lookups run only
        /// when ToArray materializes the result, while cn must still be open.
        /// </summary>
        internal static string[] CreateIndexesSql(this IRepository repo, IDbConnection cn)
        {
            var result = repo.GetType().GetCustomAttributes<IndexAttribute>().Select(v =>
            {
                var indexName = $"idx_{repo.RepoTableName}_{v.IndexFields.Join("_")}";
                using (var cmd = cn.CreateCommand("SELECT name FROM sqlite_master WHERE type='index' AND name=@name"))
                {
                    var p = cmd.CreateParameter();
                    p.ParameterName = "@name";
                    p.Value = indexName;
                    cmd.Parameters.Add(p);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // An existing index yields null, which NoNulls then drops, so calling this
                        // again on an unchanged database returns an empty array.
                        if (reader.Read()) return null;
                    }
                }
                return $"CREATE INDEX {indexName} ON {repo.RepoTableName} ({v.IndexFields.Join(",")})";
            }).NoNulls();
            return result.ToArray();
        }

        /// <summary>
        /// In SQLite, REPLACE deletes any row that conflicts on a unique or primary key and inserts
        /// the new one, which makes it an upsert over every non-ignored column.
        /// </summary>
        internal static string CreateReplaceSql<T>(this IRepository repo)
        {
            return repo.CreateInsertOrReplaceSql<T>("REPLACE");
        }

        internal static string CreateInsertSql<T>(this IRepository repo, params string[] columnNames)
        {
            return repo.CreateInsertOrReplaceSql<T>("INSERT", columnNames);
        }

        // командой может быть insert или replace
        private static string CreateInsertOrReplaceSql<T>(this IRepository repo, string command, params string[] columnNames)
        {
            // An empty columnNames list means every non-ignored property is used; otherwise only
            // the named ones are kept. For example, passing Name gives INSERT INTO t (Name) values
            // (@Name).
            var colsHash = columnNames.ToHashSetInvariant();
            var list = typeof(T).GetPropertiesDict().WithoutPagingBase().Values.Where(v =>
                (colsHash.HasNothing() || colsHash.Contains(v.Name)) && !v.IgnoreProperty()).ToList();
            var names = string.Join(",", list.Select(v=>v.Name));
            var values = string.Join(",", list.Select(v=>"@" + v.Name));

            return $"{command} INTO {repo.RepoTableName} ({names}) values ({values})";
        }

        /// <summary>
        /// ROWID is SQLite's implicit row id, so it is never declared or written; ExecuteReader
        /// filters only ProviderIgnore, so a ROWID property is still filled on reads.
        /// </summary>
        internal static bool IgnoreProperty(this PropertyInfo property)
        {
            return property.Name.EqualsInvariant("ROWID") ||
                   property.HasAttribute<ProviderIgnoreAttribute>();
        }

        internal static string CreateUpdateSql<T>(this IRepository repo, params string[] columnNames)
        {
            var colsHash = columnNames.ToHashSetInvariant();

            var pKey = repo.PrimaryKey;
            var paramsList = typeof(T).GetPropertiesDict().WithoutPagingBase().Where(v =>
                (pKey.IsNone() || !v.Key.EqualsInvariant(pKey)) && (colsHash.HasNothing() || colsHash.Contains(v.Key)) &&
                !v.Value.IgnoreProperty()).Select(v =>$"{v.Value.Name}=@{v.Value.Name}");
            return paramsList.Join(", ");
        }

        internal static Dictionary<string, IDbDataParameter> CreateParameters<T>(this GenericCommand<T> command, T values) where T : new()
        {
            var sqliteCmd = command.SqliteCommand as SQLiteCommand;
            var dict = new Dictionary<string, IDbDataParameter>(StringComparer.InvariantCultureIgnoreCase);
            typeof(T).GetPropertiesDict().WithoutPagingBase().Values.Where(v => !v.IgnoreProperty())
                .ForEach(v => dict[v.Name] = sqliteCmd.Parameters.AddWithValue("@" + v.Name, v.GetValue(values)));
            return dict;
        }

        /// <summary>
        /// Updates only parameters already in the map, so properties without a parameter are
        /// skipped. A null value becomes DBNull.Value because ADO.NET sends SQL NULL only as
        /// DBNull.
        /// </summary>
        internal static void SetParameters(this Dictionary<string, IDbDataParameter> parameters, object data, IEnumerable<PropertyInfo> modelProps)
        {
            modelProps.ForEach(v =>
            {
                if (parameters.TryGetValue(v.Name, out var p))
                    p.Value = v.GetValue(data) ?? DBNull.Value;
            });
        }

        /// <summary>
        /// A null dictionary adds nothing. Each call appends parameters, so calling it twice with
        /// the same keys adds duplicates.
        /// </summary>
        internal static void SetParameters(this IDbCommand command, Dictionary<string, object> parameters)
        {
            parameters?.ForEach(v =>
            {
                var p = command.CreateParameter();
                p.ParameterName = v.Key;
                p.Value = v.Value;
                command.Parameters.Add(p);
            });
        }

        /// <summary>
        /// Builds one T per row by setting every property not marked ProviderIgnore from the column
        /// of the same name. All rows are copied into a list before the reader is disposed, so the
        /// result stays usable after the using block ends.
        /// </summary>
        internal static IEnumerable<T> ExecuteReader<T>(this IDbCommand cmd) where T : class, new()
        {
            var fields = typeof(T).GetPropertiesDict().WithoutPagingBase().Values.Where(v => !v.HasAttribute<ProviderIgnoreAttribute>());
            T ReadItem(IDataReader reader)
            {
                var item = new T();
                foreach (var field in fields)
                {
                    // A missing or unreadable column falls back to null through SuppressException,
                    // so that property is set to its default.
                    var value = SystemExtensions.SuppressException(() => reader.GetByName(field.Name), null, "ExecuteReader");
                    if (value == DBNull.Value) value = null;
                    field.SetValue(item, field.PropertyType.ToType(value));
                }
                return item;
            }

            using (var reader = cmd.ExecuteReader())
            {
                var result = new List<T>();
                while (reader.Read())
                    result.Add(ReadItem(reader));
                return result;
            }
        }

        /// <summary>
        /// Converts a SQLite value to the property's type. For example, an INTEGER that comes back
        /// as a long becomes an int, or a bool through Convert.ToBoolean (1 gives true), and a TEXT
        /// date is parsed. A Nullable&lt;enum&gt; is not IsEnum itself, so it reaches the
        /// underlying-type branch. long, double and string values are returned unchanged.
        /// </summary>
        private static object ToType(this Type propType, object value)
        {
            if (value == null) return null;
            if (propType.IsEnum) return Enum.ToObject(propType, value);
            if (propType == typeof(decimal) || propType == typeof(decimal?)) return Convert.ToDecimal(value);
            if (propType == typeof(bool) || propType == typeof(bool?)) return Convert.ToBoolean(value);
            if (propType == typeof(int) || propType == typeof(int?)) return Convert.ToInt32(value);
            if (propType == typeof(short) || propType == typeof(short?)) return Convert.ToInt16(value);
            if (propType == typeof(float) || propType == typeof(float?)) return Convert.ToSingle(value);
            // Dates are stored as TEXT, so the value is cast to string; text that does not parse
            // gives null.
            if (propType == typeof(DateTime) || propType == typeof(DateTime?)) return DateTime.TryParse((string)value, out var v) ? (object)v : null;
            var underlyingType = Nullable.GetUnderlyingType(propType);
            if (underlyingType != null)
                return underlyingType.ToType(value);
            return value;
        }

        /// <summary>
        /// Maps CLR types to SQLite storage classes: text and dates to TEXT, integral types, bool
        /// and enums to INTEGER, floating and decimal types to REAL. A Nullable&lt;enum&gt; reaches
        /// INTEGER through the underlying-type check.
        /// </summary>
        private static string GetSqlType(this Type type)
        {
            if (type == typeof(string) || 
                type == typeof(DateTime) || 
                type == typeof(DateTime?))
                return SQLITE_TEXT;
            if (type == typeof(int) || 
                type == typeof(int?) || 
                type == typeof(long) || 
                type == typeof(long?) || 
                type == typeof(short) || 
                type == typeof(short?) || 
                type == typeof(bool) || 
                type == typeof(bool?) || 
                type.IsEnum)
                return SQLITE_INT;
            if (type == typeof(double) || 
                type == typeof(double?) || 
                type == typeof(decimal) || 
                type == typeof(decimal?) || 
                type == typeof(float) || 
                type == typeof(float?))
                return SQLITE_REAL;
            var underlyingType = Nullable.GetUnderlyingType(type);
            if (underlyingType != null)
                return underlyingType.GetSqlType();
            // Any other property type, such as a Guid or byte array, stops CreateModelSql with
            // this exception.
            throw new Exception($"GetSqlType: unhandled type {type}");
        }

        /// <summary>
        /// Only the column whose name equals the repository key gets PRIMARY KEY; every other
        /// column is declared nullable.
        /// </summary>
        private static string GetPrimaryKey(this PropertyInfo property, string primaryKey)
        {
            return property.Name.EqualsInvariant(primaryKey) ? " PRIMARY KEY" : " NULL";
        }
    }
}
