// Stand-in for NetOffice.ExcelApi.Worksheet: an in-memory worksheet. Cells are kept sparse (value,
// formula, formats, comment); whole rows and columns keep their own formats (width, height,
// hidden); merged areas, list objects, custom properties and sheet-level names hang off the sheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    /// <summary>One cell: value (as Excel keeps it: double, string, bool, DateTime, error code), formula, formats, comment.</summary>
    internal class Cell
    {
        /// <summary>Excel's COM error codes are this base plus the error number (#N/A = base + 42).</summary>
        public const int ErrorBase = -2146826288;
        public object Value;
        public string Formula;
        public string Comment;
        public Dictionary<string, object> F;

        public bool IsEmpty => Value == null && Formula == null;
        public Cell Clone() => new Cell { Value = Value, Formula = Formula, Comment = Comment, F = F == null ? null : new Dictionary<string, object>(F) };
    }

    internal class SheetData
    {
        private static int _ids;
        public readonly IntPtr Id = (IntPtr)System.Threading.Interlocked.Increment(ref _ids);
        public BookData Book;
        public Worksheet W;
        public string Name, CodeName;
        public readonly Dictionary<(int R, int C), Cell> Cells = new Dictionary<(int, int), Cell>();
        public readonly Dictionary<int, Dictionary<string, object>> RowF = new Dictionary<int, Dictionary<string, object>>();
        public readonly Dictionary<int, Dictionary<string, object>> ColF = new Dictionary<int, Dictionary<string, object>>();
        public readonly List<Rect> Merges = new List<Rect>();
        public readonly List<ListObject> Tables = new List<ListObject>();
        public readonly List<CustomProperty> Properties = new List<CustomProperty>();
        public readonly Dictionary<int, int> OutlineLevels = new Dictionary<int, int>();
        public AutoFilter Filter;

        /// <summary>The ranges handed out on this sheet: as in Excel, they move with their cells when rows or columns are inserted or deleted.</summary>
        public readonly List<WeakReference<Range>> Ranges = new List<WeakReference<Range>>();

        public Cell Cell(int r, int c)
        {
            if (!Cells.TryGetValue((r, c), out var cell)) Cells[(r, c)] = cell = new Cell();
            return cell;
        }

        public Cell Find(int r, int c) => Cells.TryGetValue((r, c), out var cell) ? cell : null;

        public void Calculate()
        {
            var eval = Application.FormulaEvaluator;
            // When no formula evaluator is set, this stub recalculates nothing and keeps the
            // stored values, whereas Excel computes every formula itself.
            if (eval == null) return;
            foreach (var kv in Cells.Where(kv => kv.Value.Formula != null).ToList())
                kv.Value.Value = eval(new Range(this, new Rect(kv.Key.R, kv.Key.C, kv.Key.R, kv.Key.C)));
        }

        /// <summary>
        /// Moves the cells at and after row (or column) <paramref name="at"/> by <paramref name="by"/>, within the lines from..to of the other axis; deleted ones go.
        /// The book's formulas follow the moved cells (a reference to a deleted one becomes #REF!).
        /// </summary>
        public void Shift(bool rows, int at, int by, int from, int to)
        {
            var moved = Cells.Where(kv => (rows ? kv.Key.R : kv.Key.C) >= at && (rows ? kv.Key.C : kv.Key.R) >= from && (rows ? kv.Key.C : kv.Key.R) <= to).ToList();
            foreach (var kv in moved) Cells.Remove(kv.Key);
            foreach (var kv in moved)
            {
                var (r, c) = rows ? (kv.Key.R + by, kv.Key.C) : (kv.Key.R, kv.Key.C + by);
                if ((rows ? kv.Key.R : kv.Key.C) >= at - Math.Min(by, 0)) Cells[(r, c)] = kv.Value;
            }
            foreach (var (sheet, cell) in Book.Sheets.SelectMany(s => s.Cells.Values.Where(c => c.Formula != null), (s, c) => (s, c)).ToList())
                cell.Formula = A1.Move(cell.Formula, sheet.Name, Name, rows, at, by, from, to);
            Ranges.RemoveAll(w => !w.TryGetTarget(out _));
            foreach (var w in Ranges)
                if (w.TryGetTarget(out var range))
                    for (var i = 0; i < range.Rects.Length; i++)
                    {
                        var q = range.Rects[i];
                        if ((rows ? q.C1 : q.R1) >= from && (rows ? q.C2 : q.R2) <= to && (rows ? q.R1 : q.C1) >= at - Math.Min(by, 0))
                            range.Rects[i] = rows ? new Rect(q.R1 + by, q.C1, q.R2 + by, q.C2) : new Rect(q.R1, q.C1 + by, q.R2, q.C2 + by);
                    }
            foreach (var t in Tables.ToList())
            {
                var q = t.Rect;
                if ((rows ? q.C1 : q.R1) < from || (rows ? q.C2 : q.R2) > to) continue;
                int first = rows ? q.R1 : q.C1, last = rows ? q.R2 : q.C2;
                if (by < 0 && first >= at && last < at - by) { Tables.Remove(t); continue; }
                if (first >= at) first = Math.Max(at, first + by);
                if (last >= at) last = Math.Max(first, last + by);
                t.Rect = rows ? new Rect(first, q.C1, last, q.C2) : new Rect(q.R1, first, q.R2, last);
            }
        }
    }

    /// <summary>A rectangle of cells, 1-based and inclusive.</summary>
    internal struct Rect
    {
        public readonly int R1, C1, R2, C2;
        public Rect(int r1, int c1, int r2, int c2) { R1 = Math.Min(r1, r2); C1 = Math.Min(c1, c2); R2 = Math.Max(r1, r2); C2 = Math.Max(c1, c2); }
        public int Rows => R2 - R1 + 1;
        public int Cols => C2 - C1 + 1;
        public bool Contains(int r, int c) => r >= R1 && r <= R2 && c >= C1 && c <= C2;
        public bool Overlaps(Rect o) => o.R1 <= R2 && o.R2 >= R1 && o.C1 <= C2 && o.C2 >= C1;
    }

    public class _Worksheet : COMObject
    {
        internal SheetData D => (SheetData)UnderlyingObject;

        protected _Worksheet() { }
        protected _Worksheet(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public Application Application => D.Book.App.W;
        public ListObjects ListObjects => new ListObjects(D);
    }

    public class Worksheet : _Worksheet
    {
        internal Worksheet(SheetData d) { UnderlyingObject = d; }

        public Worksheet(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            if (!(UnderlyingObject is SheetData)) throw new COMException("The object is not a worksheet.");
        }

        public string Name
        {
            get => D.Name;
            set
            {
                if (string.IsNullOrWhiteSpace(value) || value.Length > 31 || value.IndexOfAny(@"[]:*?/\".ToCharArray()) >= 0
                    || D.Book.Sheets.Any(s => s != D && s.Name.Equals(value, StringComparison.OrdinalIgnoreCase)))
                    throw new COMException($"The sheet name '{value}' is not valid or is already taken.");
                D.Name = value;
            }
        }

        public string CodeName => D.CodeName;
        public int Index => D.Book.Sheets.IndexOf(D) + 1;
        public object Parent => D.Book.W;
        public Range Cells => new Range(D, new Rect(1, 1, A1.MaxRows, A1.MaxCols));
        public Range Rows => new Range(D, new Rect(1, 1, A1.MaxRows, A1.MaxCols), RangeKind.Rows);
        public Range Columns => new Range(D, new Rect(1, 1, A1.MaxRows, A1.MaxCols), RangeKind.Columns);
        public Names Names => new Names(D.Book, D);
        public CustomProperties CustomProperties => new CustomProperties(D);
        public Outline Outline => new Outline(D);

        /// <summary>The smallest rectangle holding every filled or formatted cell (A1 when there is none).</summary>
        public Range UsedRange
        {
            get
            {
                var used = D.Cells.Where(kv => !kv.Value.IsEmpty || kv.Value.F?.Count > 0 || kv.Value.Comment != null).Select(kv => kv.Key).ToList();
                return used.Count == 0 ? new Range(D, new Rect(1, 1, 1, 1))
                    : new Range(D, new Rect(used.Min(k => k.R), used.Min(k => k.C), used.Max(k => k.R), used.Max(k => k.C)));
            }
        }

        public Range Range(object cell1, object cell2 = null)
        {
            Range First(object o) => o as Range ?? Application.ResolveAddress((string)o, D) ?? throw new COMException($"Range '{o}' is not valid.");
            var a = First(cell1);
            if (cell2 == null) return a;
            var b = First(cell2);
            var all = a.Rects.Concat(b.Rects).ToList();
            return new Range(D, new Rect(all.Min(q => q.R1), all.Min(q => q.C1), all.Max(q => q.R2), all.Max(q => q.C2)));
        }

        public void Activate()
        {
            D.Book.App.Activate(D.Book);
            if (D.Book.ActiveSheet == D) return;
            D.Book.ActiveSheet = D;
            // Each activation that changes the active sheet resets the selection to A1, whereas
            // Excel restores the cells last selected on that sheet.
            D.Book.App.Selection = new Range(D, new Rect(1, 1, 1, 1));
            if (D.Book.App.EnableEvents) D.Book.SheetActivate?.Invoke(this);
        }

        /// <summary>
        /// The replace argument is ignored and the sheet is only activated, whereas Excel, with
        /// replace false, adds the sheet to the group of selected sheets.
        /// </summary>
        public void Select(object replace = null) => Activate();

        public void Calculate() => D.Calculate();

        /// <summary>Copies the sheet (cells, formats, tables, properties) before or after another sheet.</summary>
        public void Copy(object before = null, object after = null)
        {
            // With neither before nor after, the copy is added at the end of the same workbook,
            // whereas Excel puts it into a new workbook of its own.
            var target = ((before ?? after) as Worksheet)?.D.Book ?? D.Book;
            var at = before is Worksheet b ? target.Sheets.IndexOf(b.D) : after is Worksheet a ? target.Sheets.IndexOf(a.D) + 1 : target.Sheets.Count;
            var s = target.AddSheet(at);
            var name = D.Name;
            for (var i = 2; target.Sheets.Any(x => x != s && x.Name.Equals(name, StringComparison.OrdinalIgnoreCase)); i++) name = $"{D.Name} ({i})";
            s.Name = name;
            foreach (var kv in D.Cells) s.Cells[kv.Key] = kv.Value.Clone();
            foreach (var kv in D.RowF) s.RowF[kv.Key] = new Dictionary<string, object>(kv.Value);
            foreach (var kv in D.ColF) s.ColF[kv.Key] = new Dictionary<string, object>(kv.Value);
            s.Merges.AddRange(D.Merges);
            foreach (var t in D.Tables) s.Tables.Add(t.CopyTo(s));
            foreach (var p in D.Properties) s.Properties.Add(new CustomProperty(s, p.Name, p.Value));
            s.W.Activate();
        }

        /// <summary>Pastes what Range.Copy() put on the clipboard at the destination (the selection by default).</summary>
        public void Paste(object destination = null, object link = null)
        {
            // The link argument is ignored, so the paste is never a link to its source, unlike
            // Excel when link is true.
            var dest = destination as Range ?? D.Book.App.Selection ?? throw new COMException("Nothing to paste onto.");
            (ExcelApi.Range.Clipboard ?? throw new COMException("The clipboard is empty.")).Copy(dest);
        }

        public void Delete()
        {
            // Nothing stops removing the last sheet and nothing asks for confirmation, whereas
            // Excel refuses to delete the only visible sheet and asks first while alerts are on.
            D.Book.Sheets.Remove(D);
            if (D.Book.ActiveSheet == D) D.Book.ActiveSheet = D.Book.Sheets.FirstOrDefault();
        }
    }

    /// <summary>Outline levels shown per sheet; ShowLevels keeps the levels asked for.</summary>
    public class Outline : COMObject
    {
        private readonly SheetData _s;
        internal Outline(SheetData s) { _s = s; }
        public void ShowLevels(object rowLevels = null, object columnLevels = null)
        {
            // The levels are only stored and no rows or columns are hidden or shown, unlike Excel,
            // which collapses or expands the outline to those levels.
            if (rowLevels is int r) _s.OutlineLevels[0] = r;
            if (columnLevels is int c) _s.OutlineLevels[1] = c;
        }
    }

    public class CustomProperties : COMObject, IEnumerable<CustomProperty>
    {
        private readonly SheetData _s;
        internal CustomProperties(SheetData s) { _s = s; }
        public int Count => _s.Properties.Count;
        public CustomProperty this[object index] => index is string n ? _s.Properties.FirstOrDefault(p => p.Name == n) : _s.Properties[Convert.ToInt32(index) - 1];
        public CustomProperty Add(string name, object value)
        {
            var p = new CustomProperty(_s, name, value);
            _s.Properties.Add(p);
            return p;
        }
        public IEnumerator<CustomProperty> GetEnumerator() => _s.Properties.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A chart sheet; the in-memory Excel holds worksheets only, so none exists.</summary>
    public class Chart : COMObject
    {
        private Chart() { }
        public void Activate() { }
    }

    public class CustomProperty : COMObject
    {
        private readonly SheetData _s;
        internal CustomProperty(SheetData s, string name, object value) { _s = s; Name = name; Value = value; }
        public string Name { get; set; }
        public object Value { get; set; }
        public void Delete() => _s.Properties.Remove(this);
    }
}
