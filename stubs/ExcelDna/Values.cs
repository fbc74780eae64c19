// Stand-in for Excel-DNA's value types (ExcelDna.Integration): ExcelError, ExcelEmpty, ExcelMissing,
// and the conversion between them and the cell values of the in-memory Excel (NetOffice stand-in).
using System;
using NetOffice.ExcelApi;

namespace ExcelDna.Integration
{
    public enum ExcelError
    {
        ExcelErrorNull = 0,
        ExcelErrorDiv0 = 7,
        ExcelErrorValue = 15,
        ExcelErrorRef = 23,
        ExcelErrorName = 29,
        ExcelErrorNum = 36,
        ExcelErrorNA = 42,
        ExcelErrorGettingData = 43
    }

    /// <summary>An empty cell.</summary>
    public sealed class ExcelEmpty
    {
        public static readonly ExcelEmpty Value = new ExcelEmpty();
        private ExcelEmpty() { }
        public override string ToString() => "";
    }

    /// <summary>An argument left out of a worksheet function call.</summary>
    public sealed class ExcelMissing
    {
        public static readonly ExcelMissing Value = new ExcelMissing();
        private ExcelMissing() { }
        public override string ToString() => "";
    }

    internal static class Values
    {
        /// <summary>A cell's value as Excel-DNA hands it on: double, string, bool, ExcelError or ExcelEmpty.</summary>
        public static object FromCell(object v)
        {
            switch (v)
            {
                case null: return ExcelEmpty.Value;
                case DateTime d: return d.ToOADate();
                case int code when code >= Cell.ErrorBase && code < Cell.ErrorBase + 100: return (ExcelError)(code - Cell.ErrorBase);
                case object[,] a:
                    var r = new object[a.GetLength(0), a.GetLength(1)];
                    for (var i = 0; i < r.GetLength(0); i++)
                        for (var j = 0; j < r.GetLength(1); j++)
                            r[i, j] = FromCell(a[a.GetLowerBound(0) + i, a.GetLowerBound(1) + j]);
                    return r;
                default: return v;
            }
        }

        /// <summary>An Excel-DNA value as the cell keeps it.</summary>
        public static object ToCell(object v)
        {
            switch (v)
            {
                case ExcelEmpty _: case ExcelMissing _: return null;
                case ExcelError e: return Cell.ErrorBase + (int)e;
                case object[,] a:
                    var r = new object[a.GetLength(0), a.GetLength(1)];
                    for (var i = 0; i < r.GetLength(0); i++)
                        for (var j = 0; j < r.GetLength(1); j++)
                            r[i, j] = ToCell(a[a.GetLowerBound(0) + i, a.GetLowerBound(1) + j]);
                    return r;
                default: return v;
            }
        }
    }
}
