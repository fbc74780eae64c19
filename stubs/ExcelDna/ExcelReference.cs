// Stand-in for Excel-DNA's ExcelReference: a reference (rows, columns, sheet id) to cells of the
// in-memory Excel; GetValue and SetValue read and write its sheet. Sheet id zero is the active sheet.
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.ExcelApi;

namespace ExcelDna.Integration
{
    public class ExcelReference : IEquatable<ExcelReference>
    {
        private readonly List<ExcelReference> _areas;

        public ExcelReference(int row, int column) : this(row, row, column, column) { }

        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast) : this(rowFirst, rowLast, columnFirst, columnLast, IntPtr.Zero) { }

        public ExcelReference(int rowFirst, int rowLast, int columnFirst, int columnLast, IntPtr sheetId)
        {
            RowFirst = rowFirst; RowLast = rowLast;
            ColumnFirst = columnFirst; ColumnLast = columnLast;
            SheetId = sheetId;
        }

        /// <summary>A reference of several areas on one sheet.</summary>
        public ExcelReference(int[][] areas, IntPtr sheetId) : this(areas[0][0], areas[0][1], areas[0][2], areas[0][3], sheetId)
        {
            _areas = areas.Select(a => new ExcelReference(a[0], a[1], a[2], a[3], sheetId)).ToList();
        }

        /// <summary>Zero-based, as in Excel's C API.</summary>
        public int RowFirst { get; }
        public int RowLast { get; }
        public int ColumnFirst { get; }
        public int ColumnLast { get; }
        public IntPtr SheetId { get; }

        public List<ExcelReference> InnerReferences => _areas ?? new List<ExcelReference> { this };

        /// <summary>The value of the cell, or an object[,] of the values of a block.</summary>
        public object GetValue() => Values.FromCell(ToCells().Value);

        public bool SetValue(object value)
        {
            ToCells().Value = Values.ToCell(value);
            return true;
        }

        internal Range ToCells() => Host.Range(Host.Sheet(SheetId), RowFirst, ColumnFirst, RowLast, ColumnLast);

        public bool Equals(ExcelReference other) => other != null && RowFirst == other.RowFirst && RowLast == other.RowLast
            && ColumnFirst == other.ColumnFirst && ColumnLast == other.ColumnLast && SheetId == other.SheetId;

        public override bool Equals(object obj) => Equals(obj as ExcelReference);

        public override int GetHashCode() => ((RowFirst * 397 ^ RowLast) * 397 ^ ColumnFirst) * 397 ^ ColumnLast ^ SheetId.GetHashCode();

        public override string ToString() => $"({RowFirst},{ColumnFirst}):({RowLast},{ColumnLast}) sheet {SheetId}";
    }

    /// <summary>The link from Excel-DNA's side to the in-memory Excel that ExcelDnaUtil.Application hands out.</summary>
    internal static class Host
    {
        public static AppData App => ((Application)ExcelDnaUtil.Application).D;

        public static SheetData Sheet(IntPtr id)
        {
            if (id == IntPtr.Zero) return App.Active?.ActiveSheet ?? throw new XlCallException(XlCall.XlReturn.XlReturnFailed);
            return App.Books.SelectMany(b => b.Sheets).FirstOrDefault(s => s.Id == id) ?? throw new XlCallException(XlCall.XlReturn.XlReturnFailed);
        }

        public static Range Range(SheetData s, int r1, int c1, int r2, int c2)
        {
            if (r1 < 0 || c1 < 0 || r2 < r1 || c2 < c1 || r2 >= A1.MaxRows || c2 >= A1.MaxCols) throw new XlCallException(XlCall.XlReturn.XlReturnFailed);
            return new Range(s, new Rect(r1 + 1, c1 + 1, r2 + 1, c2 + 1));
        }

        public static ExcelReference Reference(Range r) => new ExcelReference(r.Rects.Select(q => new[] { q.R1 - 1, q.R2 - 1, q.C1 - 1, q.C2 - 1 }).ToArray(), r.S.Id);
    }
}
