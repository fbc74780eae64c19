// Stand-in for NetOffice.ExcelApi.Workbook, Workbooks and Sheets: in-memory workbooks holding
// worksheets, defined names and custom document properties. Workbooks.Open reads .xlsx/.xls files
// through NPOI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi;
using NetOffice.VBIDEApi;

namespace NetOffice.ExcelApi
{
    public delegate void Workbook_SheetActivateEventHandler(COMObject sh);

    internal class BookData
    {
        public AppData App;
        public Workbook W;
        public string Name, Path = "";
        public bool Saved = true;
        public readonly List<SheetData> Sheets = new List<SheetData>();
        public readonly List<Name> Names = new List<Name>();
        public readonly DocumentProperties Properties = new DocumentProperties();
        public readonly VBProject VBProject = new VBProject();
        public SheetData ActiveSheet;
        public int SheetCounter, TableCounter;
        public Workbook_SheetActivateEventHandler SheetActivate;

        public SheetData AddSheet(int index)
        {
            var s = new SheetData { Book = this, Name = "Sheet" + ++SheetCounter };
            s.CodeName = s.Name;
            while (Sheets.Any(x => x.Name.Equals(s.Name, StringComparison.OrdinalIgnoreCase))) s.Name = "Sheet" + ++SheetCounter;
            s.W = new Worksheet(s);
            Sheets.Insert(Math.Max(0, Math.Min(index, Sheets.Count)), s);
            return s;
        }
    }

    public class _Workbook : COMObject
    {
        internal BookData D => (BookData)UnderlyingObject;

        protected _Workbook() { }
        protected _Workbook(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public Names Names => new Names(D, null);
    }

    public class Workbook : _Workbook
    {
        internal Workbook(BookData d) { UnderlyingObject = d; }

        public Workbook(COMObject parentObject, object comProxy) : base(parentObject, comProxy)
        {
            if (!(UnderlyingObject is BookData)) throw new COMException("The object is not a workbook.");
        }

        public Application Application => D.App.W;
        public object Parent => D.App.W;
        public string Name => D.Name;
        public string Path => D.Path;
        public string FullName => D.Path.Length == 0 ? D.Name : System.IO.Path.Combine(D.Path, D.Name);
        public bool Saved { get => D.Saved; set => D.Saved = value; }
        public Sheets Worksheets => new Sheets(D);
        public Sheets Sheets => new Sheets(D);
        public object ActiveSheet => D.ActiveSheet?.W;
        public object CustomDocumentProperties => D.Properties;
        public VBProject VBProject => D.VBProject;

        public void Activate() => D.App.Activate(D);

        /// <summary>
        /// saveChanges, filename and routeWorkbook are ignored in this stub, so the workbook is
        /// only dropped from the list and never saved, unlike Excel, which saves it (under filename
        /// if given) when saveChanges is true.
        /// </summary>
        public void Close(object saveChanges = null, object filename = null, object routeWorkbook = null)
        {
            D.App.Books.Remove(D);
            if (D.App.Active == D) D.App.Activate(D.App.Books.LastOrDefault());
        }

        public event Workbook_SheetActivateEventHandler SheetActivateEvent { add => D.SheetActivate += value; remove => D.SheetActivate -= value; }
    }

    public class Workbooks : COMObject, IEnumerable<Workbook>
    {
        private readonly AppData _app;
        internal Workbooks(AppData app) { _app = app; }

        public int Count => _app.Books.Count;

        public Workbook this[object index] => (index is string s
            ? _app.Books.FirstOrDefault(b => b.Name.Equals(s, StringComparison.OrdinalIgnoreCase))
            : _app.Books.ElementAtOrDefault(Convert.ToInt32(index) - 1))?.W ?? throw new COMException($"Workbook '{index}' not found.");

        /// <summary>Creates a new workbook with one empty sheet and makes it active, its cell A1 selected.</summary>
        public Workbook Add(object template = null)
        {
            // The template argument is ignored and the new workbook always gets exactly one sheet
            // in this stub, whereas Excel builds it from a given template and otherwise creates as
            // many sheets as Application.SheetsInNewWorkbook says.
            var b = NewBook("Book" + ++_app.BookCounter);
            b.AddSheet(0);
            b.ActiveSheet = b.Sheets[0];
            if (_app.EnableEvents) _app.NewWorkbook?.Invoke(b.W);
            _app.Activate(b);
            _app.Selection = new Range(b.ActiveSheet, new Rect(1, 1, 1, 1));
            return b.W;
        }

        /// <summary>Opens an .xlsx or .xls file: its sheets' values and formulas.</summary>
        public Workbook Open(string filename, object updateLinks = null, object readOnly = null, params object[] more)
        {
            // updateLinks, readOnly and the further arguments are ignored in this stub, and only
            // cell values, formulas and defined names are copied from the file, not formatting,
            // charts or macros as in Excel.
            if (!File.Exists(filename)) throw new COMException($"'{filename}' could not be found.");
            var open = _app.Books.FirstOrDefault(x => x.Name.Equals(System.IO.Path.GetFileName(filename), StringComparison.OrdinalIgnoreCase));
            if (open != null) { _app.Activate(open); return open.W; }
            NPOI.SS.UserModel.IWorkbook source;
            // All: the whole workbook, whatever import option an earlier NPOI reader in the process left set.
            using (var stream = File.OpenRead(filename)) source = NPOI.SS.UserModel.WorkbookFactory.Create(stream, NPOI.SS.UserModel.ImportOption.All);
            var b = NewBook(System.IO.Path.GetFileName(filename));
            b.Path = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(filename));
            for (var i = 0; i < source.NumberOfSheets; i++)
            {
                var from = source.GetSheetAt(i);
                var s = b.AddSheet(i);
                s.Name = from.SheetName;
                foreach (NPOI.SS.UserModel.IRow row in from)
                    foreach (var c in row.Cells)
                    {
                        var cell = s.Cell(c.RowIndex + 1, c.ColumnIndex + 1);
                        var type = c.CellType == NPOI.SS.UserModel.CellType.Formula ? c.CachedFormulaResultType : c.CellType;
                        if (c.CellType == NPOI.SS.UserModel.CellType.Formula) cell.Formula = "=" + c.CellFormula;
                        switch (type)
                        {
                            case NPOI.SS.UserModel.CellType.Numeric:
                                cell.Value = NPOI.SS.UserModel.DateUtil.IsCellDateFormatted(c) ? (object)c.DateCellValue : c.NumericCellValue; break;
                            case NPOI.SS.UserModel.CellType.String: cell.Value = c.StringCellValue; break;
                            case NPOI.SS.UserModel.CellType.Boolean: cell.Value = c.BooleanCellValue; break;
                            case NPOI.SS.UserModel.CellType.Error: cell.Value = Cell.ErrorBase + c.ErrorCellValue; break;
                        }
                    }
            }
            for (var i = 0; i < source.NumberOfNames; i++)
            {
                var n = source.GetNameAt(i);
                if (n.RefersToFormula == null) continue;
                b.Names.Add(new Name(b, n.SheetIndex >= 0 ? b.Sheets[n.SheetIndex] : null, n.NameName, "=" + n.RefersToFormula));
            }
            b.ActiveSheet = b.Sheets.FirstOrDefault() ?? b.AddSheet(0);
            if (_app.EnableEvents) _app.WorkbookOpen?.Invoke(b.W);
            _app.Activate(b);
            return b.W;
        }

        private BookData NewBook(string name)
        {
            var b = new BookData { App = _app, Name = name };
            b.W = new Workbook(b);
            _app.Books.Add(b);
            return b;
        }

        public IEnumerator<Workbook> GetEnumerator() => _app.Books.Select(b => b.W).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The worksheets of a workbook.</summary>
    public class Sheets : COMObject, IEnumerable<object>
    {
        private readonly BookData _book;
        internal Sheets(BookData book) { _book = book; }

        public int Count => _book.Sheets.Count;


        public object this[object index] => (index is string s
            ? _book.Sheets.FirstOrDefault(x => x.Name.Equals(s, StringComparison.OrdinalIgnoreCase))
            : _book.Sheets.ElementAtOrDefault(Convert.ToInt32(index) - 1))?.W ?? throw new COMException($"Sheet '{index}' not found.");

        /// <summary>Adds a worksheet before or after the given one (before the active one by default) and activates it.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            // Type is ignored in this stub, so only worksheets are ever added, unlike Excel, where
            // a type such as xlChart adds a chart sheet.
            int at = Before is Worksheet b ? _book.Sheets.IndexOf(b.D)
                   : After is Worksheet a ? _book.Sheets.IndexOf(a.D) + 1
                   : Math.Max(0, _book.Sheets.IndexOf(_book.ActiveSheet));
            Worksheet last = null;
            for (var i = 0; i < (Count == null ? 1 : System.Convert.ToInt32(Count)); i++) last = _book.AddSheet(at + i).W;
            last.Activate();
            return last;
        }

        public IEnumerator<object> GetEnumerator() => _book.Sheets.Select(s => (object)s.W).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
