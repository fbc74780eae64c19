/*
 * Hooks application-level Excel events. RegisterEvents attaches the handlers to _app and
 * UnregisterEvents detaches the same set. Right-clicks insert copy and calendar buttons into the
 * cell or table popup and switch the refresh command for bound tables, and sheet edits refresh
 * ribbon controls. Selecting a multi-line corporate-actions note grows its row and stores the cell
 * in _prevCANoteSelection; the next selection change or save puts the height back. Opening or
 * creating a workbook records its template name and version and warns when it is older than the
 * template catalog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Common;
using RennoTra.Commands;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.Ribbon;
using RennoTra.SystemEx;
using RennoTra.UI;
using NetOffice;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Enums;

using WinRectangle = System.Drawing.Rectangle;

namespace RennoTra
{
    static class GlobalEventHandlers
    {
        public const string VERSION_PROP_NAME = "EfirTemplatesVersion";
        public const string TEMPLATENAME_PROP_NAME = "TemplateName";
        /// <summary>
        /// Fetched once, when the static class is first used, through SuppressException.
        /// </summary>
        static readonly NetOffice.ExcelApi.Application _app = SystemExtensions.SuppressException(() => ExcelAppExtensions.GetExcel(), null, nameof(_app));
        static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();
        /// <summary>
        /// Keys are workbook names compared case-insensitively; values are the template name and
        /// version read at open time. Entries are overwritten on reopen and never removed here.
        /// </summary>
        static readonly Dictionary<string, (string, string)> _templates = new Dictionary<string, (string, string)>(StringComparer.InvariantCultureIgnoreCase);

        struct WorkbookOpenState
        {
            public Workbook workbook;
            public Version tempVersion;
            public string docVersion;
        }

        /// <summary>
        /// First cell of the note whose row was autofitted and still has to be reset; null when no
        /// row is expanded.
        /// </summary>
        static Range _prevCANoteSelection;

        public static void RegisterEvents()
        {
            _app.SheetBeforeRightClickEvent += App_SheetBeforeRightClickEvent;
            _app.SheetSelectionChangeEvent += App_SheetSelectionChangeEvent;
            _app.SheetChangeEvent += App_SheetChangeEvent;
            _app.WorkbookBeforeSaveEvent += App_WorkbookBeforeSaveEvent;
            _app.WorkbookOpenEvent += App_WorkbookOpenEvent;
            // New workbooks go through the same handler as opened ones.
            _app.NewWorkbookEvent += App_WorkbookOpenEvent;
        }

        /// <summary>
        /// Takes back the handlers RegisterEvents added, when the add-in is closed.
        /// </summary>
        public static void UnregisterEvents()
        {
            _app.SheetBeforeRightClickEvent -= App_SheetBeforeRightClickEvent;
            _app.SheetSelectionChangeEvent -= App_SheetSelectionChangeEvent;
            _app.SheetChangeEvent -= App_SheetChangeEvent;
            _app.WorkbookBeforeSaveEvent -= App_WorkbookBeforeSaveEvent;
            _app.WorkbookOpenEvent -= App_WorkbookOpenEvent;
            _app.NewWorkbookEvent -= App_WorkbookOpenEvent;
        }

        public static (string TemplateName, string Version) GetTemplateNameVer(string fileName)
        {
            return _templates.GetValueOrDefault(fileName);
        }

        private static void AddTemplateVersion(ref WorkbookOpenState state)
        {
            // Only names ending in a digit whose prefix is a known template name are stamped: for
            // "Report1" group 1 is "Report".
            var match = Regex.Match(state.workbook.Name, @"(.*)\d+$");
            if (match.Success && MenuFactory.TempNames.Contains(match.Groups[1].Value))
            {
                state.workbook.SetCustomProperty(VERSION_PROP_NAME, state.tempVersion);
                // Marking the workbook saved keeps the property write alone from leaving it
                // flagged as changed.
                state.workbook.Saved = true;
            }
        }
        private static Version ParseDocVersion(ref WorkbookOpenState state)
        {
            try
            {
                // The Version constructor throws on null or malformed text such as "1.x", which
                // turns into null here; "2.1.0" parses.
                return new Version(state.docVersion);
            }
            catch
            {
                return null;
            }
        }

        public static (string TemplateName, string Version) GetTemplateNameVer(this Workbook workbook)
        {
            var ver = workbook.GetCustomProperty(VERSION_PROP_NAME)?.Value?.ToString();
            var tempName = workbook.GetCustomProperty(TEMPLATENAME_PROP_NAME)?.Value?.ToString();
            // The pair is returned only when both tempName.Is() and ver.Is() hold; otherwise both
            // parts are default.
            return tempName.Is() && ver.Is() ? (tempName, ver) : (default, default);
        }

        static void App_SheetBeforeRightClickEvent(COMObject sheet, Range range, ref bool cancel)
        {
            try
            {
                // SheetBeforeRightClick fires before Excel shows the popup, so buttons added here
                // appear in this same menu.
                var menu = range.Application.CommandBars;
                var lo = range.ListObject;
                if (lo == null)
                {
                    AddCopyAsStringAndCalendarsToCommandBar(menu["Cell"]);
                }
                else
                {
                    var cb = menu["List Range Popup"];
                    AddCopyAsStringAndCalendarsToCommandBar(cb);
                    // A table counts as bound when any list-object binding on its worksheet has
                    // the same table name.
                    var bound = range.Worksheet.GetAllListObjectBindings().Any(binding => binding.ListObjectName == lo.Name);
                    ConfigureRefreshCommands(cb, bound);
                }
            }
            catch (Exception e)
            {
                Logger.ErrorException("Ошибка при обновлении контекстного меню", e);
            }
        }

        static void App_SheetChangeEvent(COMObject sheet, Range range)
        {
            // Makes the ribbon query both refresh controls again after any sheet edit.
            EfirRibbon.InvalidateControl(RibbonButtons.RefreshCurrent);
            EfirRibbon.InvalidateControl(RibbonButtons.RefreshCurrentInner);
        }

        static void App_SheetSelectionChangeEvent(COMObject sheet, Range range)
        {
            try
            {
                var prevSelection = _prevCANoteSelection?.Count > 0 ? _prevCANoteSelection.Cells[1, 1] : null;
                var selection = range.GetSafeCount() > 0 ? range.Cells[1, 1] : null;
                // Moving within the same first cell skips the reset and autofit below; two nulls
                // also compare equal here.
                if (String.Equals(prevSelection?.Address, selection?.Address)) return;

                if (prevSelection != null)
                {
                    var listObject = prevSelection.ListObject;
                    if (listObject != null)
                    {
                        // The row goes back to the table's header row height, not to whatever
                        // height it had before autofit.
                        prevSelection.RowHeight = listObject.HeaderRowRange.RowHeight;
                    }
                    _prevCANoteSelection = null;
                }
                // Only text that contains a line break is expanded.
                if (!(selection.Value is string note) || !note.Contains("\n")) return;
                var lo = range.ListObject;
                if (lo == null) return;

                var settings = range.Worksheet.GetSettings<Commands.EventsHandler.CorporateActions, CorporateActionsSettings>();
                if (settings?.SelectedFields == null) return;
                var noteIndex = Array.IndexOf(settings.SelectedFields, "Note");
                var DiscEventText = Array.IndexOf(settings.SelectedFields, "DiscEventText");
                // Zero-based positions in SelectedFields are compared with the one-based sheet
                // column: with "Note" third in the list, only column 3 qualifies.
                if ((noteIndex == -1 && DiscEventText == -1)|| (range.Column != noteIndex + 1 && range.Column != DiscEventText + 1)) return;
                var commentRange = lo.ListColumns[range.Column].DataBodyRange;
                // ListColumns is indexed with the same column number, and the intersection keeps
                // cells outside that column's data body, such as the header, from being expanded.
                if (range.Application.Intersect(selection, commentRange).Count > 0)
                {
                    selection.EntireRow.AutoFit();
                    _prevCANoteSelection = selection;
                }
            }
            catch (Exception e)
            {
                Logger.DebugException("Ошибка при обработке изменения выбранной ячейки", e);
            }
        }

        /// <summary>
        /// Returns default when the worksheet has no binding for the command type; otherwise the
        /// binding's object is read with GetObject.
        /// </summary>
        private static TSettings GetSettings<TCommand, TSettings>(this Worksheet ws) where TSettings : new()
        {
            var binding = ws.BindingFor(typeof(TCommand));
            return binding == null ? default(TSettings) : binding.GetObject<TSettings>();
        }

        static void App_WorkbookBeforeSaveEvent(Workbook workbook, bool saveAsUi, ref bool cancel)
        {
            try
            {
                // A row still expanded at save time is put back to header height before the
                // workbook is written.
                var prevSelection = _prevCANoteSelection?.Count > 0 ? _prevCANoteSelection.Cells[1, 1] : null;
                if (prevSelection == null) return;
                {
                    var listObject = prevSelection.ListObject;
                    if (listObject != null)
                    {
                        prevSelection.RowHeight = listObject.HeaderRowRange.RowHeight;
                    }
                    var temp = _prevCANoteSelection;
                    // The field is cleared before Activate, so the selection change that Activate
                    // raises finds nothing left to reset; the cell to the right then becomes
                    // active.
                    _prevCANoteSelection = null;
                    temp.Offset(0, 1).Activate();
                }
            }
            catch (Exception e)
            {
                Logger.DebugException("Ошибка при обработке изменения выбранной ячейки", e);
            }
        }
        


        private static void App_WorkbookOpenEvent(Workbook workbook)
        {
            WorkbookOpenState state = default(WorkbookOpenState);
            state.workbook = workbook;
            // Both values come from workbook custom properties; a missing property reads as null.
            state.docVersion = workbook.GetCustomProperty(VERSION_PROP_NAME)?.Value?.ToString();
            var tempName = workbook.GetCustomProperty(TEMPLATENAME_PROP_NAME)?.Value?.ToString();
            if (tempName.Is() && state.docVersion.Is())
            {
                _templates[workbook.Name] = (tempName, state.docVersion);
            }

            state.tempVersion = EfirAddin.GetTemplatesVersion();
            // A catalog version equal to new Version(), that is 0.0, stops the check before any
            // stamping or comparison.
            if (state.tempVersion == new Version()) return;
            var isNewTemplate = workbook.Path.IsNone();   //  если файла нет на диске - считам его новым шаблоном
            // A workbook without a version property is stamped only when it has no path yet; saved
            // files without one are left untouched.
            if (state.docVersion.IsNone())
            {
                if (isNewTemplate) AddTemplateVersion(ref state);
                return;
            }
            var version = ParseDocVersion(ref state);
            if (version == null) return;

            // A document at 1.2 opened against catalog 1.3 gets a logged warning and a message
            // box; equal or newer versions pass silently.
            if (version < state.tempVersion)
            {
                var DocOrTemplate = isNewTemplate ? "Шаблон" : "Документ";
                var msg = $"Версия {DocOrTemplate.ToLower()}а {workbook.Name} " +
                          $"({version.GetVersionString()}) ниже, чем каталога шаблонов ({state.tempVersion.GetVersionString()}). " +
                          $"{DocOrTemplate} устарел, рекомендуем перенести данные в новую версию.";
                Logger.Warn(msg);
                UI.MessageBox.ShowWarning(msg);
            }
        }

        static void AddCopyAsStringAndCalendarsToCommandBar(CommandBar commandBar)
        {
            if (commandBar == null)
                return;

            var startIndex = 0;
            foreach (CommandBarControl v in commandBar.Controls)
            {
                // The buttons go right after the control with Id 19 when it is present, otherwise
                // at position 0.
                if (v.Id == 19)
                {
                    startIndex = v.Index + 1;
                }
                // This runs on every right-click, so an existing CopyAsString button means the set
                // is already there and nothing is added again.
                if (v.Type == MsoControlType.msoControlButton && v.OnAction == "CopyAsString")
                    return;
            }
            
            // The final true makes each button temporary, so it is not kept after Excel closes;
            // positions startIndex, +1 and +2 keep the three buttons together in order.
            var copyButton = commandBar.Controls.Add(MsoControlType.msoControlButton, null, null, startIndex, true);
            copyButton.Caption = "Копировать как строку";
            copyButton.OnAction = nameof(ExcelCommands.CopyAsString);

            var bondCalendarButton = commandBar.Controls.Add(MsoControlType.msoControlButton, null, null, startIndex+1, true);
            bondCalendarButton.Caption = "Календарь облигаций";
            bondCalendarButton.OnAction = nameof(ExcelCommands.ShowBondCalendar);
            // Starts a separator group, setting the calendar buttons apart from the copy button.
            bondCalendarButton.BeginGroup = true;

            var shareCalendarButton = commandBar.Controls.Add(MsoControlType.msoControlButton, null, null, startIndex+2, true);
            shareCalendarButton.Caption = "Календарь акций";
            shareCalendarButton.OnAction = nameof(ExcelCommands.ShowShareCalendar);
        }

        static void ConfigureRefreshCommands(CommandBar commandBar, bool boundList)
        {
            // Inserts an icon-and-caption button at the given position without a group separator.
            CommandBarButton NewButton(int index, int faceId, string onAction, string caption)
            {
                var control = (CommandBarButton) commandBar.Controls.Add(MsoControlType.msoControlButton, null, null, index, true);
                control.Style = MsoButtonStyle.msoButtonIconAndCaption;
                control.BeginGroup = false;
                control.Caption = caption;
                control.FaceId = faceId;
                control.OnAction = onAction;
                return control;
            }

            if (commandBar == null) return;
            var index = 0;
            CommandBarButton refreshListCommand = null;
            foreach (var o in commandBar.Controls)
            {
                var control = (CommandBarControl) o;
                // The control with Id 459 is hidden for bound tables and marks where a new refresh
                // button goes; the add-in's own button is found by its OnAction name.
                if (control.Id == 459)
                {
                    control.Visible = !boundList;
                    index = control.Index + 1;
                }
                if (control.Type == MsoControlType.msoControlButton && control.OnAction == nameof(ExcelCommands.RefreshCurrentList))
                {
                    refreshListCommand = (CommandBarButton) control;
                }
            }
            // The add-in's button is created only when none was found and is shown only for bound
            // tables, so it and the built-in control are shown in turn.
            refreshListCommand = refreshListCommand ?? NewButton(index, 459, nameof(ExcelCommands.RefreshCurrentList), "Обновить");
            refreshListCommand.Visible = boundList;
        }

    }
}
