// Stand-in for NetOffice.ExcelApi.Range: one or more rectangles of cells of an in-memory worksheet.
// Values written read back (a block reads as a 1-based object[,]), formulas are kept as text (and
// computed by Application.FormulaEvaluator when one is set), formats are kept as plain properties.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    internal enum RangeKind { Cells, Rows, Columns }

    /// <summary>The call forms of Range's parameterized properties (Address(false, false) beside Address).</summary>
    public abstract class RangeBase : COMObject
    {
        protected RangeBase() { }
        protected RangeBase(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public string Address(object rowAbsolute = null, object columnAbsolute = null, object referenceStyle = null, object external = null, object relativeTo = null)
            => ((Range)this).GetAddress(rowAbsolute as bool? ?? true, columnAbsolute as bool? ?? true, external as bool? ?? false);

        /// <summary>An address relative to this range's corner ("A1" is the corner itself).</summary>
        public Range Range(object cell1, object cell2 = null)
        {
            var me = (Range)this;
            Range at(object o)
            {
                if (o is Range r) return r;
                if (!A1.TryParseAreas((string)o, out var qs)) throw new COMException($"Range '{o}' is not valid.");
                return new Range(me.S, qs.Select(q => new Rect(q.R1 + me.Row - 1, q.C1 + me.Column - 1, q.R2 + me.Row - 1, q.C2 + me.Column - 1)).ToArray());
            }
            return cell2 == null ? at(cell1) : me.S.W.Range(at(cell1), at(cell2));
        }
    }

    public class Range : RangeBase, IEnumerable<Range>, IFormats
    {
        internal readonly SheetData S;
        internal readonly Rect[] Rects;
        internal readonly RangeKind Kind;
        internal static Range Clipboard;

        internal Range(SheetData s, Rect q, RangeKind kind = RangeKind.Cells) : this(s, new[] { q }, kind) { }

        internal Range(SheetData s, Rect[] rects, RangeKind kind = RangeKind.Cells)
        {
            S = s; Rects = rects; Kind = kind;
            s?.Ranges.Add(new WeakReference<Range>(this));
        }

        public Range(COMObject comProxy) : this(null, comProxy) { }

        public Range(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            var r = UnderlyingObject as Range ?? throw new COMException("The object is not a range.");
            S = r.S; Rects = r.Rects; Kind = r.Kind;
        }

        private Rect Q => Rects[0];
        private AppData App => S.Book.App;

        public override bool Equals(object obj) => Unwrap(obj) is Range r && r.S == S && r.Rects.SequenceEqual(Rects);
        public override int GetHashCode() => S.GetHashCode() ^ Q.GetHashCode();

        public Application Application => App.W;
        public Worksheet Worksheet => S.W;
        public object Parent => S.W;
        public int Row => Q.R1;
        public int Column => Q.C1;
        public Range Rows => new Range(S, Rects, RangeKind.Rows);
        public Range Columns => new Range(S, Rects, RangeKind.Columns);
        public Range Cells => new Range(S, Rects);
        public Range EntireRow => new Range(S, Rects.Select(q => new Rect(q.R1, 1, q.R2, A1.MaxCols)).ToArray(), RangeKind.Rows);
        public Range EntireColumn => new Range(S, Rects.Select(q => new Rect(1, q.C1, A1.MaxRows, q.C2)).ToArray(), RangeKind.Columns);
        public Areas Areas => new Areas(Rects.Select(q => new Range(S, q)).ToList());
        /// <summary>
        /// A range of more than int.MaxValue cells, such as a whole sheet, gives int.MaxValue here;
        /// Excel raises an overflow error from Count and needs CountLarge for such a range.
        /// </summary>
        public int Count => (int)Math.Min(int.MaxValue, Size);
        public object CountLarge => Size;
        private long Size => Rects.Sum(q => Kind == RangeKind.Rows ? q.Rows : Kind == RangeKind.Columns ? q.Cols : (long)q.Rows * q.Cols);

        /// <summary>A cell (row, column counted from this range's corner), or the n-th cell, row or column.</summary>
        public Range this[object rowIndex, object columnIndex = null]
        {
            get
            {
                // An address ("91:92", "A1") names cells relative to this range, as Rows("91:92") in Excel.
                if (rowIndex is string address && !address.All(char.IsDigit) && (columnIndex == null || columnIndex == Type.Missing)) return Range(address);
                var i = Convert.ToInt32(rowIndex);
                // The column goes by its number or, as in Excel, its letters ("A").
                if (columnIndex != null && columnIndex != Type.Missing)
                    return At(Q.R1 + i - 1, Q.C1 + (columnIndex is string letters && !letters.All(char.IsDigit) ? A1.ColIndex(letters) : Convert.ToInt32(columnIndex)) - 1);
                switch (Kind)
                {
                    case RangeKind.Rows: return new Range(S, new Rect(Q.R1 + i - 1, Q.C1, Q.R1 + i - 1, Q.C2));
                    case RangeKind.Columns: return new Range(S, new Rect(Q.R1, Q.C1 + i - 1, Q.R2, Q.C1 + i - 1));
                    default: return At(Q.R1 + (i - 1) / Q.Cols, Q.C1 + (i - 1) % Q.Cols);
                }
            }
        }

        private Range At(int r, int c) => new Range(S, new Rect(r, c, r, c));

        public IEnumerator<Range> GetEnumerator()
        {
            foreach (var q in Rects)
                if (Kind == RangeKind.Rows) for (var r = q.R1; r <= q.R2; r++) yield return new Range(S, new Rect(r, q.C1, r, q.C2));
                else if (Kind == RangeKind.Columns) for (var c = q.C1; c <= q.C2; c++) yield return new Range(S, new Rect(q.R1, c, q.R2, c));
                else for (var r = q.R1; r <= q.R2; r++) for (var c = q.C1; c <= q.C2; c++) yield return At(r, c);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public Range Offset(object rowOffset = null, object columnOffset = null)
        {
            int dr = rowOffset == null ? 0 : Convert.ToInt32(rowOffset), dc = columnOffset == null ? 0 : Convert.ToInt32(columnOffset);
            return new Range(S, new Rect(Q.R1 + dr, Q.C1 + dc, Q.R2 + dr, Q.C2 + dc));
        }

        public Range Resize(object rowSize = null, object columnSize = null)
        {
            int rows = rowSize == null ? Q.Rows : Convert.ToInt32(rowSize), cols = columnSize == null ? Q.Cols : Convert.ToInt32(columnSize);
            if (rows < 1 || cols < 1) throw new COMException("Resize needs at least one row and one column.");
            return new Range(S, new Rect(Q.R1, Q.C1, Q.R1 + rows - 1, Q.C1 + cols - 1));
        }

        /// <summary>Ctrl+arrow: the edge of the filled block, or the next filled cell, or the sheet's edge.</summary>
        public Range End(XlDirection direction)
        {
            bool vertical = direction == XlDirection.xlUp || direction == XlDirection.xlDown;
            int step = direction == XlDirection.xlDown || direction == XlDirection.xlToRight ? 1 : -1;
            int pos = vertical ? Q.R1 : Q.C1, max = vertical ? A1.MaxRows : A1.MaxCols;
            var filled = new HashSet<int>(S.Cells.Where(kv => !kv.Value.IsEmpty && (vertical ? kv.Key.C == Q.C1 : kv.Key.R == Q.R1)).Select(kv => vertical ? kv.Key.R : kv.Key.C));
            int next = pos + step;
            if (filled.Contains(pos) && filled.Contains(next))
                while (filled.Contains(next + step)) next += step;
            else
            {
                var ahead = filled.Where(p => step > 0 ? p > pos : p < pos).ToList();
                next = ahead.Count == 0 ? (step > 0 ? max : 1) : step > 0 ? ahead.Min() : ahead.Max();
            }
            next = Math.Max(1, Math.Min(max, next));
            return vertical ? At(next, Q.C1) : At(Q.R1, next);
        }

        internal string GetAddress(bool rowAbs, bool colAbs, bool external) =>
            (external ? A1.SheetPrefix(S.Book.Name, S.Name) : "") + string.Join(",", Rects.Select(q => A1.Address(q, rowAbs, colAbs)));

        public new string Address => GetAddress(true, true, false);

        public string AddressLocal(object rowAbsolute = null, object columnAbsolute = null, object referenceStyle = null, object external = null)
            => GetAddress(rowAbsolute as bool? ?? true, columnAbsolute as bool? ?? true, external as bool? ?? false);

        // ---- values and formulas ----

        public object Value { get => Read(false); set => Write(value, false); }
        public object Value2 { get => Read(true); set => Write(value, false); }
        /// <summary>
        /// Only the value goes into the text, so NumberFormat and column width play no part: 1.5
        /// with the format "0.00" does not come out as the "1.50" that Excel shows.
        /// </summary>
        public object Text => A1.Text(Read(false));

        public object Formula
        {
            get => ReadEach((r, c, cell) => cell?.Formula ?? A1.Text(cell?.Value));
            set => Write(value, true);
        }

        public object FormulaR1C1
        {
            get => ReadEach((r, c, cell) => cell?.Formula != null ? A1.ToR1C1(cell.Formula, r, c) : A1.Text(cell?.Value));
            set => Write(value is string s ? (object)A1.FromR1C1(s, Q.R1, Q.C1) : value, true);
        }

        public object HasFormula
        {
            get
            {
                var all = AllCells().Select(p => S.Find(p.R, p.C)?.Formula != null).Distinct().ToList();
                return all.Count == 1 ? (object)all[0] : null;
            }
        }

        private object Read(bool value2) => ReadEach((r, c, cell) => value2 && cell?.Value is DateTime d ? d.ToOADate() : cell?.Value);

        private object ReadEach(Func<int, int, Cell, object> get)
        {
            if (Q.Rows == 1 && Q.Cols == 1) return get(Q.R1, Q.C1, S.Find(Q.R1, Q.C1));
            var a = (object[,])Array.CreateInstance(typeof(object), new[] { Q.Rows, Q.Cols }, new[] { 1, 1 });
            for (var r = 0; r < Q.Rows; r++)
                for (var c = 0; c < Q.Cols; c++)
                    a[r + 1, c + 1] = get(Q.R1 + r, Q.C1 + c, S.Find(Q.R1 + r, Q.C1 + c));
            return a;
        }

        private void Write(object value, bool formula)
        {
            if (value is Array arr && arr.Rank <= 2)
            {
                int rows = arr.Rank == 2 ? arr.GetLength(0) : 1, cols = arr.Rank == 2 ? arr.GetLength(1) : arr.Length;
                for (var r = 0; r < Q.Rows; r++)
                    for (var c = 0; c < Q.Cols; c++)
                    {
                        var v = r < rows && c < cols
                            ? arr.Rank == 2 ? arr.GetValue(arr.GetLowerBound(0) + r, arr.GetLowerBound(1) + c) : arr.GetValue(arr.GetLowerBound(0) + c)
                            : Cell.ErrorBase + 42;
                        Set(Q.R1 + r, Q.C1 + c, v, formula);
                    }
            }
            else
                foreach (var (r, c) in AllCells()) Set(r, c, value, formula);
            if (App.EnableEvents) App.SheetChange?.Invoke(S.W, this);
        }

        private void Set(int r, int c, object v, bool formula)
        {
            var cell = S.Cell(r, c);
            if (v is string s && s.Length > 1 && s[0] == '=')
            {
                cell.Formula = s;
                cell.Value = null;
                // With manual calculation or with no FormulaEvaluator set, the formula cell keeps
                // a null value, so Value reads empty, whereas Excel computes a formula when it is
                // entered, even under manual calculation.
                if (App.Calculation != XlCalculation.xlCalculationManual && ExcelApi.Application.FormulaEvaluator != null)
                    cell.Value = ExcelApi.Application.FormulaEvaluator(At(r, c));
                return;
            }
            cell.Formula = null;
            // A formula that is a number is the number, as when it is typed.
            if (formula && v is string t && double.TryParse(t, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var number))
                v = number;
            cell.Value = Normalize(v);
        }

        /// <summary>Excel keeps numbers as double, an empty string as an empty cell.</summary>
        private static object Normalize(object v)
        {
            switch (v)
            {
                case null: case DBNull _: return null;
                case string s: return s.Length == 0 ? null : s;
                case bool _: case DateTime _: case double _: return v;
                case Enum e: return Convert.ToDouble(e);
                case int i when i <= Cell.ErrorBase + 2050 && i >= Cell.ErrorBase: return i;
                case IConvertible n when !(n is char): return Convert.ToDouble(n);
                default: return v.ToString();
            }
        }

        private IEnumerable<(int R, int C)> AllCells()
        {
            foreach (var q in Rects)
                if ((long)q.Rows * q.Cols > 100000)
                    foreach (var k in S.Cells.Keys.Where(k => q.Contains(k.R, k.C)).ToList()) yield return k;
                else
                    for (var r = q.R1; r <= q.R2; r++) for (var c = q.C1; c <= q.C2; c++) yield return (r, c);
        }

        public void ClearContents()
        {
            foreach (var (r, c) in AllCells()) { var cell = S.Find(r, c); if (cell != null) { cell.Value = null; cell.Formula = null; } }
            if (App.EnableEvents) App.SheetChange?.Invoke(S.W, this);
        }

        public void Clear()
        {
            foreach (var p in AllCells().ToList()) S.Cells.Remove(p);
            S.Merges.RemoveAll(m => Rects.Any(q => q.Overlaps(m)));
            if (App.EnableEvents) App.SheetChange?.Invoke(S.W, this);
        }

        /// <summary>
        /// Only cell-level formats are dropped; formats kept per row or column (set when whole rows
        /// or columns were formatted) stay in RowF and ColF, so GetF still finds them and a cleared
        /// whole column keeps its NumberFormat, unlike Excel's ClearFormats.
        /// </summary>
        public void ClearFormats() { foreach (var (r, c) in AllCells()) { var cell = S.Find(r, c); if (cell != null) cell.F = null; } }

        public void ClearComments() { foreach (var (r, c) in AllCells()) { var cell = S.Find(r, c); if (cell != null) cell.Comment = null; } }

        // ---- formats ----

        private bool WholeColumns(Rect q) => q.R1 == 1 && q.R2 == A1.MaxRows;
        private bool WholeRows(Rect q) => q.C1 == 1 && q.C2 == A1.MaxCols;

        internal object GetF(string key, object dflt = null)
        {
            object v = null;
            if (S.Find(Q.R1, Q.C1)?.F?.TryGetValue(key, out v) == true) return v;
            if (S.RowF.TryGetValue(Q.R1, out var rf) && rf.TryGetValue(key, out v)) return v;
            if (S.ColF.TryGetValue(Q.C1, out var cf) && cf.TryGetValue(key, out v)) return v;
            return dflt;
        }

        internal void SetF(string key, object value)
        {
            if (value is Enum e) value = Convert.ToInt32(e);
            Dictionary<string, object> of(Dictionary<int, Dictionary<string, object>> d, int i) => d.TryGetValue(i, out var f) ? f : d[i] = new Dictionary<string, object>();
            foreach (var q in Rects)
                if (WholeColumns(q)) for (var c = q.C1; c <= q.C2; c++) of(S.ColF, c)[key] = value;
                else if (WholeRows(q)) for (var r = q.R1; r <= q.R2; r++) of(S.RowF, r)[key] = value;
                else foreach (var (r, c) in AllCells()) { var cell = S.Cell(r, c); (cell.F ?? (cell.F = new Dictionary<string, object>()))[key] = value; }
        }

        object IFormats.GetF(string key, object dflt) => GetF(key, dflt);
        void IFormats.SetF(string key, object value) => SetF(key, value);

        private void SetLines(bool rows, string key, object value)
        {
            foreach (var q in Rects)
                if (rows) for (var r = q.R1; r <= q.R2; r++) (S.RowF.TryGetValue(r, out var f) ? f : S.RowF[r] = new Dictionary<string, object>())[key] = value;
                else for (var c = q.C1; c <= q.C2; c++) (S.ColF.TryGetValue(c, out var f) ? f : S.ColF[c] = new Dictionary<string, object>())[key] = value;
        }

        public object NumberFormat { get => GetF("NumberFormat", "General"); set => SetF("NumberFormat", value); }
        public object HorizontalAlignment { get => GetF("HorizontalAlignment", XlHAlign.xlHAlignGeneral); set => SetF("HorizontalAlignment", value); }
        public object VerticalAlignment { get => GetF("VerticalAlignment", XlVAlign.xlVAlignBottom); set => SetF("VerticalAlignment", value); }
        public object WrapText { get => GetF("WrapText", false); set => SetF("WrapText", value); }
        public object IndentLevel { get => GetF("IndentLevel", 0); set => SetF("IndentLevel", value); }
        public object ColumnWidth { get => S.ColF.TryGetValue(Q.C1, out var f) && f.TryGetValue("ColumnWidth", out var w) ? w : 8.43; set => SetLines(false, "ColumnWidth", value); }
        public object RowHeight { get => S.RowF.TryGetValue(Q.R1, out var f) && f.TryGetValue("RowHeight", out var h) ? h : 15.0; set => SetLines(true, "RowHeight", value); }

        public object Hidden
        {
            get => (Kind == RangeKind.Columns || WholeColumns(Q) ? S.ColF.TryGetValue(Q.C1, out var f) : S.RowF.TryGetValue(Q.R1, out f)) && f.TryGetValue("Hidden", out var h) ? h : false;
            set => SetLines(!(Kind == RangeKind.Columns || WholeColumns(Q)), "Hidden", value);
        }

        public Font Font => new Font(this);
        public Interior Interior => new Interior(this);
        public Borders Borders => new Borders(this);

        /// <summary>Column widths and row heights follow no text measure here, so AutoFit changes nothing.</summary>
        public object AutoFit() => true;

        // ---- comments, merges, tables ----

        public Comment Comment => S.Find(Q.R1, Q.C1)?.Comment is string ? new Comment(S, Q.R1, Q.C1) : null;

        public Comment AddComment(object text = null)
        {
            if (S.Find(Q.R1, Q.C1)?.Comment != null) throw new COMException("The cell already has a comment.");
            S.Cell(Q.R1, Q.C1).Comment = text as string ?? "";
            return Comment;
        }

        public object MergeCells
        {
            get
            {
                var covered = S.Merges.Where(m => m.Overlaps(Q)).ToList();
                if (covered.Count == 0) return false;
                return covered.All(m => Q.Contains(m.R1, m.C1) && Q.Contains(m.R2, m.C2)) && covered.Sum(m => (long)m.Rows * m.Cols) == (long)Q.Rows * Q.Cols ? (object)true : null;
            }
            set { if (value is bool b && b) Merge(); else UnMerge(); }
        }

        public Range MergeArea => S.Merges.Where(m => m.Contains(Q.R1, Q.C1)).Select(m => new Range(S, m)).FirstOrDefault() ?? At(Q.R1, Q.C1);

        /// <summary>Merges each area; only the top-left value stays.</summary>
        public void Merge(object across = null)
        {
            foreach (var q in Rects)
            {
                S.Merges.RemoveAll(m => m.Overlaps(q));
                foreach (var k in S.Cells.Keys.Where(k => q.Contains(k.R, k.C) && (k.R != q.R1 || k.C != q.C1)).ToList()) { S.Cells[k].Value = null; S.Cells[k].Formula = null; }
                if (q.Rows > 1 || q.Cols > 1) S.Merges.Add(q);
            }
        }

        public void UnMerge() => S.Merges.RemoveAll(m => Rects.Any(q => q.Overlaps(m)));

        /// <summary>The block of filled cells around this cell, up to the first empty row and column on each side.</summary>
        public Range CurrentRegion
        {
            get
            {
                var q = new Rect(Q.R1, Q.C1, Q.R1, Q.C1);
                var filled = S.Cells.Where(kv => !kv.Value.IsEmpty).Select(kv => kv.Key).ToList();
                for (var grown = true; grown;)
                {
                    var ring = new Rect(Math.Max(1, q.R1 - 1), Math.Max(1, q.C1 - 1), q.R2 + 1, q.C2 + 1);
                    var near = filled.Where(k => ring.Contains(k.R, k.C)).ToList();
                    var next = near.Count == 0 ? q : new Rect(Math.Min(q.R1, near.Min(k => k.R)), Math.Min(q.C1, near.Min(k => k.C)), Math.Max(q.R2, near.Max(k => k.R)), Math.Max(q.C2, near.Max(k => k.C)));
                    grown = !next.Equals(q);
                    q = next;
                }
                return new Range(S, q);
            }
        }

        /// <summary>The in-memory Excel keeps no array formulas.</summary>
        public object HasArray => false;

        public Range CurrentArray => throw new COMException("The cell is not part of an array formula.");

        public ListObject ListObject => S.Tables.FirstOrDefault(t => t.Rect.Contains(Q.R1, Q.C1));

        public Errors Errors => new Errors(this);

        // ---- structure ----

        public object Delete(object shift = null)
        {
            foreach (var q in Rects.OrderByDescending(q => q.R1).ThenByDescending(q => q.C1))
            {
                bool up = WholeRows(q) || !WholeColumns(q) && (shift == null ? q.Cols >= q.Rows : Convert.ToInt32(shift) == (int)XlDeleteShiftDirection.xlShiftUp);
                if (up) S.Shift(true, q.R1, -q.Rows, q.C1, q.C2);
                else S.Shift(false, q.C1, -q.Cols, q.R1, q.R2);
            }
            return true;
        }

        public object Insert(object shift = null, object copyOrigin = null)
        {
            foreach (var q in Rects)
            {
                bool down = WholeRows(q) || !WholeColumns(q) && (shift == null ? q.Cols >= q.Rows : Convert.ToInt32(shift) == (int)XlDirection.xlDown);
                if (down) S.Shift(true, q.R1, q.Rows, q.C1, q.C2);
                else S.Shift(false, q.C1, q.Cols, q.R1, q.R2);
            }
            return true;
        }

        /// <summary>Copies values, formulas (references moved along), formats and comments; without a destination, to the clipboard.</summary>
        public object Copy(object destination = null)
        {
            if (destination == null) { Clipboard = this; return true; }
            var d = (Range)destination;
            CopyBlock(Q, d.S, d.Q.R1, d.Q.C1);
            if (App.EnableEvents) App.SheetChange?.Invoke(d.S.W, d.Resize(Q.Rows, Q.Cols));
            return true;
        }

        private void CopyBlock(Rect from, SheetData to, int row, int col)
        {
            var cells = new List<((int, int), Cell)>();
            for (var r = 0; r < from.Rows; r++)
                for (var c = 0; c < from.Cols; c++)
                {
                    var src = S.Find(from.R1 + r, from.C1 + c);
                    var copy = src?.Clone() ?? new Cell();
                    if (copy.Formula != null) copy.Formula = A1.FromR1C1(A1.ToR1C1(copy.Formula, from.R1 + r, from.C1 + c), row + r, col + c);
                    cells.Add(((row + r, col + c), copy));
                }
            foreach (var (key, cell) in cells) to.Cells[key] = cell;
        }

        /// <summary>Fills the destination (which holds this range) by repeating this range's cells.</summary>
        public object AutoFill(Range destination, XlAutoFillType type = XlAutoFillType.xlFillDefault)
        {
            // The fill type is not read and the source cells are only repeated: from 1 and 2 in
            // A1:A2, filling A1:A6 gives 1, 2, 1, 2, 1, 2, where Excel's xlFillDefault continues
            // the series as 3, 4, 5, 6.
            var d = destination.Q;
            for (var r = d.R1; r <= d.R2; r += Q.Rows)
                for (var c = d.C1; c <= d.C2; c += Q.Cols)
                    if (r != Q.R1 || c != Q.C1)
                        CopyBlock(new Rect(Q.R1, Q.C1, Q.R1 + Math.Min(Q.Rows, d.R2 - r + 1) - 1, Q.C1 + Math.Min(Q.Cols, d.C2 - c + 1) - 1), S, r, c);
            return true;
        }

        /// <summary>Filters the table (or region) this range lies in; with no field, turns the filter off and on again.</summary>
        public object AutoFilter(object field = null, object criteria1 = null, object @operator = null, object criteria2 = null, object visibleDropDown = null)
        {
            var table = ListObject;
            var filter = table?.AutoFilterData ?? (S.Filter?.Region.Overlaps(Q) == true ? S.Filter : S.Filter = new AutoFilter(S, Q));
            if (field == null)
            {
                if (table != null) table.ShowAutoFilter = !table.ShowAutoFilter;
                else S.Filter = null;
                filter.Reset();
                return true;
            }
            filter.Set(Convert.ToInt32(field), criteria1, @operator == null ? XlAutoFilterOperator.xlAnd : (XlAutoFilterOperator)Convert.ToInt32(@operator), criteria2);
            return true;
        }

        /// <summary>The first cell after <paramref name="after"/> (row by row, wrapping) whose value or formula matches.</summary>
        public Range Find(object what, object after = null, object lookIn = null, object lookAt = null, object searchOrder = null, object searchDirection = null, object matchCase = null)
        {
            var text = A1.Text(what);
            bool whole = lookAt != null && Convert.ToInt32(lookAt) == (int)XlLookAt.xlWhole, formulas = lookIn != null && Convert.ToInt32(lookIn) == (int)XlFindLookIn.xlFormulas;
            var cmp = matchCase as bool? == true ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // The search always goes row by row and forward: searchOrder and searchDirection are
            // not read, and omitted lookIn, lookAt and matchCase fall back to values, part match
            // and any case, whereas Excel can search by columns or backwards and reuses the
            // settings of the last search for omitted arguments.
            var hits = S.Cells.Where(kv => Rects.Any(q => q.Contains(kv.Key.R, kv.Key.C)) && !kv.Value.IsEmpty)
                .Where(kv =>
                {
                    var s = formulas ? kv.Value.Formula ?? A1.Text(kv.Value.Value) : A1.Text(kv.Value.Value);
                    return whole ? s.Equals(text, cmp) : s.IndexOf(text, cmp) >= 0;
                })
                .Select(kv => kv.Key).OrderBy(k => k.R).ThenBy(k => k.C).ToList();
            if (hits.Count == 0) return null;
            var start = (after as Range)?.Q ?? new Rect(Q.R1, Q.C1, Q.R1, Q.C1);
            var next = hits.FirstOrDefault(k => k.R > start.R1 || k.R == start.R1 && k.C > start.C1);
            if (next == default) next = hits[0];
            return At(next.R, next.C);
        }

        /// <summary>xlCellTypeVisible: the parts of this range in rows and columns that are not hidden.</summary>
        public Range SpecialCells(XlCellType type, object value = null)
        {
            // The cell type and value are not read, so every call acts as xlCellTypeVisible, where
            // Excel also finds constants, formulas, blanks, comments and the other cell types.
            bool hidden(Dictionary<int, Dictionary<string, object>> d, int i) => d.TryGetValue(i, out var f) && f.TryGetValue("Hidden", out var h) && h is bool b && b;
            var rects = new List<Rect>();
            foreach (var q in Rects)
            {
                var used = S.Cells.Keys.Where(k => q.Contains(k.R, k.C)).ToList();
                int last = used.Count == 0 ? q.R1 : Math.Min(q.R2, used.Max(k => k.R));
                var cols = Enumerable.Range(q.C1, Math.Min(q.Cols, 1000)).Where(c => !hidden(S.ColF, c)).ToList();
                for (var r = q.R1; r <= last; r++)
                {
                    if (hidden(S.RowF, r)) continue;
                    var top = r;
                    while (r < last && !hidden(S.RowF, r + 1)) r++;
                    foreach (var c in cols) rects.Add(new Rect(top, c, r, c));
                }
            }
            if (rects.Count == 0) throw new COMException("No cells were found.");
            var merged = rects.GroupBy(q => (q.R1, q.R2)).SelectMany(g => Runs(g.Select(q => q.C1).OrderBy(c => c)).Select(run => new Rect(g.Key.R1, run.a, g.Key.R2, run.b)));
            return new Range(S, merged.ToArray());
        }

        private static IEnumerable<(int a, int b)> Runs(IEnumerable<int> sorted)
        {
            int? a = null, b = null;
            foreach (var i in sorted)
            {
                if (b == i - 1) { b = i; continue; }
                if (a != null) yield return (a.Value, b.Value);
                a = b = i;
            }
            if (a != null) yield return (a.Value, b.Value);
        }

        internal Range IntersectWith(Range other)
        {
            if (other.S != S) throw new COMException("Ranges on different sheets cannot intersect.");
            var parts = Rects.SelectMany(a => other.Rects.Where(a.Overlaps).Select(b => new Rect(Math.Max(a.R1, b.R1), Math.Max(a.C1, b.C1), Math.Min(a.R2, b.R2), Math.Min(a.C2, b.C2)))).ToArray();
            return parts.Length == 0 ? null : new Range(S, parts);
        }

        public void Activate()
        {
            S.W.Activate();
            if (!(App.Selection is Range sel && sel.S == S && sel.IntersectWith(this) != null)) App.Selection = this;
        }

        public object Select()
        {
            S.W.Activate();
            App.Selection = this;
            if (App.EnableEvents) App.SheetSelectionChange?.Invoke(S.W, this);
            return true;
        }

        /// <summary>
        /// The host's part (no NetOffice member): the user right-clicks these cells. A click outside the selection selects
        /// them; BeforeRightClick is raised, and the context menu Excel then shows is returned ("List Range Popup" in a
        /// table, else "Cell"), null when a handler cancels it.
        /// </summary>
        public OfficeApi.CommandBar RightClick()
        {
            if (!(App.Selection is Range sel && sel.S == S && sel.IntersectWith(this) != null)) Select();
            var cancel = false;
            if (App.EnableEvents) App.SheetBeforeRightClick?.Invoke(S.W, this, ref cancel);
            return cancel ? null : App.Bars[ListObject == null ? "Cell" : "List Range Popup"];
        }

        /// <summary>Whether the object has a property or method of that name.</summary>
        public bool EntityIsAvailable(string name) => GetType().GetMember(name).Length > 0;
    }

    public class Areas : COMObject, IEnumerable<Range>
    {
        private readonly List<Range> _areas;
        internal Areas(List<Range> areas) { _areas = areas; }
        public int Count => _areas.Count;
        [System.Runtime.CompilerServices.IndexerName("Area")]
        public Range this[int index] => _areas[index - 1];
        /// <summary>The area of the number (from 1), as a late-bound call names the indexer.</summary>
        public Range Item(int index) => this[index];
        public IEnumerator<Range> GetEnumerator() => _areas.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
