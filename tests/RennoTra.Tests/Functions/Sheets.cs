using System;
using NetOffice.ExcelApi;

namespace RennoTra.Tests.Functions
{
    /// <summary>What the worksheet-function tests do in Excel around a call.</summary>
    internal static class Sheets
    {
        /// <summary>
        /// A new workbook whose active cell, the one the next call comes from, is <paramref name="caller"/>;
        /// the add-in's memory cache is emptied as a user does it (AddinSystem.ClearCache), so the call reads
        /// the records the test wrote.
        /// </summary>
        public static void NewSheet(this AddinFixture addin, string caller = "A1")
        {
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", "MemoryCache");
            addin.OnExcelThread(() =>
            {
                addin.Host.Excel.Workbooks.Add();
                addin.Host.ActiveSheet.Range(caller).Select();
            });
        }

        /// <summary>Types the values into the cells from <paramref name="first"/> down and hands back their range.</summary>
        public static Range Column(this AddinFixture addin, string first, params object[] values) => addin.OnExcelThread(() =>
        {
            var start = addin.Host.ActiveSheet.Range(first);
            for (var i = 0; i < values.Length; i++)
                start.Offset(i, 0).Value = values[i];
            return addin.Host.ActiveSheet.Range(start, start.Offset(values.Length - 1, 0));
        });

        public static double Number(object value) => Convert.ToDouble(value);
    }
}
