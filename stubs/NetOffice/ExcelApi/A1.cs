// Part of the in-memory Excel stand-in (NetOffice.ExcelApi): A1 and R1C1 address and formula text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace NetOffice.ExcelApi
{
    internal static class A1
    {
        public const int MaxRows = 1048576, MaxCols = 16384;

        public static string ColName(int c)
        {
            var s = "";
            for (; c > 0; c = (c - 1) / 26) s = (char)('A' + (c - 1) % 26) + s;
            return s;
        }

        public static int ColIndex(string s) => s.ToUpperInvariant().Aggregate(0, (n, ch) => n * 26 + ch - 'A' + 1);

        private static readonly Regex Piece = new Regex(@"^\$?([A-Za-z]{1,3})?\$?(\d+)?$");

        /// <summary>Parses "A1", "$A$1:$B$2", "A:C", "1:3" and lists of them separated by commas.</summary>
        public static bool TryParseAreas(string text, out Rect[] rects)
        {
            var list = new List<Rect>();
            rects = null;
            foreach (var part in text.Split(','))
            {
                var ends = part.Trim().Split(':');
                if (ends.Length > 2) return false;
                var m = ends.Select(e => Piece.Match(e.Trim())).ToArray();
                if (m.Any(x => !x.Success || x.Value.Length == 0 || !x.Groups[1].Success && !x.Groups[2].Success)) return false;
                int R(Match x, int dflt) => x.Groups[2].Success ? int.Parse(x.Groups[2].Value) : dflt;
                int C(Match x, int dflt) => x.Groups[1].Success ? ColIndex(x.Groups[1].Value) : dflt;
                var a = m[0]; var b = m.Last();
                if (ends.Length == 1 && !(a.Groups[1].Success && a.Groups[2].Success)) return false;
                var q = new Rect(R(a, 1), C(a, 1), R(b, MaxRows), C(b, MaxCols));
                if (q.R1 < 1 || q.R2 > MaxRows || q.C1 < 1 || q.C2 > MaxCols) return false;
                list.Add(q);
            }
            rects = list.ToArray();
            return true;
        }

        public static string Address(Rect q, bool rowAbs = true, bool colAbs = true)
        {
            string r(int n) => (rowAbs ? "$" : "") + n;
            string c(int n) => (colAbs ? "$" : "") + ColName(n);
            // A range that covers the whole sheet comes out as $A:$XFD here, whereas Excel's
            // Range.Address gives $1:$1048576 for it.
            if (q.R1 == 1 && q.R2 == MaxRows) return c(q.C1) + ":" + c(q.C2);
            if (q.C1 == 1 && q.C2 == MaxCols) return r(q.R1) + ":" + r(q.R2);
            var first = c(q.C1) + r(q.R1);
            return q.Rows == 1 && q.Cols == 1 ? first : first + ":" + c(q.C2) + r(q.R2);
        }

        /// <summary>The sheet prefix of an external address: [Book]Sheet! quoted when needed.</summary>
        public static string SheetPrefix(string book, string sheet)
        {
            var s = (book == null ? "" : "[" + book + "]") + sheet;
            // A sheet name that reads like a cell reference, such as AB1, passes this pattern and
            // is left unquoted here, whereas Excel writes such a name quoted, as 'AB1'!.
            return Regex.IsMatch(sheet, @"^[\p{L}_][\p{L}\d_.]*$") && (book == null || !book.Contains(" ")) ? s + "!" : "'" + s.Replace("'", "''") + "'!";
        }

        private static readonly Regex A1Ref = new Regex(@"(?<![\p{L}_\d.$])(\$?)([A-Z]{1,3})(\$?)(\d+)(?![\p{L}\d_(!])");
        private static readonly Regex R1C1Ref = new Regex(@"(?<![\p{L}_\d.])R(\[-?\d+\]|\d+)?C(\[-?\d+\]|\d+)?(?![\p{L}\d_(])");

        /// <summary>Rewrites the A1 references of a formula in R1C1 form relative to the cell (row, col).</summary>
        public static string ToR1C1(string formula, int row, int col) => OutsideStrings(formula, s => A1Ref.Replace(s, m =>
        {
            int r = int.Parse(m.Groups[4].Value), c = ColIndex(m.Groups[2].Value);
            if (c > MaxCols) return m.Value;
            string part(string letter, bool abs, int n, int at) => abs ? letter + n : n == at ? letter : $"{letter}[{n - at}]";
            return part("R", m.Groups[3].Value == "$", r, row) + part("C", m.Groups[1].Value == "$", c, col);
        }));

        /// <summary>Rewrites the R1C1 references of a formula in A1 form for the cell (row, col).</summary>
        public static string FromR1C1(string formula, int row, int col) => OutsideStrings(formula, s => R1C1Ref.Replace(s, m =>
        {
            (bool abs, int n) part(Group g, int at) => !g.Success ? (false, at) : g.Value.StartsWith("[") ? (false, at + int.Parse(g.Value.Trim('[', ']'))) : (true, int.Parse(g.Value));
            var (ra, r) = part(m.Groups[1], row);
            var (ca, c) = part(m.Groups[2], col);
            return (ca ? "$" : "") + ColName(c) + (ra ? "$" : "") + r;
        }));

        private static readonly Regex SheetA1Ref = new Regex(@"(?<![\p{L}_\d.$])((?:'(?:[^']|'')+'|[\p{L}_][\p{L}\d_.]*)!)?(\$?)([A-Z]{1,3})(\$?)(\d+)(?![\p{L}\d_(!])");

        /// <summary>
        /// The references of a formula on sheet <paramref name="on"/> to cells of sheet <paramref name="sheet"/> that moved by <paramref name="by"/>
        /// rows (or columns) from <paramref name="at"/> on, within the lines from..to of the other axis, moved with them; to a deleted cell, #REF!.
        /// </summary>
        public static string Move(string formula, string on, string sheet, bool rows, int at, int by, int from, int to) => OutsideStrings(formula, s => SheetA1Ref.Replace(s, m =>
        {
            int r = int.Parse(m.Groups[5].Value), c = ColIndex(m.Groups[3].Value), line = rows ? r : c, other = rows ? c : r;
            var target = m.Groups[1].Success ? m.Groups[1].Value.TrimEnd('!').Trim('\'').Replace("''", "'") : on;
            if (c > MaxCols || line < at || other < from || other > to || !target.Equals(sheet, StringComparison.OrdinalIgnoreCase)) return m.Value;
            if (line < at - by) return m.Groups[1].Value + "#REF!";
            return m.Groups[1].Value + m.Groups[2].Value + ColName(rows ? c : c + by) + m.Groups[4].Value + (rows ? r + by : r);
        }));

        private static string OutsideStrings(string formula, Func<string, string> change)
        {
            var parts = formula.Split('"');
            for (var i = 0; i < parts.Length; i += 2) parts[i] = change(parts[i]);
            return string.Join("\"", parts);
        }

        public static string Text(object v) => v is double d ? d.ToString(CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture) ?? "";
    }
}
