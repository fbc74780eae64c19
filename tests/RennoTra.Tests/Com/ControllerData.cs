using System;
using System.Linq;
using RennoTra.Common;

namespace RennoTra.Tests.Com
{
    /// <summary>Records and readings that the controller COM class tests share.</summary>
    internal static class ControllerData
    {
        public const string Inn1 = "7700007910", Inn2 = "7700007928";

        /// <summary>The instruments of ComData.Seed and two companies in the companies cache (fininstid 7901, 7902).</summary>
        public static void Companies(AddinFixture addin)
        {
            ComData.Seed(addin);
            addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 7901, inn = Inn1, ogrn = "1027700079101", shortname_rus = "Компания1" },
                new { fininstid = 7902, inn = Inn2, ogrn = "1027700079202", shortname_rus = "Компания2" });
        }

        /// <summary>The fields of a table's rows: rows joined by "/", values by "|".</summary>
        public static string Rows(object table, params string[] fields)
        {
            var result = (ITableResult)table;
            if (result.Errors.Count > 0)
                return "error: " + result.Errors.Item(0);
            return string.Join("/", Enumerable.Range(0, result.Rows.Count).Select(i => string.Join("|", result.Rows.Item(i).Values(fields))));
        }

        /// <summary>A table's first error, or the rows of the fields if there is none.</summary>
        public static string Error(object table) => ((ITableResult)table).Errors.Count > 0 ? ((ITableResult)table).Errors.Item(0) : "no error: " + ComData.Text(table);

        /// <summary>A VBA array as one argument (C# would spread an object[] over the params).</summary>
        public static object List(params object[] items) => items;

        public static int Count(object table) => ((ITableResult)table).Rows.Count;
    }
}
