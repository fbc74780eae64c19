// Stand-in for NetOffice.ExcelApi's Font, Interior, Comment (with its Shape and TextFrame) and
// Errors: views of a range's formats and comment in the in-memory worksheet, kept as plain values.
using System.Runtime.InteropServices;
using NetOffice.ExcelApi.Enums;

namespace NetOffice.ExcelApi
{
    /// <summary>Where formats are kept: a range's cells, or a table style element.</summary>
    internal interface IFormats
    {
        object GetF(string key, object dflt = null);
        void SetF(string key, object value);
    }

    public class Font : COMObject
    {
        private readonly IFormats _r;
        internal Font(IFormats r) { _r = r; }
        public object Bold { get => _r.GetF("Font.Bold", false); set => _r.SetF("Font.Bold", value); }
        public object Italic { get => _r.GetF("Font.Italic", false); set => _r.SetF("Font.Italic", value); }
        public object Underline { get => _r.GetF("Font.Underline", false); set => _r.SetF("Font.Underline", value); }
        public object Color { get => _r.GetF("Font.Color", 0.0); set => _r.SetF("Font.Color", ColorValue(value)); }

        /// <summary>Excel keeps colours as numbers (double).</summary>
        internal static object ColorValue(object value) => value is System.IConvertible c && !(value is string) ? (object)System.Convert.ToDouble(c) : value;
        public object Name { get => _r.GetF("Font.Name", "Calibri"); set => _r.SetF("Font.Name", value); }
        public object Size { get => _r.GetF("Font.Size", 11.0); set => _r.SetF("Font.Size", value); }
    }

    public class Interior : COMObject
    {
        private readonly IFormats _r;
        internal Interior(IFormats r) { _r = r; }
        public object Color { get => _r.GetF("Interior.Color", 16777215.0); set => _r.SetF("Interior.Color", Font.ColorValue(value)); }
        public object ColorIndex { get => _r.GetF("Interior.ColorIndex", XlColorIndex.xlColorIndexNone); set => _r.SetF("Interior.ColorIndex", value); }
        public object Pattern { get => _r.GetF("Interior.Pattern", XlPattern.xlPatternNone); set => _r.SetF("Interior.Pattern", value); }
        public object ThemeColor { get => _r.GetF("Interior.ThemeColor"); set => _r.SetF("Interior.ThemeColor", value); }
        public object TintAndShade { get => _r.GetF("Interior.TintAndShade", 0.0); set => _r.SetF("Interior.TintAndShade", value); }
    }

    public class Borders : COMObject
    {
        private readonly IFormats _r;
        internal Borders(IFormats r) { _r = r; }
        public object Color { get => _r.GetF("Borders.Color", 0.0); set => _r.SetF("Borders.Color", ColorOf(value)); }
        public object ThemeColor { get => _r.GetF("Borders.ThemeColor"); set => _r.SetF("Borders.ThemeColor", value); }
        public object LineStyle { get => _r.GetF("Borders.LineStyle", XlLineStyle.xlLineStyleNone); set => _r.SetF("Borders.LineStyle", value); }
        private static object ColorOf(object value) => Font.ColorValue(value);
    }

    /// <summary>A cell's comment (its text is kept on the cell).</summary>
    public class Comment : COMObject
    {
        private readonly SheetData _s;
        private readonly int _r, _c;
        internal Comment(SheetData s, int r, int c) { _s = s; _r = r; _c = c; }
        public Shape Shape { get; } = new Shape();
        public bool Visible { get; set; }

        /// <summary>
        /// Start and overwrite are ignored here, so any text given replaces the whole comment;
        /// Excel instead inserts the text at start when start is given and keeps the existing text
        /// unless overwrite is true.
        /// </summary>
        public string Text(object text = null, object start = null, object overwrite = null)
        {
            if (text != null) _s.Cell(_r, _c).Comment = text as string;
            return _s.Find(_r, _c)?.Comment;
        }

        public void Delete() { var cell = _s.Find(_r, _c); if (cell != null) cell.Comment = null; }
    }

    public class Shape : COMObject
    {
        public TextFrame TextFrame { get; } = new TextFrame();
        public float Width { get; set; } = 96;
        public float Height { get; set; } = 55;
    }

    public class TextFrame : COMObject
    {
        public bool AutoSize { get; set; }
    }

    /// <summary>The error checks of a cell.</summary>
    public class Errors : COMObject
    {
        private readonly Range _r;
        internal Errors(Range r) { _r = r; }
        public Error this[object index] => new Error(_r, (XlErrorChecks)System.Convert.ToInt32(index));
    }

    public class Error : COMObject
    {
        private readonly Range _r;
        /// <summary>
        /// Only xlEvaluateToError is tested, so Value is false for every other check in this stub,
        /// whereas Excel reports whether that rule flags the cell.
        /// </summary>
        private readonly XlErrorChecks _check;
        internal Error(Range r, XlErrorChecks check) { _r = r; _check = check; }

        /// <summary>For xlEvaluateToError: whether the cell holds an error value.</summary>
        public bool Value => _check == XlErrorChecks.xlEvaluateToError && _r.Cells[1, 1].Value is int code && code >= Cell.ErrorBase && code < Cell.ErrorBase + 100;
    }
}
