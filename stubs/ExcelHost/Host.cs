// Stand-in for Excel as the host of the add-in: it does Excel's part and no more. It loads the
// add-in's assembly as Excel-DNA would (creates its IExcelAddIn class and calls AutoOpen, creates
// its ExcelRibbon, loads the custom UI of the .dna file beside it and calls its onLoad callback),
// then calls registered worksheet functions, clicks ribbon controls, creates the add-in's COM
// classes (no COM here: by ProgId or full name) and reads the active sheet of the in-memory Excel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using ExcelDna.Integration.Extensibility;
using ExcelDna.Registration;
using NetOffice.ExcelApi;
using Forms = System.Windows.Forms;

namespace ExcelHost
{
    /// <summary>
    /// Excel with the add-in loaded. The add-in finds its settings in the AppDomain's base directory,
    /// which Excel-DNA sets to the add-in's folder: load it from there (Program makes such a domain).
    /// </summary>
    public class Host
    {
        private const int ErrorBase = -2146826288;
        private static readonly Regex FormulaCall = new Regex(@"^\s*=\s*([\p{L}_][\p{L}\d_.]*)\s*\((.*)\)\s*$", RegexOptions.Singleline);
        private static readonly Regex CellAddress = new Regex(@"^(('[^']+'|[\w.]+)!)?\$?[A-Za-z]{1,3}\$?\d+(:\$?[A-Za-z]{1,3}\$?\d+)?$");
        private static readonly bool HasDisplay = Environment.OSVersion.Platform != PlatformID.Unix || Environment.GetEnvironmentVariable("DISPLAY") != null;
        private readonly List<IExcelAddIn> _addIns = new List<IExcelAddIn>();

        private Host(string addinPath)
        {
            var path = Path.GetFullPath(addinPath);
            // Windows gives Excel's process a system code page. Under Mono the code-page provider that the add-in
            // registers (CodePagesEncodingProvider) fails to read it, so the host answers it first.
            System.Text.Encoding.RegisterProvider(new SystemCodePage());
            // Excel's setup lists it among the installed programs, where the add-in finds its version when the
            // process is not EXCEL.EXE.
            using (var excel = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\Excel"))
            {
                excel.SetValue("DisplayName", "Microsoft Excel");
                excel.SetValue("DisplayVersion", "16.0");
            }
            ExcelDnaUtil.Application = Excel = new Application();
            AddinAssembly = SameFolder(Path.GetDirectoryName(path), AppDomain.CurrentDomain.BaseDirectory)
                ? Assembly.Load(AssemblyName.GetAssemblyName(path))
                : Assembly.LoadFrom(path);
            ExcelIntegration.AddExportedAssembly(AddinAssembly);

            // Without ExplicitRegistration in the .dna file Excel-DNA registers the exported functions and commands itself.
            var dna = Path.ChangeExtension(path, ".dna");
            var library = File.Exists(dna) ? XDocument.Load(dna).Descendants().FirstOrDefault(e => e.Name.LocalName == "ExternalLibrary") : null;
            if ((string)library?.Attribute("ExplicitRegistration") != "true")
            {
                ExcelRegistration.GetExcelFunctions().RegisterFunctions();
                ExcelRegistration.GetExcelCommands().RegisterCommands();
            }

            var types = AddinAssembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract).ToList();
            foreach (var type in types.Where(t => typeof(IExcelAddIn).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var addIn = (IExcelAddIn)Invoke(() => Activator.CreateInstance(type));
                Invoke(() => { addIn.AutoOpen(); return null; });
                _addIns.Add(addIn);
            }

            var ribbonType = types.FirstOrDefault(t => typeof(ExcelRibbon).IsAssignableFrom(t));
            if (ribbonType != null)
                LoadRibbon(ribbonType);

            Excel.Workbooks.Add();
            Pump();
        }

        /// <summary>Starts the in-memory Excel and loads the add-in (RennoTra.dll) into it.</summary>
        public static Host Load(string addinPath) => new Host(addinPath);

        public Application Excel { get; }

        public Assembly AddinAssembly { get; }

        public ExcelRibbon Ribbon { get; private set; }

        /// <summary>The ribbon's custom UI (the customUI element); null without a ribbon.</summary>
        public XElement CustomUI { get; private set; }

        public Worksheet ActiveSheet => (Worksheet)Excel.ActiveSheet;

        /// <summary>Steps wait until the forms they opened are closed (or hidden), as a user would close them.</summary>
        public bool WaitForForms { get; set; }

        /// <summary>How long a step waits for queued macros and asynchronous functions.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromMinutes(2);

        public IEnumerable<string> FunctionNames => ExcelRegistration.Functions.Keys;

        public IEnumerable<string> CommandNames => ExcelRegistration.Commands.Keys;

        /// <summary>Unloads the add-in (AutoClose).</summary>
        public void Close() => _addIns.ForEach(a => a.AutoClose());

        #region Worksheet functions

        /// <summary>
        /// Calls a registered worksheet function from the active cell. Arguments as Excel passes them:
        /// double, string, bool, DateTime (passed as its number), object[] (an array constant),
        /// ExcelReference or Range (passed as the cells' values unless the parameter allows a reference).
        /// </summary>
        public object Call(string function, params object[] args)
        {
            if (!ExcelRegistration.Functions.TryGetValue(function, out var f))
                return ExcelError.ExcelErrorName;
            var values = args.Select((a, i) => Argument(a, i < f.ParameterRegistrations.Count && f.ParameterRegistrations[i].ArgumentAttribute.AllowReference)).ToArray();
            var caller = (Excel.Selection as Range ?? ActiveSheet.Range("A1"))[1, 1];
            var result = f.Invoke(caller, values);
            Pump();
            // An asynchronous function answers #N/A until it is done; then Excel calculates the cell again.
            if (result is ExcelError error && error == ExcelError.ExcelErrorNA)
            {
                result = f.Invoke(caller, values);
                Pump();
            }
            return result;
        }

        /// <summary>Calls a function as typed in a cell: =Name(arg1, arg2, …) with the arguments Parse reads.</summary>
        public object Evaluate(string formula)
        {
            var m = FormulaCall.Match(formula);
            if (!m.Success)
                throw new FormatException($"Not a function call: {formula}");
            return Call(m.Groups[1].Value, Split(m.Groups[2].Value).Select(a => Parse(a)).ToArray());
        }

        private object Argument(object value, bool allowReference)
        {
            switch (value)
            {
                case null:
                    return ExcelMissing.Value;
                case DateTime d:
                    return d.ToOADate();
                case object[] list:
                    var row = new object[1, list.Length];
                    for (var i = 0; i < list.Length; i++)
                        row[0, i] = Argument(list[i], false);
                    return row;
                case Range r:
                    value = XlCall.Excel(XlCall.xlfTextref, r.AddressLocal(true, true, null, true), true);
                    break;
            }
            return value is ExcelReference reference && !allowReference ? reference.GetValue() : value;
        }

        #endregion

        #region Ribbon

        private void LoadRibbon(Type ribbonType)
        {
            Ribbon = (ExcelRibbon)Invoke(() => Activator.CreateInstance(ribbonType));
            Array custom = new object[0];
            Ribbon.OnConnection(Excel, ext_ConnectMode.ext_cm_AfterStartup, null, ref custom);
            var xml = Ribbon.GetCustomUI("Microsoft.Excel.Workbook");
            if (xml != null)
            {
                CustomUI = XElement.Parse(xml);
                var onLoad = (string)CustomUI.Attribute("onLoad");
                if (onLoad != null)
                    Callback(onLoad, new RibbonUI());
            }
            Ribbon.OnStartupComplete(ref custom);
        }

        /// <summary>Calls a ribbon callback by name, as Office does.</summary>
        public object Callback(string name, params object[] args)
        {
            var method = Ribbon?.GetType().GetMethods().FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
                         ?? throw new MissingMethodException(Ribbon?.GetType().FullName ?? "ribbon", name);
            return Invoke(() => method.Invoke(Ribbon, args));
        }

        /// <summary>
        /// The ribbon's controls that the user can reach: those of the custom UI and the content of
        /// the dynamic menus, read from the callbacks each time (so nothing needs invalidating).
        /// </summary>
        public IEnumerable<XElement> Controls() => CustomUI == null ? Enumerable.Empty<XElement>() : Reach(CustomUI);

        /// <summary>The ribbon's buttons (controls with onAction).</summary>
        public IEnumerable<XElement> Buttons() => Controls().Where(e => e.Attribute("onAction") != null);

        private IEnumerable<XElement> Reach(XElement element)
        {
            yield return element;
            if (!Usable(element))
                yield break;
            var getContent = (string)element.Attribute("getContent");
            var children = getContent == null ? element.Elements()
                : Callback(getContent, Control(element)) is string content ? XElement.Parse(content).Elements() : Enumerable.Empty<XElement>();
            foreach (var child in children)
                foreach (var e in Reach(child))
                    yield return e;
        }

        /// <summary>
        /// Clicks a ribbon button found by its id, tag (a command class), the tag's last part or its
        /// label; a command class that no button shows is run through OnRunCommand with it as the tag.
        /// </summary>
        public void RunCommand(string idOrClass)
        {
            var button = Buttons().FirstOrDefault(e => new[] { "id", "tag", "label" }.Select(a => (string)e.Attribute(a))
                .Concat(new[] { ((string)e.Attribute("tag"))?.Split('.').Last() })
                .Contains(idOrClass, StringComparer.OrdinalIgnoreCase));
            if (button == null)
                Callback("OnRunCommand", new RibbonControl(idOrClass, idOrClass, Excel.ActiveWindow));
            else if (!Usable(button))
                throw new InvalidOperationException($"The ribbon button '{idOrClass}' is disabled.");
            else
                Callback((string)button.Attribute("onAction"), Control(button));
            Pump();
        }

        private RibbonControl Control(XElement e) => new RibbonControl((string)e.Attribute("id"), (string)e.Attribute("tag"), Excel.ActiveWindow);

        private bool Usable(XElement e) => State(e, "enabled", "getEnabled") && State(e, "visible", "getVisible");

        private bool State(XElement e, string attribute, string getter)
        {
            if ((string)e.Attribute(attribute) == "false")
                return false;
            var callback = (string)e.Attribute(getter);
            try
            {
                return callback == null || !(Callback(callback, Control(e)) is false);
            }
            catch (Exception)
            {
                // Office keeps the control's default state when its callback fails.
                return true;
            }
        }

        /// <summary>
        /// Right-clicks cells of the active sheet and clicks the context menu's item of that caption: the macro it names
        /// (OnAction) runs. Without a caption, only the captions of the menu's visible items are returned.
        /// </summary>
        public IList<string> ContextMenu(string address, string caption = null)
        {
            var menu = Excel.Range(address).RightClick();
            var items = menu?.Controls.Where(c => c.Visible).ToList() ?? new List<NetOffice.OfficeApi.CommandBarControl>();
            if (caption != null)
            {
                var item = items.FirstOrDefault(c => c.Caption == caption) ?? throw new InvalidOperationException($"The context menu has no '{caption}'.");
                Invoke(() => { ExcelRegistration.Commands[item.OnAction].Invoke(); return null; });
                Pump();
            }
            return items.Select(c => c.Caption).ToList();
        }

        #endregion

        #region COM classes

        /// <summary>Creates a COM class of the add-in by its ProgId (its full name unless it names one) and calls a method.</summary>
        public object CallCom(string progId, string method, params object[] args)
        {
            var type = AddinAssembly.GetExportedTypes().FirstOrDefault(t => t.IsClass && !t.IsAbstract
                    && t.GetCustomAttribute<ComVisibleAttribute>()?.Value == true
                    && new[] { t.GetCustomAttribute<ProgIdAttribute>()?.Value, t.FullName }.Contains(progId, StringComparer.OrdinalIgnoreCase))
                ?? throw new COMException($"Cannot create the object '{progId}'.");
            return CallMethod(Invoke(() => Activator.CreateInstance(type)), method, args);
        }

        /// <summary>Calls a method or reads a property by name, as a macro calls a COM object (late bound).</summary>
        public object CallMethod(object target, string method, params object[] args)
        {
            var all = args;
            var methods = new[] { target.GetType() }.Concat(target.GetType().GetInterfaces()).SelectMany(t => t.GetMethods())
                .Where(m => m.Name.Equals(method, StringComparison.OrdinalIgnoreCase) || m.Name.Equals("get_" + method, StringComparison.OrdinalIgnoreCase));
            foreach (var m in methods)
            {
                // A ParamArray takes the remaining arguments, none included.
                var ps = m.GetParameters();
                args = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute)) && all.Length >= ps.Length - 1
                       && !(all.Length == ps.Length && all[ps.Length - 1] is Array)
                    ? all.Take(ps.Length - 1).Concat(new object[] { all.Skip(ps.Length - 1).ToArray() }).ToArray()
                    : all;
                if (ps.Length < args.Length || !ps.Skip(args.Length).All(p => p.IsOptional))
                    continue;
                object[] values;
                try
                {
                    values = m.GetParameters().Select((p, i) => i < args.Length && args[i] != null ? ComArgument(args[i], p.ParameterType)
                        : p.IsOptional ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
                }
                catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException || e is ArgumentException)
                {
                    continue;
                }
                var result = Invoke(() => m.Invoke(target, values));
                Pump();
                return result;
            }
            throw new MissingMethodException(target.GetType().FullName, method);
        }

        private static object ComArgument(object value, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (t.IsInstanceOfType(value))
                return value;
            if (t.IsEnum)
                return value is string s ? Enum.Parse(t, s, true) : Enum.ToObject(t, Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (t == typeof(DateTime) && value is double d)
                return DateTime.FromOADate(d);
            if (t.IsArray && value is object[] list)
            {
                var array = Array.CreateInstance(t.GetElementType(), list.Length);
                for (var i = 0; i < list.Length; i++)
                    array.SetValue(ComArgument(list[i], t.GetElementType()), i);
                return array;
            }
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Sheet

        /// <summary>Types a value into a cell of the active sheet (text starting with "=" is a formula).</summary>
        public void SetCell(string address, object value)
        {
            Excel.Range(address).Value = value;
            Pump();
        }

        /// <summary>The active sheet's filled cells: address, value and formula (null for a constant).</summary>
        public IEnumerable<(string Address, object Value, string Formula)> FilledCells()
        {
            foreach (var cell in ActiveSheet.UsedRange)
            {
                var formula = cell.HasFormula is true ? (string)cell.Formula : null;
                if (cell.Value != null || formula != null)
                    yield return (cell.AddressLocal(false, false), cell.Value, formula);
            }
        }

        #endregion

        #region Message loop

        /// <summary>
        /// Excel's message loop for one step: runs the queued macros until nothing is queued or
        /// calculating (and, with WaitForForms, until no form shows).
        /// </summary>
        public void Pump() => Wait(TimeSpan.Zero);

        /// <summary>Keeps the message loop running for the given time, then as Pump does.</summary>
        public void Wait(TimeSpan time)
        {
            var end = DateTime.UtcNow + time;
            var limit = end + Timeout;
            while (true)
            {
                if (HasDisplay)
                    Forms.Application.DoEvents();
                var idle = ExcelAsyncUtil.PumpUntilIdle(TimeSpan.FromMilliseconds(50), TimeSpan.FromMilliseconds(100));
                var formsOpen = WaitForForms && HasDisplay && Forms.Application.OpenForms.Cast<Forms.Form>().Any(f => f.Visible);
                if (formsOpen)
                    limit = DateTime.UtcNow + Timeout;
                else if (idle && DateTime.UtcNow >= end)
                    return;
                else if (DateTime.UtcNow > limit)
                    throw new TimeoutException("The add-in is still busy.");
            }
        }

        /// <summary>Runs the message loop until the condition holds or the time is up; returns the condition.</summary>
        public bool WaitUntil(Func<bool> condition, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!condition() && DateTime.UtcNow < end)
            {
                if (HasDisplay)
                    Forms.Application.DoEvents();
                ExcelAsyncUtil.PumpUntilIdle(TimeSpan.FromMilliseconds(20), TimeSpan.FromMilliseconds(50));
            }
            return condition();
        }

        #endregion

        #region Values

        /// <summary>
        /// A value as typed in a formula or after a macro's name: "text", a number, TRUE/FALSE, a date
        /// (2024-01-31 or 31.01.2024), {a, b} (an array), A1 or A1:B2 (cells of the active sheet, unless
        /// cells is false); other text stays text, nothing is a left-out argument (null).
        /// </summary>
        public object Parse(string text, bool cells = true)
        {
            text = text.Trim();
            if (text.Length == 0)
                return null;
            if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
                return text.Substring(1, text.Length - 2).Replace("\"\"", "\"");
            if (bool.TryParse(text, out var b))
                return b;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d))
                return d;
            if (DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "dd.MM.yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                return date;
            if (text.StartsWith("{") && text.EndsWith("}"))
                return Split(text.Substring(1, text.Length - 2)).Select(a => Parse(a, cells)).ToArray();
            if (cells && CellAddress.IsMatch(text))
                return Excel.Range(text);
            return text;
        }

        /// <summary>Splits at the commas outside quotes and brackets.</summary>
        public static IEnumerable<string> Split(string args)
        {
            if (args.Trim().Length == 0)
                yield break;
            int depth = 0, start = 0;
            var quoted = false;
            for (var i = 0; i < args.Length; i++)
            {
                var ch = args[i];
                if (ch == '"')
                    quoted = !quoted;
                else if (quoted)
                    continue;
                else if (ch == '(' || ch == '{')
                    depth++;
                else if (ch == ')' || ch == '}')
                    depth--;
                else if (ch == ',' && depth == 0)
                {
                    yield return args.Substring(start, i - start);
                    start = i + 1;
                }
            }
            yield return args.Substring(start);
        }

        /// <summary>A value as Excel shows it; a table (ITableResult) as its rows with a header, an array as rows of tab-separated values.</summary>
        public static string Format(object value)
        {
            switch (value)
            {
                case null:
                case ExcelEmpty _:
                case ExcelMissing _:
                    return "";
                case ExcelError e:
                    return ErrorText(e);
                case int code when code >= ErrorBase && code < ErrorBase + 100:
                    return ErrorText((ExcelError)(code - ErrorBase));
                case string s:
                    return s;
                case bool b:
                    return b ? "TRUE" : "FALSE";
                case DateTime d:
                    return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                case IFormattable f:
                    return f.ToString(null, CultureInfo.InvariantCulture);
                case object[,] a:
                    return string.Join(Environment.NewLine, Enumerable.Range(a.GetLowerBound(0), a.GetLength(0))
                        .Select(r => string.Join("\t", Enumerable.Range(a.GetLowerBound(1), a.GetLength(1)).Select(c => Format(a[r, c])))));
            }
            var table = new[] { value.GetType() }.Concat(value.GetType().GetInterfaces())
                .Select(t => t.GetMethod("GetDataArray", new[] { typeof(bool) })).FirstOrDefault(m => m != null);
            if (table != null)
                return Format(Invoke(() => table.Invoke(value, new object[] { true })));
            if (value is IEnumerable items)
                return string.Join(Environment.NewLine, items.Cast<object>().Select(Format));
            return value.ToString();
        }

        private static string ErrorText(ExcelError error)
        {
            switch (error)
            {
                case ExcelError.ExcelErrorNull: return "#NULL!";
                case ExcelError.ExcelErrorDiv0: return "#DIV/0!";
                case ExcelError.ExcelErrorValue: return "#VALUE!";
                case ExcelError.ExcelErrorRef: return "#REF!";
                case ExcelError.ExcelErrorName: return "#NAME?";
                case ExcelError.ExcelErrorNum: return "#NUM!";
                case ExcelError.ExcelErrorNA: return "#N/A";
                default: return "#GETTING_DATA";
            }
        }

        #endregion

        internal static bool SameFolder(string a, string b)
            => string.Equals(Path.GetFullPath(a).TrimEnd('/', '\\'), Path.GetFullPath(b).TrimEnd('/', '\\'), StringComparison.OrdinalIgnoreCase);

        /// <summary>Calls by reflection and throws what the called code threw.</summary>
        private static object Invoke(Func<object> call)
        {
            try
            {
                return call();
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }

    /// <summary>The system's code page (0) as the process's default encoding.</summary>
    internal class SystemCodePage : System.Text.EncodingProvider
    {
        public override System.Text.Encoding GetEncoding(int codepage) => codepage == 0 ? System.Text.Encoding.Default : null;

        public override System.Text.Encoding GetEncoding(string name) => null;
    }

    /// <summary>The ribbon control Office hands to a callback; its context is Excel's active window.</summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, string tag, object context)
        {
            Id = id;
            Tag = tag;
            Context = context;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }

    /// <summary>The ribbon Office hands to onLoad. The host reads the callbacks every time it reads the ribbon, so there is nothing to redraw.</summary>
    public class RibbonUI : IRibbonUI
    {
        public void Invalidate() { }
        public void InvalidateControl(string controlID) { }
        public void ActivateTab(string controlID) { }
    }
}
