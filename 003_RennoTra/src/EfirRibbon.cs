/*
 * Acts as the add-in's Excel-DNA ribbon: Office calls its public methods as ribbon callbacks,
 * which run menu commands, open templates, insert worksheet functions, refresh bound tables,
 * relink VBA type-library references and drive the updates-center button. Several enabled-state
 * callbacks share IsInEditMode, which reads cell editing from whether a particular command-bar
 * control is disabled. OnRibbonLoad has to run before any invalidation: it stores the IRibbonUI in
 * a static field that the helpers read, and hooks workbook events so the ribbon is re-queried when
 * the active workbook or sheet changes. The constructor publishes the instance through Instance
 * and wires a one-shot timer that re-queries the updates-center button.
 */
using ExcelDna.Integration;
using ExcelDna.Integration.CustomUI;
using RennoTra.UI;
using RennoTra.Helpers;
using RennoTra.Ribbon;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.LocalStorage;
using RennoTra.Common;
using NetOffice;
using NetOffice.ExcelApi;
using NetOffice.OfficeApi;
using Common;
using VBIDE = NetOffice.VBIDEApi;
using System;
using System.Linq;
using System.Reflection;
using RennoTra.Commands;
using RennoTra.Commands.UpdatesCenter;
using System.Runtime.InteropServices;
using System.Timers;
using RennoTra.Log;
using System.Text.RegularExpressions;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Providers;

namespace RennoTra
{
    [Guid("7E391549-6ABD-4ABB-A87A-71C7090C2B4C")]
    [ComVisible(true)]
    public class EfirRibbon : ExcelRibbon, IEfirRibbon
    {
        #region Дочерние классы

        /// <summary>
        /// Snapshot of one VBA reference, taken in OnRefreshCOM before any reference is removed, so
        /// GUID and path stay readable while the collection changes.
        /// </summary>
        private class ComReference
        {
            public ComReference(VBIDE.Reference reference)
            {
                // The GUID is read before the path so that a reference whose FullPath throws still
                // carries a GUID for matching; such an entry is marked Dead and its Path stays
                // null.
                Guid = reference.Guid;
                try
                {
                    Path = reference.FullPath;
                }
                catch
                {
                    Dead = true;
                }
            }

            public string Guid { get; set; }

            public string Path { get; set; }

            public bool Dead { get; set; }
        }

        #endregion


        /// <summary>
        /// One-shot 3000 ms timer: AutoReset false means each Start gives a single Elapsed.
        /// GetUpdatesCenterSupertip starts it after resetting the updates state.
        /// </summary>
        private readonly Timer _invalidateTimer = new Timer(TimeSpan.FromSeconds(3).TotalMilliseconds) { AutoReset = false };
        /// <summary>
        /// Keys are ribbon control ids. The non-breaking space keeps "BridaZo" on one line.
        /// </summary>
        private static readonly Dictionary<string, string> _ribbonLabels = new Dictionary<string, string>
        {
            { "UpdatesCenter", "Центр обновлений" },
            { "RegulatoryRiskMenu", "Регуляторный риск" },
            { "InquiriesMenu", "Справки, выгрузки, расчеты" },
            { "DictionariesHandler", "Справочники и классификаторы" },
            { "ResultsRisksCalculators", "Итоги, риски и калькуляторы" },
            { "SearchHandler", "Поиск и фильтры" },
            { "EventsHandler", "События" },
            { "UnloadingsHandler", "Выгрузки" },
            { "ExchangeResultsHandler", "Итоги и ЦЦ" },
            { "RatingsCreditRisk", "Рейтинги, кредитный риск" },
            { "BridaZoFunctions", "RU\u00A0Data" },
            { "RatingFunctions", "Рейтинги" },
            { "PriceFunctions", "Цены" },
            { "CalculationsFunctions", "Расчет" },
            { "RegtechFunctions", "Регтех" },
            { "HelpHandler", "Помощь" },
        };
        /// <summary>
        /// Captures the last two backslash-separated segments of a path, e.g.
        /// "C:\T\Bonds\Price.xltx" gives "Bonds\Price.xltx", which is the key looked up in
        /// MenuFactory.Templates. A path with fewer than two separators does not match.
        /// </summary>
        private static readonly Regex _tempPath = new Regex(@"\\([^\\]+\\[^\\]+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly IAddInLogger _logger = Container.Resolve<IAddInLogger>();
        /// <summary>
        /// OnRefreshCOM uses a GUID's 1-based position in this array as the file name to re-add
        /// from the add-in folder, so the order of entries matters.
        /// </summary>
        private static readonly string[] _knownTypeLibs = new[] { "{9860A326-1A74-11EA-88A1-186024A4F1BA}", "{BB55B53B-89E0-4261-ABBC-BB8CF1AC37C1}", "{9860A3AF-1A74-11EA-88A1-186024A4F1BA}" };
        /// <summary>
        /// Null until OnRibbonLoad; the static helpers guard with ?., but the workbook and sheet
        /// event handlers call it directly.
        /// </summary>
        private static IRibbonUI _ribbonUI;
        /// <summary>
        /// Selects the updates-center image resource and label; GetUpdatesCenterSupertip moves it
        /// from UCS_Updated back to UCS_Idle.
        /// </summary>
        internal static UpdatesCenterState UpdatesCenterState { get; set; }


        public EfirRibbon()
        {
            Instance = this;
            // Timer events fire on a thread-pool thread, so the invalidation is queued with
            // QueueAsMacro to run on Excel's main thread.
            _invalidateTimer.Elapsed += (s, e) => ExcelAsyncUtil.QueueAsMacro(() => InvalidateControl(RibbonButtons.UpdatesCenter));
        }

        public string GetDynamicContent(IRibbonControl control)
        {
            // Looks up the menu by control id across MenuFactory.AllMenu; when none is found, null
            // is returned to the ribbon.
            var dynamicMenu = MenuFactory.GetMenu(MenuFactory.AllMenu, control.Id, null);

            return dynamicMenu?.ToString();
        }

        public void OnRunCommand(IRibbonControl control)
        {
            // The tag is dotted and only its last segment is the menu id, e.g. "A.B.Bonds" gives
            // "Bonds"; an unknown id shows a warning instead of running anything.
            var tagParts = control.Tag.Split('.');
            var menuId = tagParts.Last();
            if (!MenuFactory.CommandTypes.TryGetValue(menuId, out var commandType))
            {
                MessageBox.ShowWarning($"Команда для меню {control.Tag} не найдена.");
                return;
            }

            // The command runs against the active sheet of the Excel instance that raised the
            // callback.
            EfirCommandMenu.RunCommand(commandType, control.GetExcel().GetActiveSheet(), null);
        }

        public bool CanOpenTemplate(IRibbonControl control)
        {
            RibbonMenu GetTempMenu()
            {
                // The tag holds a template file path; only its last two segments identify the
                // template.
                var match = _tempPath.Match(control.Tag);
                if (!match.Success)
                {
                    return null;
                }

                return MenuFactory.Templates.GetValueOrDefault(match.Groups[1].Value);
            };

            var tempRibbonMenu = GetTempMenu();

            // A tag that matches no known template defaults to enabled: the version check counts
            // as passed and the subscription as Available. A known template must accept the
            // running add-in version.
            var handled = tempRibbonMenu?.IsAcceptable(EfirAddin.Instance.Version) ?? true;
            var subscriptionStatus = tempRibbonMenu?.SubscriptionStatus ?? SubscriptionStatus.Available;

            using (var excel = control.GetExcel())
            {
                // Enabled only outside cell edit mode, with the version accepted and the
                // subscription Available or NotRequired.
                return !IsInEditMode(excel) && handled
                                             && (subscriptionStatus == SubscriptionStatus.Available ||
                                                 subscriptionStatus == SubscriptionStatus.NotRequired);
            }

        }

        public void OnOpenTemplate(IRibbonControl control)
        {
            // A tag that is not an existing file does nothing, silently. Workbooks.Add with a path
            // creates a new workbook based on that file.
            if (File.Exists(control.Tag))
            {
                using (var excel = control.GetExcel())
                {
                    excel.Workbooks.Add(control.Tag);
                }
            }
        }

        public void OnInsertFunction(IRibbonControl control)
        {
            var functionName = control.Tag;
            // Empty tags are ignored; no Excel object is opened for them.
            if (functionName.IsNone())
            {
                return;
            }

            using (var excel = control.GetExcel())
            {
                InsertFunction(excel, functionName);
            }
        }

        /// <summary>
        /// Leaves cell edit mode by sending Escape. The as-cast yields null for anything but an
        /// Application, and IsInEditMode treats null as not editing, so nothing is sent then.
        /// Errors are logged and swallowed.
        /// </summary>
        public void TurnOffEditMode(object app)
        {
            try
            {
                var excel = app as NetOffice.ExcelApi.Application;
                if (!IsInEditMode(excel))
                {
                    return;
                }

                SendKeys.DoEvents();
                SendKeys.SendWait("{ESC}");
                SendKeys.DoEvents();
            }
            catch (Exception e)
            {
                _logger.ErrorException("Ошибка при отключении режима редактирования", e);
            }
        }

        /// <summary>
        /// Types the formula by keystrokes: activates the first cell of the selection, presses
        /// Escape, types "=", the name and "(", then Shift+F3, which in Excel opens the arguments
        /// dialog for the function being typed. The parenthesis is wrapped in braces because it is
        /// a special character in SendKeys syntax, and DoEvents between sends lets Excel process
        /// each key. Telemetry is recorded only after all keys are sent; any exception, including a
        /// selection that is not a Range, is logged and not rethrown.
        /// </summary>
        private static void InsertFunction(NetOffice.ExcelApi.Application app, string functionName)
        {
            try
            {
                // Template name and version come from the active workbook's name and are passed
                // only to telemetry.
                var (templateName, templateVersion) = GlobalEventHandlers.GetTemplateNameVer(app.ActiveWorkbook.Name);

                (app.Selection as Range).Cells[1, 1].Activate();
                SendKeys.DoEvents();
                SendKeys.SendWait("{ESC}");
                SendKeys.DoEvents();
                SendKeys.SendWait("=");
                SendKeys.DoEvents();
                SendKeys.SendWait(functionName);
                SendKeys.DoEvents();
                SendKeys.SendWait("{(}");
                SendKeys.DoEvents();
                SendKeys.SendWait("+{F3}");
                SendKeys.DoEvents();

                Telemetry.AddFunctionRecord(functionName, true, templateName, templateVersion);
            }
            catch (Exception e)
            {
                _logger.ErrorException("Ошибка при добавлении функции в ячейку", e);
            }
        }

        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed ribbon.
        /// </summary>
        internal static IEfirRibbon Instance { get; private set; }

        /// <summary>
        /// Wraps Excel-DNA's Application object in NetOffice; the two workbook handlers stay
        /// subscribed on this wrapper for the session.
        /// </summary>
        public void OnRibbonLoad(IRibbonUI sender)
        {
            _ribbonUI = sender;

            var application = new NetOffice.ExcelApi.Application(null, ExcelDna.Integration.ExcelDnaUtil.Application);
            application.WorkbookDeactivateEvent += App_WorkbookDeactivateEvent;
            application.WorkbookActivateEvent += App_WorkbookActivateEvent;
        }

        /// <summary>
        /// Returns true only when the control with type 1 and id 18 on the "Worksheet Menu Bar"
        /// exists and is disabled. A null Excel object or a null lookup result gives false.
        /// </summary>
        public bool IsInEditMode(NetOffice.ExcelApi.Application excel)
        {
            if (excel == null)
            {
                return false;
            }

            var pasteCmdInEditing = SystemExtensions.SuppressException<CommandBarControl>(
                () => excel.CommandBars["Worksheet Menu Bar"].FindControl(1, 18, Type.Missing, Type.Missing, true),
                null,
                "IsInEditMode");
            return pasteCmdInEditing != null && pasteCmdInEditing.Enabled == false;
        }

        /// <summary>
        /// Sheet activation is hooked per workbook so that switching sheets also re-queries the
        /// ribbon; deactivation removes the handler, so a workbook activated again does not collect
        /// duplicate handlers.
        /// </summary>
        private void App_WorkbookActivateEvent(NetOffice.ExcelApi.Workbook Wb)
        {
            _ribbonUI.Invalidate();
            Wb.SheetActivateEvent += Wb_SheetActivateEvent;
        }

        private void App_WorkbookDeactivateEvent(NetOffice.ExcelApi.Workbook Wb)
        {
            Wb.SheetActivateEvent -= Wb_SheetActivateEvent;
            _ribbonUI.Invalidate();
        }

        private void Wb_SheetActivateEvent(COMObject Sh)
        {
            _ribbonUI.Invalidate();
        }

        /// <summary>
        /// Re-queries only the two refresh buttons; does nothing before OnRibbonLoad.
        /// </summary>
        private void InvalidateRefreshCommands()
        {
            if (_ribbonUI == null)
            {
                return;
            }

            InvalidateControl(RibbonButtons.RefreshCurrent);
            InvalidateControl(RibbonButtons.RefreshCurrentInner);
        }

        public Dictionary<string, string> RibbonLabels => _ribbonLabels;

        /// <summary>
        /// The work is queued as a macro so it can be requested from any thread; the try covers
        /// only the queuing, not exceptions raised when the queued action later runs.
        /// </summary>
        public static void InvalidateAndActivate()
        {
            try
            {
                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    _ribbonUI?.Invalidate();
                    ActivateEfirTab();
                });
            }
            catch (Exception e)
            {
                _logger.ErrorException("Ошибка при обновлении ленты", e);
            }
        }

        /// <summary>
        /// Only COMException is caught and logged; other exceptions reach the caller.
        /// </summary>
        public static void InvalidateControl(RibbonButtons controlId)
        {
            try
            {
                _ribbonUI?.InvalidateControl(controlId.ToString());
            }
            catch (COMException e)
            {
                _logger.ErrorException("Ошибка при обновлении ленты", e);
            }
        }

        public static void ActivateEfirTab()
        {
            // Does nothing until OnRibbonLoad has stored the ribbon.
            _ribbonUI?.ActivateTab("EfirCustomTab");
        }

        public void OnSettingsPressed(IRibbonControl control)
        {
            EfirAddin.ShowSettings();
        }

        public void OnCheckConnection(IRibbonControl control)
        {
           

            // Checks in order: settings present, IInfoApi resolvable, session connected. The first
            // failure gives its message, and any exception becomes the generic connection-check
            // error after being logged.
            CheckConnectionResult CheckServerConnection()
            {
                try
                {
                    if (EfirContainer.ConnectionSettings?.UserSettings == null)
                    {
                        return CheckConnectionResult.Fail(RS.EmptyConfiguration_Error);
                    }

                    // The resolved instance is discarded; the call only checks that resolution
                    // does not throw.
                    Container.Resolve<IInfoApi>();

                    if (!EfirAddin.Session.IsConnectionAvailable())
                    {
                        return CheckConnectionResult.Fail("Сессия не открыта");
                    }

                    return CheckConnectionResult.Success(RS.ServerIsOnline);
                }
                catch (Exception e)
                {
                    _logger.ErrorException(RS.ConnectionCheck_Error, e);
                    return CheckConnectionResult.Fail(RS.ConnectionCheck_Error);
                }
            }

            var result = CheckServerConnection();

            if (result.IsSuccess)
            {
                MessageBox.ShowInfo(result.Message, RS.Information);
            }
            else
            {
                MessageBox.ShowError(result.Message, RS.CompRoot_Error);
            }
        }

        public bool HasActiveWorksheet(IRibbonControl control)
        {
            return ExcelAppExtensions.AppHasActiveSheet();
        }

        public bool CanCopy(IRibbonControl control)
        {
            using (var excel = control.GetExcel())
            {
                return !IsInEditMode(excel);
            }
        }

        /// <summary>
        /// Needs an active worksheet with at least one table binding; the first binding counts only
        /// when the sheet has any ListObject or its command implements ICustomUpdateCommand. A null
        /// Context means no window, so the button is disabled.
        /// </summary>
        public bool CanRefresh(IRibbonControl control)
        {
            if (control.Context == null)
            {
                return false;
            }

            using (var excel = control.GetExcel())
            {
                return excel.ActiveWorkbook != null
                       && !IsInEditMode(excel)
                       && excel.ActiveSheet is Worksheet ws
                       && ws.GetAllListObjectBindings().FirstOrDefault() is ListObjectBinding lob
                       && (ws.ListObjects.Any() || lob.GetCommand() is ICustomUpdateCommand);
            }
        }

        /// <summary>
        /// Disabled while any command is running. Otherwise every worksheet of the active workbook
        /// is checked, and one with any table binding is enough.
        /// </summary>
        public bool CanRefreshAll(IRibbonControl control)
        {
            if (control.Context == null || EfirCommandMenu.HasRunningCommands)
            {
                return false;
            }

            using (var excel = control.GetExcel())
            {
                return excel.ActiveWorkbook != null && excel.ActiveWorkbook.Worksheets.Any(ws => ws is Worksheet worksheet && worksheet.GetAllListObjectBindings().HasAny())
                       && !IsInEditMode(excel);
            }
        }

        public bool CanTransitToBridazo(IRibbonControl control) => true;

        public bool HasInstrumentsTable(IRibbonControl control)
        {
            using (var excel = control.GetExcel())
            {
                // Binding names are dotted; only the last segment is compared, exactly and
                // case-sensitively. HasCompaniesTable below follows the same rule.
                return excel.ActiveSheet is Worksheet ws && ws.GetListObjectBindingNames().Any(name => name.Split('.').Last() == "ReferenceParams");
            }
        }

        public bool HasCompaniesTable(IRibbonControl control)
        {
            using (var excel = control.GetExcel())
            {
                return excel.ActiveSheet is Worksheet ws && ws.GetListObjectBindingNames().Any(name => name.Split('.').Last() == "Companies");
            }
        }

        /// <summary>
        /// True only when the active workbook's VBA project has a component named
        /// ImportDataFromOldVersion whose code contains "Public Sub ImportData(". Any exception,
        /// such as one from reading VBProject, gives false after logging.
        /// </summary>
        public bool HasImportMacro(IRibbonControl control)
        {
            try
            {
                using (var excel = control.GetExcel())
                {
                    var codeModule = excel.GetActiveWorkbook().VBProject.VBComponents.FirstOrDefault(v => v.Name == "ImportDataFromOldVersion")?.CodeModule;

                    if (codeModule == null)
                    {
                        return false;
                    }

                    return codeModule.Find("Public Sub ImportData(", 0, 0, codeModule.CountOfLines, 0);
                }
            }
            catch (Exception e)
            {
                _logger.ErrorException("Не удалось определить наличие процедуры ImportData", e);

                return false;
            }
        }

        /// <summary>
        /// Uses control.Context directly without disposing it. After the refresh, the two refresh
        /// buttons are re-queried and the add-in tab is reselected.
        /// </summary>
        public void OnRefreshCurrent(IRibbonControl control)
        {
            var app = new NetOffice.ExcelApi.Application(null, control.Context);
            EfirCommandMenu.RefreshTable(app);

            InvalidateRefreshCommands();
            ActivateEfirTab();
        }

        /// <summary>
        /// Each add-in reference is snapshotted first, then re-added from the add-in folder under
        /// the file named by its GUID's 1-based position in _knownTypeLibs, e.g. the second GUID
        /// re-adds file "2". Dead references only log a warning, and references matched by path
        /// whose GUID is not in the array are left alone.
        /// </summary>
        public void OnRefreshCOM(IRibbonControl control)
        {
            using (var excel = control.GetExcel())
            {
                var references = excel.ActiveWorkbook.VBProject.References;
                var efirRefs = GetEfirReferences(references);

                // The snapshot is taken before any Remove, so each reference's GUID and path are
                // read while the collection is still unchanged.
                var cachedRefs = efirRefs.Select(r => new ComReference(r)).ToList();

                efirRefs.ForEach(r => 
                {
                    var cachedRef = cachedRefs.FirstOrDefault(cr => cr.Guid == r.Guid);
                    if (cachedRef == null)
                    {
                        return;
                    }

                    if (cachedRef.Dead)
                    {
                        _logger.Warn("В проекте VBA есть ссылки на отсутствующие библиотеки EfirAddin, необходимо переподключить их вручную.");

                        return;
                    }

                    // FindIndex returns -1 for no match, so after adding 1 a zero index means the
                    // GUID is not known.
                    var index = Array.FindIndex(_knownTypeLibs, guid => guid == cachedRef.Guid) + 1;
                    if (index == 0)
                    {
                        return;
                    }

                    references.Remove(r);
                    references.AddFromFile(Path.Combine(ExcelAppExtensions.AddinLocation, index.ToString()));
                });
            }

            ActivateEfirTab();
        }

        /// <summary>
        /// A null Context, a missing active workbook or any exception, such as from reading
        /// VBProject, gives false.
        /// </summary>
        public bool CanRefreshCOM(IRibbonControl control)
        {
            if (control.Context == null)
            {
                return false;
            }

            try
            {
                using (var excel = control.GetExcel())
                {
                    if (excel.ActiveWorkbook == null)
                    {
                        return false;
                    }

                    return GetEfirReferences(excel.ActiveWorkbook.VBProject.References).Count > 0;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A reference belongs to the add-in if its path contains "RennoTra". When the path cannot
        /// be read, it matches only by GUID against _knownTypeLibs.
        /// </summary>
        private List<VBIDE.Reference> GetEfirReferences(VBIDE.References references) 
            => references.Where(r => {
                try 
                { 
                    return r.FullPath.Contains("RennoTra"); 
                } 
                catch 
                { 
                    return _knownTypeLibs.Contains(r.Guid); 
                } 
            })
            .ToList();

        public void OnRefreshAll(IRibbonControl control)
        {
            EfirCommandMenu.RefreshAll(null, true);

            InvalidateRefreshCommands();
            ActivateEfirTab();
        }

        /// <summary>
        /// True when the first binding's command type implements ICommandWithForm. The "is bool
        /// value" pattern turns a null anywhere in the ?. chain into false.
        /// </summary>
        public bool HasDataDialog(IRibbonControl control)
        {
            if (control.Context == null)
            {
                return false;
            }

            using (var excel = control.GetExcel())
            {
                return excel.ActiveSheet is Worksheet ws
                       && ws.GetAllListObjectBindings().FirstOrDefault()?.GetCommandType()?.GetTypeInfo().ImplementedInterfaces.Contains(typeof(ICommandWithForm)) is bool value
                       && value;
            }
        }

        /// <summary>
        /// Short-circuit: the Excel object for the edit-mode check is opened only when the sheet
        /// has a data dialog.
        /// </summary>
        public bool CanUpdateData(IRibbonControl control)
        {
            bool InEditMode()
            {
                using (var excel = control.GetExcel())
                {
                    return IsInEditMode(excel);
                }
            }

            return HasDataDialog(control) && !InEditMode();
        }

        /// <summary>
        /// Afterwards the whole ribbon is invalidated and the tab reselected through a queued
        /// macro.
        /// </summary>
        public void OnDataProperties(IRibbonControl control)
        {
            EfirCommandMenu.EditTable(control.GetExcel());
            InvalidateAndActivate();
        }

        /// <summary>
        /// The first cell of the selection, upper-cased and URL-escaped, is the instrument id; a
        /// non-Range selection or an empty cell gives an empty id. Task.Run moves the async call
        /// off Excel's thread, and Result blocks this callback until the URI is ready; failures
        /// propagate, and finally still disposes the Excel object.
        /// </summary>
        public void OnTransitToBridazo(IRibbonControl control)
        {
            var app = control.GetExcel();
            try
            {
                string id = (app.Selection as Range)?.Cells[1,1]?.Value?.ToString()?.ToUpperInvariant();
                var escapedId = id == null ? string.Empty : Uri.EscapeDataString(id);

                var urlBuilder = new BridaZoUrlBuilder(new Uri(Container.Resolve<IAppSettings>().BridazoSiteUrl), EfirAddin.Session);
                var uriTask = Task.Run(() => urlBuilder.GetBridaZoUriForInstrumentAsync(escapedId));
                var uri = uriTask.Result;

                Process.Start(uri.ToString());
            }
            finally
            {
                app?.Dispose();
            }
        }

        public void OnCopyAsString(IRibbonControl control)
        {
            EfirCommands.CopyAsString();
        }

        public void OnCopyInstruments(IRibbonControl control)
        {
            CopyData(control, EfirCommands.GetSelectedInstruments);
        }

        public void OnCopyCompanies(IRibbonControl control)
        {
            CopyData(control, EfirCommands.GetSelectedCompanies);
        }

        /// <summary>
        /// Non-empty results are trimmed and joined one per line onto the clipboard, while an empty
        /// result clears it. Only ApplicationException is shown as a warning; other exceptions
        /// propagate.
        /// </summary>
        private void CopyData(IRibbonControl control, Func<NetOffice.ExcelApi.Application, string[]> getData)
        {
            try
            {
                using (var excel = control.GetExcel())
                {
                    var data = getData(excel);
                    if (data.HasAny())
                    {
                        UI.Clipboard.SetText(string.Join(Environment.NewLine, data.TrimItems(true)));
                    }
                    else
                    {
                        UI.Clipboard.Clear();
                    }
                }
            }
            catch (ApplicationException e)
            {
                MessageBox.ShowWarning(e.Message, "Предупреждение");
            }
        }

        /// <summary>
        /// Entry point for callers holding an untyped Excel object; non-Application objects and
        /// empty names are ignored.
        /// </summary>
        public void InsertFunction(object excelApp, string functionName)
        {
            if (excelApp is NetOffice.ExcelApi.Application app && !functionName.IsNone())
            {
                InsertFunction(app, functionName);
            }
        }

        /// <summary>
        /// Tags containing "RennoTra.Commands" are matched by handler against their last dotted
        /// segment, and other tags by menu name against the whole tag. The result is false only
        /// when a menu is found and its SubscriptionsLack has items; no match or an exception gives
        /// true.
        /// </summary>
        public bool HasSubscription(IRibbonControl control)
        {
            try
            {
                RibbonMenu subscribedMenu;

                if (control.Tag.ContainsInvariant("RennoTra.Commands"))
                {
                    subscribedMenu = MenuFactory.CommandsMenu.Values
                                                .SelectMany(v => v)
                                                .FirstOrDefault(v => v.Handler == control.Tag.Split('.').Last());
                }
                else
                {

                    subscribedMenu = MenuFactory.FunctionsMenu.Values
                                                .SelectMany(v => v)
                                                .FirstOrDefault(v => v.Name == control.Tag);
                }

                return subscribedMenu?.SubscriptionsLack.HasNothing() != false;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// The image resource is named after the current state's enum name; the bitmap is converted
        /// and then disposed.
        /// </summary>
        public object GetUpdatesCenterImage(IRibbonControl control)
        {
            using (var stream = new MemoryStream((byte[])RS.ResourceManager.GetObject(UpdatesCenterState.ToString())))
            using (var bitmap = new Bitmap(stream))
            {
                return FormsController.ImageToPictureDisp(bitmap);
            }
        }

        /// <summary>
        /// Disabled while an updater process is set.
        /// </summary>
        public bool GetUpdatesCenterEnabled(IRibbonControl control)
            => AddinUpdater.UpdaterProcess == null;

        /// <summary>
        /// A scheduled update overrides every state; UCS_Idle and any unlisted state fall back to
        /// the default label.
        /// </summary>
        public string GetUpdatesCenterLabel(IRibbonControl control)
        {
            if (AddinUpdater.UpdaterProcess != null)
                return "Запланировано обновление";

            switch (UpdatesCenterState)
            {
                case UpdatesCenterState.UCS_DownloadingAddin:
                    return "Скачивается обновление Efir Add-in";

                case UpdatesCenterState.UCS_DownloadingTemplates:
                    return "Скачивается обновление шаблонов";

                case UpdatesCenterState.UCS_Updated:
                    return "Efir Add-in обновлен";

                default:
                    return "Центр обновлений";

            }
        }

        /// <summary>
        /// Reading the supertip in UCS_Updated is one-shot: the state returns to idle and the timer
        /// re-queries the button three seconds later, while this call still returns the version
        /// text.
        /// </summary>
        public string GetUpdatesCenterSupertip(IRibbonControl control)
        {
            if(UpdatesCenterState == UpdatesCenterState.UCS_Updated)
            {
                UpdatesCenterState = UpdatesCenterState.UCS_Idle;
                _invalidateTimer.Start();

                return "RennoTra Addin был обновлен до версии " + EfirAddin.Instance.Version.GetVersionString();
            }

            return GetUpdatesCenterLabel(control);
        }
    }
}
