// Stand-in for NetOffice.ExcelApi.Application: an in-memory Excel application (workbooks, active
// window and selection, settings, command bars and events). Every wrapper built with
// new Application(parent, proxy) over it, or over one of its windows, shares the same state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi;

namespace NetOffice.ExcelApi
{
    public delegate void Application_NewWorkbookEventHandler(Workbook wb);
    public delegate void Application_WorkbookOpenEventHandler(Workbook wb);
    public delegate void Application_WorkbookActivateEventHandler(Workbook wb);
    public delegate void Application_WorkbookDeactivateEventHandler(Workbook wb);
    public delegate void Application_WorkbookBeforeSaveEventHandler(Workbook wb, bool saveAsUI, ref bool cancel);
    public delegate void Application_SheetChangeEventHandler(COMObject sh, Range target);
    public delegate void Application_SheetSelectionChangeEventHandler(COMObject sh, Range target);
    public delegate void Application_SheetBeforeRightClickEventHandler(COMObject sh, Range target, ref bool cancel);

    /// <summary>State of one in-memory Excel instance.</summary>
    internal class AppData
    {
        public Application W;
        public readonly List<BookData> Books = new List<BookData>();
        public BookData Active;
        public Range Selection;
        public int BookCounter;
        public bool ScreenUpdating = true, DisplayAlerts = true, EnableEvents = true;
        public object StatusBar = false;
        public XlCalculation Calculation = XlCalculation.xlCalculationAutomatic;
        public readonly CommandBars Bars = new CommandBars();
        public readonly List<(string Macro, object[] Args)> Macros = new List<(string Macro, object[] Args)>();
        public Window Window;
        public Application_NewWorkbookEventHandler NewWorkbook;
        public Application_WorkbookOpenEventHandler WorkbookOpen;
        public Application_WorkbookActivateEventHandler WorkbookActivate;
        public Application_WorkbookDeactivateEventHandler WorkbookDeactivate;
        public Application_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public Application_SheetChangeEventHandler SheetChange;
        public Application_SheetSelectionChangeEventHandler SheetSelectionChange;
        public Application_SheetBeforeRightClickEventHandler SheetBeforeRightClick;

        public void Activate(BookData b)
        {
            if (Active == b) return;
            var old = Active;
            Active = b;
            if (old != null && EnableEvents) WorkbookDeactivate?.Invoke(old.W);
            if (b != null && EnableEvents) WorkbookActivate?.Invoke(b.W);
        }
    }

    public class _Application : COMObject
    {
        internal AppData D => (AppData)UnderlyingObject;

        protected _Application() { }
        protected _Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy) { }

        public object ActiveSheet => D.Active?.ActiveSheet?.W;
        public Application Application => D.W;
    }

    public class Application : _Application
    {
        /// <summary>Starts a new in-memory Excel with no workbook open.</summary>
        public Application()
        {
            UnderlyingObject = new AppData { W = this };
            D.Window = new Window(this);
        }

        /// <summary>Wraps an in-memory Excel, given as an application or one of its windows.</summary>
        public Application(COMObject parentObject, object comProxy) : base(parentObject, comProxy is Window w ? w.Application : comProxy)
        {
            if (!(UnderlyingObject is AppData)) throw new COMException("The object is not an Excel application.");
        }

        /// <summary>
        /// Evaluates a cell's formula when the sheet is calculated (the stand-in has no formula
        /// engine of its own; the host program sets this). Null leaves formula cells as they are.
        /// </summary>
        public static Func<Range, object> FormulaEvaluator { get; set; }

        public Workbooks Workbooks => new Workbooks(D);
        public Workbook ActiveWorkbook => D.Active?.W;
        public Sheets Worksheets => ActiveWorkbook?.Worksheets;
        public Sheets Sheets => ActiveWorkbook?.Sheets;
        public Window ActiveWindow => D.Active == null ? null : D.Window;
        public object Selection => D.Selection;
        public Names Names => ActiveWorkbook?.Names;
        public CommandBars CommandBars => D.Bars;
        public WorksheetFunction WorksheetFunction => new WorksheetFunction();
        public int Hwnd => 0;
        public bool ScreenUpdating { get => D.ScreenUpdating; set => D.ScreenUpdating = value; }
        public bool DisplayAlerts { get => D.DisplayAlerts; set => D.DisplayAlerts = value; }
        public bool EnableEvents { get => D.EnableEvents; set => D.EnableEvents = value; }
        public object StatusBar { get => D.StatusBar; set => D.StatusBar = value; }
        public XlCalculation Calculation { get => D.Calculation; set => D.Calculation = value; }

        public Range Range(object cell1, object cell2 = null)
        {
            if (cell1 is string s)
            {
                var r = ResolveAddress(s, D.Active?.ActiveSheet);
                if (r == null) throw new COMException($"Range '{s}' is not valid.");
                return cell2 == null ? r : r.Worksheet.Range(r, cell2);
            }
            return ((Range)cell1).Worksheet.Range(cell1, cell2);
        }

        /// <summary>Finds "[Book]Sheet!A1", "Sheet!A1", "A1" (on the given sheet) or a defined name.</summary>
        internal Range ResolveAddress(string address, SheetData sheet)
        {
            address = address.Trim().TrimStart('=');
            var bang = address.LastIndexOf('!');
            var book = sheet?.Book ?? D.Active;
            if (bang >= 0)
            {
                var prefix = address.Substring(0, bang).Trim('\'').Replace("''", "'");
                address = address.Substring(bang + 1);
                if (prefix.StartsWith("["))
                {
                    var close = prefix.IndexOf(']');
                    var bookName = prefix.Substring(1, close - 1);
                    book = D.Books.FirstOrDefault(b => string.Equals(b.Name, bookName, StringComparison.OrdinalIgnoreCase));
                    prefix = prefix.Substring(close + 1);
                }
                sheet = book?.Sheets.FirstOrDefault(x => string.Equals(x.Name, prefix, StringComparison.OrdinalIgnoreCase));
            }
            if (sheet == null) return null;
            if (A1.TryParseAreas(address, out var areas)) return new Range(sheet, areas);
            var name = book?.Names.FirstOrDefault(n => n.Sheet == sheet && n.ShortName.Equals(address, StringComparison.OrdinalIgnoreCase))
                       ?? book?.Names.FirstOrDefault(n => n.Sheet == null && n.ShortName.Equals(address, StringComparison.OrdinalIgnoreCase));
            return name?.RefersToRange;
        }

        public Range Intersect(Range arg1, Range arg2, params Range[] more)
        {
            var result = arg1;
            foreach (var r in new[] { arg2 }.Concat(more))
            {
                if (result == null || r == null) return null;
                result = result.IntersectWith(r);
            }
            return result;
        }

        public Range Union(Range arg1, Range arg2, params Range[] more)
            => new Range(arg1.S, new[] { arg1, arg2 }.Concat(more).Where(r => r != null).SelectMany(r => r.Rects).ToArray());

        public void Goto(object reference = null, object scroll = null)
        {
            var r = reference as Range ?? (reference is string s ? Range(s) : null);
            r?.Select();
        }

        public void Calculate() => CalculateFullRebuild();

        public void CalculateFullRebuild()
        {
            foreach (var s in D.Books.SelectMany(b => b.Sheets)) s.Calculate();
        }

        /// <summary>
        /// Runs a macro. The in-memory Excel has no VBA engine: a Sub of that name in a module of the active workbook
        /// is only recorded in Macros with its arguments; any other name fails as in Excel.
        /// </summary>
        public object Run(object macro, params object[] args)
        {
            if (ActiveWorkbook?.VBProject.VBComponents.Any(c => c.CodeModule.Find("Sub " + macro + "(", 0, 0, 0, 0)) != true)
                throw new COMException($"Cannot run the macro '{macro}'. The macro may not be available in this workbook.");
            D.Macros.Add((macro.ToString(), args));
            return null;
        }

        /// <summary>The macros run (Run), with their arguments.</summary>
        public IList<(string Macro, object[] Args)> Macros => D.Macros;

        /// <summary>Asks for a file name to save to; returns false when the user cancels.</summary>
        public object GetSaveAsFilename(object initialFilename = null, object fileFilter = null, object filterIndex = null, object title = null, object buttonText = null)
        {
            using (var dlg = new SaveFileDialog { FileName = initialFilename as string ?? "", Filter = Filter(fileFilter), FilterIndex = filterIndex is int i ? i : 1, Title = title as string ?? "" })
                return dlg.ShowDialog() == DialogResult.OK ? (object)dlg.FileName : false;
        }

        /// <summary>Asks for files to open: a name, or with multiSelect an array of names; false when the user cancels.
        /// Excel's array is 1-based, but Mono aborts when LINQ casts such an object[*], so this one starts at 0.</summary>
        public object GetOpenFilename(object fileFilter = null, object filterIndex = null, object title = null, object buttonText = null, object multiSelect = null)
        {
            var many = multiSelect as bool? == true;
            using (var dlg = new OpenFileDialog { Filter = Filter(fileFilter), FilterIndex = filterIndex is int i ? i : 1, Title = title as string ?? "", Multiselect = many })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return false;
                if (!many) return dlg.FileName;
                return dlg.FileNames.Cast<object>().ToArray();
            }
        }

        /// <summary>Excel's "Text (*.txt),*.txt" filter in the dialogs' "Text (*.txt)|*.txt" form.</summary>
        private static string Filter(object fileFilter)
        {
            var parts = (fileFilter as string ?? "All Files (*.*),*.*").Split(',');
            return string.Join("|", Enumerable.Range(0, parts.Length / 2).Select(i => parts[2 * i].Trim() + "|" + parts[2 * i + 1].Trim()));
        }

        public event Application_NewWorkbookEventHandler NewWorkbookEvent { add => D.NewWorkbook += value; remove => D.NewWorkbook -= value; }
        public event Application_WorkbookOpenEventHandler WorkbookOpenEvent { add => D.WorkbookOpen += value; remove => D.WorkbookOpen -= value; }
        public event Application_WorkbookActivateEventHandler WorkbookActivateEvent { add => D.WorkbookActivate += value; remove => D.WorkbookActivate -= value; }
        public event Application_WorkbookDeactivateEventHandler WorkbookDeactivateEvent { add => D.WorkbookDeactivate += value; remove => D.WorkbookDeactivate -= value; }
        public event Application_WorkbookBeforeSaveEventHandler WorkbookBeforeSaveEvent { add => D.WorkbookBeforeSave += value; remove => D.WorkbookBeforeSave -= value; }
        public event Application_SheetChangeEventHandler SheetChangeEvent { add => D.SheetChange += value; remove => D.SheetChange -= value; }
        public event Application_SheetSelectionChangeEventHandler SheetSelectionChangeEvent { add => D.SheetSelectionChange += value; remove => D.SheetSelectionChange -= value; }
        public event Application_SheetBeforeRightClickEventHandler SheetBeforeRightClickEvent { add => D.SheetBeforeRightClick += value; remove => D.SheetBeforeRightClick -= value; }
    }

    /// <summary>The application's window; FreezePanes and SplitRow are kept as set.</summary>
    public class Window : COMObject
    {
        internal Window(Application app) { Application = app; }
        public Application Application { get; }
        public bool FreezePanes { get; set; }
        public int SplitRow { get; set; }
        public int SplitColumn { get; set; }
    }

    /// <summary>The worksheet functions the add-in calls.</summary>
    public class WorksheetFunction : COMObject
    {
        /// <summary>MATCH: the 1-based position of the value in a one-row or one-column range.</summary>
        public double Match(object arg1, object arg2, object arg3 = null)
        {
            var r = (Range)arg2;
            var i = 0;
            foreach (var cell in r.Cells)
            {
                i++;
                var v = cell.Value2;
                if (Equals(v, arg1) || v is string s && arg1 is string t && s.Equals(t, StringComparison.OrdinalIgnoreCase)
                    || v is double d && arg1 != null && !(arg1 is string) && Convert.ToDouble(arg1) == d)
                    return i;
            }
            throw new COMException("Unable to get the Match property of the WorksheetFunction class");
        }
    }
}
