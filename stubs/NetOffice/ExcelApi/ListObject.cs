// Stand-in for NetOffice.ExcelApi.ListObject (Excel tables) with ListObjects, ListColumns,
// AutoFilter, Sort and TableStyle: a table is a rectangle of an in-memory sheet whose first row is
// its header; sorting reorders its rows, filtering hides the rows that do not match.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    public class ListObjects : COMObject, IEnumerable<ListObject>
    {
        private readonly SheetData _s;
        internal ListObjects(SheetData s) { _s = s; }

        public int Count => _s.Tables.Count;

        public ListObject this[object index] => (index is string n
            ? _s.Tables.FirstOrDefault(t => t.Name.Equals(n, StringComparison.OrdinalIgnoreCase))
            : _s.Tables.ElementAtOrDefault(Convert.ToInt32(index) - 1)) ?? throw new COMException($"Table '{index}' not found.");

        /// <summary>Makes a table of the range; with no header row (xlNo) one is inserted above it.</summary>
        public ListObject Add(XlListObjectSourceType sourceType = XlListObjectSourceType.xlSrcRange, object source = null, object linkSource = null,
            object xlListObjectHasHeaders = null, object destination = null, object tableStyleName = null)
        {
            var q = ((Range)source).Rects[0];
            if (xlListObjectHasHeaders != null && Convert.ToInt32(xlListObjectHasHeaders) == (int)XlYesNoGuess.xlNo)
            {
                _s.Shift(true, q.R1, 1, q.C1, q.C2);
                q = new Rect(q.R1, q.C1, q.R2 + 1, q.C2);
            }
            if (q.Rows == 1) q = new Rect(q.R1, q.C1, q.R2 + 1, q.C2);
            if (_s.Tables.Any(t => t.Rect.Overlaps(q))) throw new COMException("A table cannot overlap another table.");
            var book = _s.Book;
            string name;
            do name = "Table" + ++book.TableCounter; while (book.Sheets.Any(x => x.Tables.Any(t => t.Name == name)));
            var table = new ListObject(_s, q, name) { TableStyle = tableStyleName ?? "TableStyleMedium2" };
            _s.Tables.Add(table);
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (var c = q.C1; c <= q.C2; c++)
            {
                var cell = _s.Cell(q.R1, c);
                var text = cell.Value == null ? "Column" + (c - q.C1 + 1) : A1.Text(cell.Value);
                var unique = text;
                for (var i = 2; !names.Add(unique); i++) unique = text + i;
                cell.Value = unique;
                cell.Formula = null;
            }
            return table;
        }

        public IEnumerator<ListObject> GetEnumerator() => _s.Tables.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ListObject : COMObject
    {
        internal readonly SheetData S;
        internal Rect Rect;
        private string _name;
        internal readonly AutoFilter AutoFilterData;
        private readonly Sort _sort;

        internal ListObject(SheetData s, Rect q, string name)
        {
            S = s; Rect = q; _name = name;
            AutoFilterData = new AutoFilter(s, this);
            _sort = new Sort(this);
        }

        internal ListObject CopyTo(SheetData s)
        {
            var name = _name;
            for (var i = 2; s.Book.Sheets.Any(x => x.Tables.Any(t => t.Name == name)); i++) name = _name + "_" + i;
            return new ListObject(s, Rect, name) { TableStyle = TableStyle, ShowAutoFilter = ShowAutoFilter, ShowHeaders = ShowHeaders, ShowTotals = ShowTotals };
        }

        public Application Application => S.Book.App.W;
        public object Parent => S.W;

        public string Name
        {
            get => _name;
            set
            {
                if (S.Book.Sheets.Any(x => x.Tables.Any(t => t != this && t.Name.Equals(value, StringComparison.OrdinalIgnoreCase))))
                    throw new COMException($"A table named '{value}' already exists.");
                _name = value;
            }
        }

        public string DisplayName { get => Name; set => Name = value; }
        public Range Range => new Range(S, Rect);
        public Range HeaderRowRange => ShowHeaders ? new Range(S, new Rect(Rect.R1, Rect.C1, Rect.R1, Rect.C2)) : null;
        public Range DataBodyRange => Rect.Rows > 1 ? new Range(S, new Rect(Rect.R1 + 1, Rect.C1, Rect.R2, Rect.C2)) : null;
        public ListColumns ListColumns => new ListColumns(this);
        public bool ShowAutoFilter { get; set; } = true;
        public bool ShowHeaders { get; set; } = true;
        /// <summary>
        /// ShowTotals is only a flag here: turning it on adds no total row and leaves Range as it
        /// is, whereas Excel adds a total row below the data and the table's Range grows by one
        /// row.
        /// </summary>
        public bool ShowTotals { get; set; }
        public bool ShowTableStyleRowStripes { get; set; } = true;
        public bool ShowTableStyleColumnStripes { get; set; }
        public bool ShowTableStyleFirstColumn { get; set; }
        public bool ShowTableStyleLastColumn { get; set; }
        public Sort Sort => _sort;
        public AutoFilter AutoFilter => ShowAutoFilter ? AutoFilterData : null;

        private object _style;

        /// <summary>The table's style: set by name or as a style; read back as a style.</summary>
        public object TableStyle
        {
            get => _style;
            // Any name is taken as a style here, even one the workbook does not define; Excel
            // raises an error when the name is not a table style of the workbook.
            set => _style = value == null || value is TableStyle ? value : new TableStyle(this, value.ToString());
        }

        /// <summary>Moves the table onto the range (same top row); the header row is kept.</summary>
        public void Resize(Range range)
        {
            var q = range.Rects[0];
            if (q.R1 != Rect.R1) throw new COMException("The header row of a table must stay in the same row.");
            if (S.Tables.Any(t => t != this && t.Rect.Overlaps(q))) throw new COMException("A table cannot overlap another table.");
            Rect = q;
            for (var c = q.C1; c <= q.C2; c++)
                if (S.Find(q.R1, c)?.Value == null) S.Cell(q.R1, c).Value = "Column" + (c - q.C1 + 1);
        }

        /// <summary>Removes the table and its cells.</summary>
        public void Delete()
        {
            S.Tables.Remove(this);
            new Range(S, Rect).Clear();
        }

        /// <summary>Turns the table back into a plain range; the cells stay.</summary>
        public void Unlist() => S.Tables.Remove(this);
    }

    public class ListColumns : COMObject, IEnumerable<ListColumn>
    {
        private readonly ListObject _t;
        internal ListColumns(ListObject t) { _t = t; }

        public int Count => _t.Rect.Cols;

        public ListColumn this[object index] => index is string n
            ? this.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase)) ?? throw new COMException($"Column '{n}' not found.")
            : Convert.ToInt32(index) is int i && i >= 1 && i <= Count ? new ListColumn(_t, i) : throw new COMException($"Column {index} not found.");

        /// <summary>Adds a column at the right end, or at the position (the columns to its right move right).</summary>
        public ListColumn Add(object position = null)
        {
            var q = _t.Rect;
            var at = position == null ? q.C2 + 1 : q.C1 + Convert.ToInt32(position) - 1;
            _t.S.Shift(false, at, 1, q.R1, q.R2);
            _t.Rect = new Rect(q.R1, q.C1, q.R2, q.C2 + 1);
            var names = new HashSet<string>(this.Select(c => c.Name));
            var name = "Column1";
            for (var i = 2; names.Contains(name); i++) name = "Column" + i;
            _t.S.Cell(q.R1, at).Value = name;
            return new ListColumn(_t, at - q.C1 + 1);
        }

        public IEnumerator<ListColumn> GetEnumerator() => Enumerable.Range(1, Count).Select(i => new ListColumn(_t, i)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ListColumn : COMObject
    {
        private readonly ListObject _t;
        internal ListColumn(ListObject t, int index) { _t = t; Index = index; }

        public int Index { get; }
        private int Col => _t.Rect.C1 + Index - 1;
        public object Parent => _t;

        public string Name
        {
            get => A1.Text(_t.S.Find(_t.Rect.R1, Col)?.Value);
            set => _t.S.Cell(_t.Rect.R1, Col).Value = value;
        }

        public Range Range => new Range(_t.S, new Rect(_t.Rect.R1, Col, _t.Rect.R2, Col));
        public Range DataBodyRange => _t.Rect.Rows > 1 ? new Range(_t.S, new Rect(_t.Rect.R1 + 1, Col, _t.Rect.R2, Col)) : null;

        public void Delete()
        {
            var q = _t.Rect;
            _t.S.Shift(false, Col, -1, q.R1, q.R2);
            if (q.Cols == 1) _t.S.Tables.Remove(_t);
            else _t.Rect = new Rect(q.R1, q.C1, q.R2, q.C2 - 1);
        }
    }

    /// <summary>The filter of a table (or of a plain region of a sheet): one filter per column; rows that do not match are hidden.</summary>
    public class AutoFilter : COMObject
    {
        private readonly SheetData _s;
        private readonly ListObject _t;
        private readonly Rect _region;
        private readonly Dictionary<int, Filter> _filters = new Dictionary<int, Filter>();
        private Sort _sort;

        internal AutoFilter(SheetData s, ListObject t) { _s = s; _t = t; }
        internal AutoFilter(SheetData s, Rect region) { _s = s; _region = region; }

        internal Rect Region => _t?.Rect ?? _region;
        public Range Range => new Range(_s, Region);
        public Sort Sort => _t?.Sort ?? (_sort ?? (_sort = new Sort(null)));
        public Filters Filters => new Filters(Enumerable.Range(1, Region.Cols).Select(i => _filters.TryGetValue(i, out var f) ? f : new Filter()).ToList());

        internal void Set(int field, object criteria1, XlAutoFilterOperator op, object criteria2)
        {
            _filters[field] = new Filter { On = criteria1 != null, Criteria1 = criteria1, Criteria2 = criteria2, Operator = op };
            Apply();
        }

        internal void Reset()
        {
            _filters.Clear();
            Apply();
        }

        private void Apply()
        {
            var q = Region;
            for (var r = q.R1 + 1; r <= q.R2; r++)
            {
                var visible = _filters.All(f => !f.Value.On || f.Value.Matches(_s.Find(r, q.C1 + f.Key - 1)?.Value));
                (_s.RowF.TryGetValue(r, out var rf) ? rf : _s.RowF[r] = new Dictionary<string, object>())["Hidden"] = !visible;
            }
        }
    }

    public class Filters : COMObject, IEnumerable<Filter>
    {
        private readonly List<Filter> _list;
        internal Filters(List<Filter> list) { _list = list; }
        public int Count => _list.Count;
        public Filter this[int index] => _list[index - 1];
        public IEnumerator<Filter> GetEnumerator() => _list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Filter : COMObject
    {
        public bool On { get; internal set; }
        public object Criteria1 { get; internal set; }
        public object Criteria2 { get; internal set; }
        public XlAutoFilterOperator Operator { get; internal set; } = XlAutoFilterOperator.xlAnd;

        internal bool Matches(object value)
        {
            var text = A1.Text(value);
            switch (Operator)
            {
                case XlAutoFilterOperator.xlFilterValues:
                    return Criteria1 is Array values ? values.Cast<object>().Any(v => Matches(text, value, "=" + A1.Text(v))) : Matches(text, value, Criteria1 as string);
                case XlAutoFilterOperator.xlOr:
                    return Matches(text, value, Criteria1 as string) || Matches(text, value, Criteria2 as string);
                case XlAutoFilterOperator.xlAnd:
                    return Matches(text, value, Criteria1 as string) && (Criteria2 == null || Matches(text, value, Criteria2 as string));
                // Operators other than xlAnd, xlOr and xlFilterValues, such as xlTop10Items or
                // xlFilterDynamic, keep every row visible here, whereas Excel filters by them (the
                // top ten values, a date period and so on).
                default:
                    return true;
            }
        }

        /// <summary>One criterion: "=x", "&lt;&gt;x", "&gt;5", "&lt;=5" or a bare value; * and ? are wildcards.</summary>
        private static bool Matches(string text, object value, string criterion)
        {
            if (criterion == null) return true;
            var op = new[] { "<>", ">=", "<=", "=", ">", "<" }.FirstOrDefault(criterion.StartsWith) ?? "=";
            var arg = criterion.StartsWith(op) ? criterion.Substring(op.Length) : criterion;
            if (op != "=" && op != "<>" && double.TryParse(arg, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var n) && value is double d)
                return op == ">" ? d > n : op == "<" ? d < n : op == ">=" ? d >= n : d <= n;
            var pattern = "^" + System.Text.RegularExpressions.Regex.Escape(arg).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
            var equal = System.Text.RegularExpressions.Regex.IsMatch(text, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return op == "<>" ? !equal : equal;
        }
    }

    /// <summary>The sort state of a table: the fields to sort by; Apply reorders the table's rows.</summary>
    public class Sort : COMObject
    {
        private readonly ListObject _t;
        internal Sort(ListObject t) { _t = t; SortFields = new SortFields(); }

        public XlYesNoGuess Header { get; set; } = XlYesNoGuess.xlYes;
        public bool MatchCase { get; set; }
        public XlSortOrientation Orientation { get; set; } = XlSortOrientation.xlSortColumns;
        public XlSortMethod SortMethod { get; set; } = XlSortMethod.xlPinYin;
        public SortFields SortFields { get; }

        public void Apply()
        {
            // A Sort with no table, as a plain region's AutoFilter.Sort gives, returns here
            // without reordering anything; in Excel, applying the sort of an AutoFilter sorts the
            // filtered range.
            var body = _t?.DataBodyRange;
            if (body == null || SortFields.Count == 0) return;
            var q = body.Rects[0];
            var s = _t.S;
            var rows = Enumerable.Range(q.R1, q.Rows).Select(r => Enumerable.Range(q.C1, q.Cols).Select(c => s.Find(r, c)).ToArray()).ToList();
            IOrderedEnumerable<Cell[]> sorted = null;
            // Only cell values decide the order: SortOn, CustomOrder and DataOption of each field
            // and the Orientation here are not read, so a sort by cell colour or by a custom list
            // orders as a plain value sort; Excel honours them.
            foreach (var f in SortFields.OrderBy(f => f.Priority))
            {
                var i = f.Key.Column - q.C1;
                var cmp = new ValueOrder(f.Order == XlSortOrder.xlDescending, MatchCase);
                sorted = sorted == null ? rows.OrderBy(row => row[i]?.Value, cmp) : sorted.ThenBy(row => row[i]?.Value, cmp);
            }
            var result = sorted.ToList();
            for (var r = 0; r < result.Count; r++)
                for (var c = 0; c < q.Cols; c++)
                    if (result[r][c] == null) s.Cells.Remove((q.R1 + r, q.C1 + c));
                    else s.Cells[(q.R1 + r, q.C1 + c)] = result[r][c];
        }

        /// <summary>Excel's order: numbers, text, logical values, errors; blanks always last.</summary>
        private class ValueOrder : IComparer<object>
        {
            private readonly bool _descending, _matchCase;
            public ValueOrder(bool descending, bool matchCase) { _descending = descending; _matchCase = matchCase; }

            private static int Rank(object v) => v is double || v is DateTime ? 0 : v is string ? 1 : v is bool ? 2 : 3;

            public int Compare(object a, object b)
            {
                if (a == null || b == null) return a == null ? (b == null ? 0 : 1) : -1;
                int ra = Rank(a), rb = Rank(b);
                int result = ra != rb ? ra.CompareTo(rb)
                    : ra == 0 ? (a is DateTime da ? da.ToOADate() : (double)a).CompareTo(b is DateTime db ? db.ToOADate() : (double)b)
                    : ra == 1 ? string.Compare((string)a, (string)b, _matchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase)
                    : Comparer<object>.Default.Compare(a, b);
                // Negating the whole result also turns the blank rule around, so blanks come first
                // in descending order, unlike Excel, which keeps blanks last both ways: values 3,
                // blank, 1 sort descending here as blank, 3, 1.
                return _descending ? -result : result;
            }
        }
    }

    public class SortFields : COMObject, IEnumerable<SortField>
    {
        private readonly List<SortField> _list = new List<SortField>();
        public int Count => _list.Count;
        public SortField this[int index] => _list[index - 1];

        public SortField Add(Range key, object sortOn = null, object order = null, object customOrder = null, object dataOption = null)
        {
            var f = new SortField
            {
                Key = key,
                SortOn = sortOn == null ? XlSortOn.xlSortOnValues : (XlSortOn)Convert.ToInt32(sortOn),
                Order = order == null ? XlSortOrder.xlAscending : (XlSortOrder)Convert.ToInt32(order),
                CustomOrder = customOrder,
                DataOption = dataOption == null ? XlSortDataOption.xlSortNormal : (XlSortDataOption)Convert.ToInt32(dataOption),
                Priority = _list.Count + 1
            };
            _list.Add(f);
            return f;
        }

        public void Clear() => _list.Clear();

        public IEnumerator<SortField> GetEnumerator() => _list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SortField : COMObject
    {
        public Range Key { get; internal set; }
        public XlSortOn SortOn { get; set; }
        public XlSortOrder Order { get; set; }
        public object CustomOrder { get; set; }
        public XlSortDataOption DataOption { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>A table style by name; its elements keep the formats set on them.</summary>
    public class TableStyle : COMObject
    {
        private readonly Dictionary<XlTableStyleElementType, TableStyleElement> _elements = new Dictionary<XlTableStyleElementType, TableStyleElement>();
        internal TableStyle(ListObject parent, string name) { ParentObject = parent; Name = name; }
        public string Name { get; }
        public TableStyleElements TableStyleElements => new TableStyleElements(_elements);
        public override string ToString() => Name;
    }

    public class TableStyleElements : COMObject
    {
        private readonly Dictionary<XlTableStyleElementType, TableStyleElement> _elements;
        internal TableStyleElements(Dictionary<XlTableStyleElementType, TableStyleElement> elements) { _elements = elements; }
        public TableStyleElement this[XlTableStyleElementType index] => _elements.TryGetValue(index, out var e) ? e : _elements[index] = new TableStyleElement();
    }

    public class TableStyleElement : COMObject, IFormats
    {
        private readonly Dictionary<string, object> _f = new Dictionary<string, object>();
        public bool HasFormat => _f.Count > 0;
        public Font Font => new Font(this);
        public Interior Interior => new Interior(this);
        public Borders Borders => new Borders(this);
        public void Clear() => _f.Clear();
        object IFormats.GetF(string key, object dflt) => _f.TryGetValue(key, out var v) ? v : dflt;
        void IFormats.SetF(string key, object value) => _f[key] = value;
    }
}
