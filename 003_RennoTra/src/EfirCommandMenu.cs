/*
 * Runs add-in commands that fetch data and write it into Excel tables (list objects) bound to
 * worksheets, and reports progress and errors in the status bar and on the sheet. RefreshTable,
 * EditTable, RefreshAll, FinishCommand and the Type-based RunCommand all lead into the private
 * RunCommand, which settles the binding, table action, target sheet and settings before anything
 * is fetched. It then either fetches the update options and writes them before returning, or
 * starts a thread-pool task that stores its GetUpdateOptionsResult in _updateOptions under a fresh
 * Guid. A timer callback registered in the static constructor calls FinishTask, which takes one
 * queued paging result or one completed task's result per tick and passes it to UpdateWorksheet.
 * _tasks, _pagings, _updateOptions and _executing are static state shared by these paths, and
 * WaitForCommands drains the same queues by polling when a caller must block.
 */
using Autofac;
using Autofac.Core;
using Common;
using DataHubAdapter.Models;
using RennoTra.Commands;
using RennoTra.Ribbon;
using Efir.DataHub.Models.Models.System;
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Helpers;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.UI;
using ExcelDna.Integration;
using Microsoft.Win32;
using NetOffice.ExcelApi;
using Newtonsoft.Json.Linq;
using Serilog.Context;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.UI.PagingForm;
using TasksConsole = RennoTra.UI.TasksConsole;

namespace RennoTra
{
    internal static class EfirCommandMenu
    {
        #region Nested types

        /// <summary>
        /// Key in binding.Parameters whose value is a JSON object of command settings;
        /// UpdateCalcDate parses and rewrites it.
        /// </summary>
        private const string SETTINGS_PARAM = "Settings";
        /// <summary>
        /// Property of that settings JSON that RefreshAll overwrites with the calculation date, but
        /// only if the property is already present.
        /// </summary>
        private const string DATE_FROM = "DateFrom";

        /// <summary>
        /// Carries the outcome of GetOptionsAsync to UpdateWorksheet; a fetch failure is stored in
        /// Exception instead of being thrown, so that it can be rethrown and reported on the sheet
        /// later.
        /// </summary>
        public class GetUpdateOptionsResult
        {
            public ListObjectUpdateOptions Options { get; set; }
            public ListObjectBinding Binding { get; set; }
            public CommandMode Mode { get; set; }
            public IEfirCommand Command { get; set; }
            public Exception Exception { get; set; }
        }

        /// <summary>
        /// Read through binding.GetGenericSettings in AddMessageToSheet only to learn where a
        /// command's output starts.
        /// </summary>
        private class OutputSettings : BaseSettings, IOutput, ICommandSettings
        {
            public bool? NewSheet { get; set; }

            public string FirstCellAddress { get; set; }

            public string OutputCell
            {
                get => FirstCellAddress;
                // Assigning OutputCell fills FirstCellAddress only while it is still null, whereas
                // assigning FirstCellAddress always replaces it: with FirstCellAddress "B2",
                // setting OutputCell to "C3" keeps "B2"; in the other order "B2" wins as well.
                set => FirstCellAddress = FirstCellAddress ?? value;
            }
        }

        /// <summary>
        /// New and Edit come from the ribbon with forms shown (Edit opens the form for editing);
        /// Refresh and RefreshAll re-run a stored binding without activating its sheet; Finish
        /// writes output to the binding's current sheet without picking a new one.
        /// </summary>
        public enum CommandMode
        {
            New,
            Edit,
            Refresh,
            Finish,
            RefreshAll
        }

        #endregion Nested types

        #region Fields

        /// <summary>
        /// Tasks started by the async path of RunCommand; FinishTask removes a record once its task
        /// has completed. Adds and removes happen under _updateLock.
        /// </summary>
        private static readonly List<TaskRecord> _tasks = new List<TaskRecord>();
        /// <summary>
        /// Finished paged loads queued by AddPagingResult; FinishTask serves these before any
        /// background task result.
        /// </summary>
        private static readonly List<GetUpdateOptionsResult> _pagings = new List<GetUpdateOptionsResult>();
        /// <summary>
        /// Both services are resolved once, when the class is first used.
        /// </summary>
        private static readonly IAddInLogger _logger = Container.Resolve<IAddInLogger>();
        private static readonly IEfirRibbon _ribbon = Container.Resolve<IEfirRibbon>();
        private static readonly object _updateLock = new object();
        /// <summary>
        /// Background results keyed by the same Guid that the matching TaskRecord holds as
        /// CommandId, which is how FinishTask pairs a completed task with its output.
        /// </summary>
        private static readonly ConcurrentDictionary<Guid, GetUpdateOptionsResult> _updateOptions = new ConcurrentDictionary<Guid, GetUpdateOptionsResult>();

        /// <summary>
        /// Flattened list of every ribbon menu and all nested submenus, searched by FindMenu and
        /// GetMenuName; NoNulls drops the null entries SelectSubMenus can yield.
        /// </summary>
        private static List<RibbonMenu> _commandsMenusInstance = MenuFactory.CommandsMenu
            .SelectMany(v => v.Value.SelectMany(SelectSubMenus))
            .NoNulls()
            .ToList();

        /// <summary>
        /// True while UpdateWorksheet writes to a sheet; the timer callback returns early while it
        /// is set, so no second write starts in the middle of one.
        /// </summary>
        private static bool _executing;
        #endregion Fields

        #region Public members

        /// <summary>
        /// True while anything is queued in this class or registered in the tasks console.
        /// </summary>
        public static bool HasRunningCommands => _tasks.Any() || _pagings.Any() || _updateOptions.Any() || TasksConsole.TasksCount > 0;

        static EfirCommandMenu()
        {
            FormsController.RegisterTimerCallback(() =>
            {
                if (_executing)
                {
                    return;
                }

                // The timer is stopped while FinishTask runs and restarted afterwards, so ticks do
                // not pile up during a long write; each tick handles at most one result.
                FormsController.StopTimer();

                FinishTask();

                FormsController.StartTimer();
            });

            // Hook called when a paged fetch for the sheet named wsName is cancelled: it replaces
            // the waiting message in the sheet's first binding with empty text and clears the
            // status bar. A missing sheet or binding makes it do nothing.
            PagersConsole.CancelFetch = wsName =>
            {
                // QueueAsMacro runs the delegate later, in Excel's macro context, where the sheet
                // can be changed.
                ExcelAsyncUtil.QueueAsMacro(() => //макрос
                {
                    var excel = ExcelAppExtensions.GetExcel();

                    var ws = ExcelAppExtensions.GetActiveWorkbook(excel).GetWorksheetByName(wsName);
                    if (ws is null)
                        return;

                    var binding = ws.GetAllListObjectBindings().FirstOrDefault();

                    if (binding is null)
                        return;

                    AddMessageToSheet(binding, ws, string.Empty, false);
                    excel.StatusBar = string.Empty;
                });
            };
        }

        public static void AddPagingResult(ListObjectBinding binding, ListObjectUpdateOptions options, IEfirCommand command)
        {
            // With PageFetcher cleared, UpdateWorksheet takes its UpdateListObject branch and
            // writes the data instead of skipping the write.
            options.PageFetcher = null; //заглушка, пейджер не нужен если загрузка в пути
            _pagings.Add(new GetUpdateOptionsResult { Binding = binding, Options = options, Command = command, Mode = CommandMode.Finish });
        }

        /// <summary>
        /// Matches the menu's Name or Handler with an invariant comparison; returns null when
        /// nothing matches.
        /// </summary>
        public static RibbonMenu FindMenu(string name)
        {
            return _commandsMenusInstance.FirstOrDefault(v =>
                v.Name.EqualsInvariant(name) || v.Handler.EqualsInvariant(name));
        }

        public static void RefreshTable(NetOffice.ExcelApi.Application app)
        {
            RunCommand(app, false, commandMode: CommandMode.Refresh);
        }

        public static void EditTable(NetOffice.ExcelApi.Application app)
        {
            RunCommand(app, true, commandMode: CommandMode.Edit);
        }


        /// <summary>
        /// Refreshes the first binding on a raw COM sheet object without forms, then blocks until
        /// every pending command has finished, not only this one. Returns false when the sheet has
        /// no binding.
        /// </summary>
        public static bool RefreshCommand(object sheet)
        {
            // The sheet object is wrapped in a NetOffice Worksheet with no parent so the binding
            // helpers can be used on it.
            var binding = new Worksheet((NetOffice.COMObject)null, sheet).GetAllListObjectBindings().FirstOrDefault();
            if (binding is null)
                return false;

            RunCommand(binding.Worksheet.Application, false, binding: binding, commandMode: CommandMode.Refresh, async: false);
            WaitForCommands();

            return true;
        }

        /// <summary>
        /// Refreshes every binding on every sheet that Application.Worksheets returns; with
        /// calcDate set, each binding's DateFrom setting is overwritten first. With async false it
        /// waits for all queued work before returning.
        /// </summary>
        public static void RefreshAll(DateTime? calcDate = null, bool async = true)
        {
            var excel = ExcelAppExtensions.GetExcel();
            var commands = excel.Worksheets.OfType<Worksheet>().SelectMany(ws => ws.GetAllListObjectBindings()).ToList();

            if (commands.HasNothing())
                return;

            void UpdateCommand(ListObjectBinding binding, bool activateCellWhenError)
            {
                UpdateCalcDate(binding, calcDate);

                RunCommand(binding.Worksheet.Application, false, binding: binding, commandMode: CommandMode.RefreshAll, async: async,
                    activateCellWhenError: activateCellWhenError);
            }

            // Only the first binding may activate its message cell on error, so several failures
            // do not keep switching the user between sheets.
            UpdateCommand(commands.First(), true);
            commands.Skip(1).ForEach(v => UpdateCommand(v, false));

            if (!async)
            {
                WaitForCommands();
            }
        }

        /// <summary>
        /// Polling loop used by the blocking callers: it keeps the pagers form responsive, serves
        /// queued results itself through FinishTask and sleeps 100 ms between checks until
        /// HasWaitingTasks reports nothing left.
        /// </summary>
        private static void WaitForCommands()
        {
            while (HasWaitingTasks())
            {
                if (PagersConsole.PagersCount > 0)
                {
                    // Pumps window messages so that open pagers keep running while this thread is
                    // blocked here.
                    FormsController.DoEvents();
                }

                if (_pagings.Count > 0 || _updateOptions.Count > 0)
                {
                    FinishTask();
                }

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Does nothing when calcDate is null, when there is no Settings parameter, or when the
        /// settings JSON has no DateFrom property; other properties are written back unchanged.
        /// </summary>
        private static void UpdateCalcDate(ListObjectBinding binding, DateTime? calcDate)
        {
            if (!calcDate.HasValue || !binding.Parameters.ContainsKey(SETTINGS_PARAM))
                return;

            var settings = JObject.Parse(binding.Parameters[SETTINGS_PARAM]);
            if (!settings.ContainsKey(DATE_FROM))
                return;

            // Date drops the time of day, and "O" writes the round-trip ISO 8601 form of the date
            // at midnight.
            settings[DATE_FROM] = calcDate?.Date.ToString("O");
            binding.Parameters[SETTINGS_PARAM] = settings.ToString();
        }

        #endregion Public members

        #region Commands processing

        /// <summary>
        /// Runs a command in Finish mode: no forms, no new-sheet choice, no sheet activation, and
        /// the fetch runs in the background.
        /// </summary>
        public static void FinishCommand(IEfirCommand command, ListObjectBinding binding)
        {
            RunCommand(binding.Worksheet.Application, commandMode: CommandMode.Finish, async: true, command: command,
                binding: binding);
        }

        /// <summary>
        /// Ribbon entry point: it resolves the command type from the container and runs it in New
        /// mode with forms shown. A binding's CommandName is first taken from the type's
        /// Description attribute when one is present.
        /// </summary>
        public static void RunCommand(Type commandType, Worksheet worksheet, ListObjectBinding binding = null)
        {
            SetCmdNameFromDescr(binding, commandType);

            if (commandType is null || worksheet is null)
                return;

            // A binding that arrives without a sheet is attached to the sheet the command was
            // started on.
            if (binding != null && binding.Worksheet is null)
                binding.Worksheet = worksheet;

            //ContainerBuilder получает все IBaseCommand как PerLifetimeScope кроме реализующих данный интрфейс, - их нужно исключить и создать новый lifetime scope
            if (typeof(IBaseNonmodalCommand).IsAssignableFrom(commandType))
            {
                // Types that implement IBaseNonmodalCommand are resolved straight from Container
                // rather than from a new lifetime scope.
                ExecCommand(Container.Resolve(commandType) as IEfirCommand);
            }
            else
            {
                // The scope is not disposed here: a command run in the background keeps using what it
                // resolved after this call returns, so the scope is left to be collected with it.
                var lifetimeScope = EfirContainer.Container.BeginLifetimeScope();
                ExecCommand(lifetimeScope.Resolve(commandType) as IEfirCommand);
            }

            // Every command started here shows its form and runs asynchronously in New mode.
            void ExecCommand(IEfirCommand command)
            {
                RunCommand(worksheet.Application, true, command, binding);
            }
        }

        public static string GetMenuName(this IEfirCommand command)
        {
            // A null command gives null rather than throwing.
            if (command == null)
                return null;

            return command.GetType().GetMenuName();
        }

        /// <summary>
        /// Resolution order: the name of a ribbon menu whose Handler equals the class name exactly
        /// (case-sensitive, unlike FindMenu), then the class's Description, then the bare class
        /// name. A class Foo with no menu and Description "Bar" gives "Bar".
        /// </summary>
        public static string GetMenuName(this Type commandType)
        {
            if (commandType == null)
                return null;

            string commandName = commandType.Name;
            var ribbonMenu = _commandsMenusInstance?.FirstOrDefault(v => v.Handler == commandName);
            var att = commandType.GetCustomAttribute<DescriptionAttribute>();

            return ribbonMenu?.Name ?? att?.Description ?? commandName;
        }

        /// <summary>
        /// Prepares a command and starts it. With async true the fetch runs on the thread pool and
        /// the write is left to FinishTask; with async false both happen before returning; paging
        /// commands go to StartPaging. Preparation errors are logged, shown in the status bar and,
        /// where allowed, written on the sheet. The finally block removes the sheet's awaiting mark
        /// on every exit, including right after a background task starts.
        /// </summary>
        private static void RunCommand(NetOffice.ExcelApi.Application application, bool showForms = false, IEfirCommand command = null,
            ListObjectBinding binding = null, CommandMode commandMode = CommandMode.New, bool async = true, bool activateCellWhenError = false)
        {
            try
            {
                // CanRunCommand may replace binding and command through ref; when it returns true,
                // the rest of the method relies on both being set.
                if (!application.CanRunCommand(ref binding, ref command))
                {
                    _logger.Trace("Невозможен запуск команды: \"" + (binding?.CommandName ?? command.GetMenuName() ?? "<неизвестная команда>") + "\"");
                    return;
                }

                binding.CommandName = binding.CommandName ?? command.GetMenuName();

                // The table action is worked out anew when it is unset or DoNothing, and also when
                // a stored Clear is re-run in Refresh, RefreshAll or Edit mode; a Clear in New or
                // Finish mode is kept as it is.
                if ((binding.TableAction == TableAction.None) ||
                    (binding.TableAction == TableAction.DoNothing) ||
                    ((binding.TableAction == TableAction.Clear) &&
                    (commandMode == CommandMode.Refresh || commandMode == CommandMode.RefreshAll || commandMode == CommandMode.Edit)))
                {
                    binding.TableAction = binding.Worksheet.GetTableAction(command, commandMode);
                }

                _logger.Trace($"Запуск команды: \"{binding.CommandName}\" - showForm {showForms}, mode {commandMode}, async {async}, TableAction {binding.TableAction}");

                //TableAction.DoNothing
                if (binding.TableAction == TableAction.DoNothing)
                {
                    // A recomputed DoNothing ends the command before any form, telemetry or status
                    // text.
                    return;
                }

                if (binding.TableAction == TableAction.Clear)
                {
                    // Clear writes over the existing table in place, so no new sheet is offered
                    // for it.
                    binding.AllowNewSheetSelection = false;
                }

                _ribbon.TurnOffEditMode(application);

                // Falls back to the active sheet when the binding has no sheet.
                Worksheet activeWorksheet = binding.Worksheet ?? application.GetActiveSheet();

                // - проверка на нежелательную ситуацию, чтобы лист был выбран в стиле TableAction.Default, позже вызовется
                // GetTableAction,  GetNewSheetIfNeeded
                if (showForms)
                {
                    if (command is ICommandWithForm commandWithForm)
                    {
                        // A cancelled form ends the command; if the form created a sheet
                        // (WorksheetAdded), later steps work on that sheet.
                        if (!commandWithForm.ShowForm(activeWorksheet, binding, commandMode == CommandMode.Edit))
                        {
                            return;
                        }

                        if (binding.WorksheetAdded == true)
                        {
                            activeWorksheet = binding.Worksheet;
                        }
                    }
                }

                // Commands without ICommandWithUpdate have no output path here and stop after
                // their form.
                if (!(command is ICommandWithUpdate commandWithUpdate))
                    return;

                // CanBeRefreshed only refuses a refresh of a standard list command on a sheet that
                // has no tables left.
                if (!CanBeRefreshed(command, commandMode, binding))
                    return;

                object settings = binding.GetSettings(command as ICommandWithSettings);

                //IOutput overriding from settings
                if (settings is IOutput output && output.FirstCellAddress.Is())
                {
                    // When the settings name an output address on a different sheet, output moves
                    // to that sheet; if no sheet has that name, an error message goes on the
                    // current sheet and the command stops.
                    var address = Address.FromString(output.FirstCellAddress);
                    if (address.Worksheet != activeWorksheet.Name)
                    {
                        var sheetFromAddress = activeWorksheet.GetWorkbook().GetWorksheetByName(address.Worksheet);

                        if (sheetFromAddress is null)
                        {
                            AddMessageToSheet(binding, activeWorksheet, $"Не найден лист {address.Worksheet}, указанный в настройках команды \"{binding.CommandName}\"", activateCellWhenError);
                            return;
                        }

                        binding.Worksheet = activeWorksheet = sheetFromAddress;
                    }
                }

                (string templateName, string templateVersion) = GlobalEventHandlers.GetTemplateNameVer(activeWorksheet.GetWorkbook());

                // Telemetry gets the command class name, the mode mapped by CommandModeToCallType
                // and the workbook's template name and version.
                Telemetry.AddCommandRecord(command.GetType().Name, commandMode.CommandModeToCallType(), templateName, templateVersion);

                // Finish mode keeps output on the current sheet and neither creates nor activates
                // one.
                if (commandMode != CommandMode.Finish)
                {
                    if (binding.WorksheetAdded != true)
                    {
                        // GetNewSheetIfNeeded may return another sheet depending on the table
                        // action; it is skipped when the form already added one.
                        binding.Worksheet = activeWorksheet = activeWorksheet.GetNewSheetIfNeeded(binding.CommandName, binding.TableAction);
                    }

                    if (commandMode != CommandMode.Refresh && commandMode != CommandMode.RefreshAll)
                    {
                        // Refresh and RefreshAll leave the user's current sheet showing.
                        activeWorksheet.Activate();
                    }
                }

                activeWorksheet.Application.StatusBar = GetStatusText(starting: true, binding.CommandName);

                //блокировка обновления на только что созданном листе, где было выведено сообщение об ошибке,
                //если другие задания не заблокировали обновления экрана - сообщение пропадет при обновлении экрана
                if (command.CanWriteMsgOnSheet())
                {
                    AddMessageToSheet(binding, activeWorksheet, $"Ожидается результат выполнения команды \"{binding.CommandName}\"...", false);
                }

                // добавляется проверка на то, что другие операции не могут производиться, пока работает данная
                // например, при выводе на один лист нельзя выводить второй на том же листе или удалить лист, все,
                // кроме сворачивания ленты, ы логическом смысле параллельные операции быть не могут
                activeWorksheet.AddAwaitingProp(binding.CommandName);
                // Paging commands fetch their options synchronously and return here; the async
                // flag does not apply to them.
                if (command is IPagingCommand)
                {
                    command.StartPaging(binding, settings);
                    return;
                }

                if (async)
                {
                    FormsController.DoEvents(); //чтобы гарантированно обновилась ServicePane до запуска следующего обновления, которое сфрмирует _updateOptions

                    var commandId = Guid.NewGuid(); //уникальный идентификатор команды, который связывает задание c рузультатом команды (GetUpdateOptionsResult)
                    var cts = new CancellationTokenSource(); //для того чтобы можно было остановить фоновое выполнение команды, заметил, что шедулер, выполняющий команду из add-in,
                                                             //может выполняться одновременно с другими шедулерами, что очень даже ЗАМЕЧАТЕЛЬНО!
                    var task = Task.Run(() => CommandTask(commandWithUpdate, binding, commandMode, settings, commandId), cts.Token);
                    // The record holds the same commandId as the stored result; when the binding
                    // has no CommandName, the console shows "Лист".
                    var record = TasksConsole.RegisterTask(task, TaskType.ExcelCommand, binding?.CommandName ?? "Лист", cts, commandId);

                    lock (_updateLock)
                    {
                        _tasks.Add(record);
                    }

                    // Refreshes the RefreshAll ribbon button so its state follows the set of
                    // running tasks.
                    EfirRibbon.InvalidateControl(RibbonButtons.RefreshAll);
                }
                else
                {
                    // Synchronous path: fetches and writes before RunCommand returns.
                    CommandTask(commandWithUpdate, binding, commandMode, settings);
                }
            }
            catch (CommandExceptionExpected ce)
            {
                var errText = "Ошибка при подготовке команды " + command.GetType().Name + " на листе " +
                    (binding.Worksheet.Name ?? "(не определен)") + ": " + ce.FullMessage();
                _logger.ErrorException(errText, ce);

                binding.Worksheet.Application.StatusBar = "Команда завершилась ошибкой: " + (binding?.CommandName ?? command.GetType().Name);

                if (command.CanWriteMsgOnSheet())
                {
                    AddMessageToSheet(binding, binding.Worksheet, errText, activateCellWhenError);
                }
            }
            catch (Exception ex)
            {
                var errText = "Непредвиденная ошибка при подготовке команды " + command.GetType().Name + " на листе " +
                    (binding.Worksheet.Name ?? "(не определен)") + ": " + ex.FullMessage();
                _logger.ErrorException(errText, ex);

                binding.Worksheet.Application.StatusBar = "Команда завершилась ошибкой: " + (binding?.CommandName ?? command.GetType().Name);

                if (command.CanWriteMsgOnSheet())
                {
                    AddMessageToSheet(binding, binding.Worksheet, errText, activateCellWhenError);
                }
            }
            finally
            {
                // Runs on every path; the waiting message written on the sheet stays until output
                // or an error message replaces it.
                binding?.Worksheet.DeleteAwaitingProp();
            }
        }

        /// <summary>
        /// Получает параметры обновления листа для команды.
        /// </summary>
        public static async Task<GetUpdateOptionsResult> GetOptionsAsync(IEfirCommand command, ListObjectBinding binding, object settings, CommandMode mode = CommandMode.New)
        {
            // IListUpdateCommand options are tried first; ICommandWithSettings is asked only when
            // these are null, and then null settings make the method return null instead of a
            // result. Null options from either interface become a CommandException in the result.
            // Any exception is caught and returned in the result, and the sheet's awaiting mark is
            // removed on every path.
            try
            {
                ListObjectUpdateOptions opt = null;

                if (command is IListUpdateCommand listUpdate)
                {
                    opt = await listUpdate.GetUpdateOptionsAsync();
                }

                if (command is ICommandWithSettings withSettings && opt is null)
                {
                    if (settings is null)
                        return null;

                    opt = await withSettings.GetUpdateOptionsAsync(settings);
                }

                var result = new GetUpdateOptionsResult { Options = opt, Binding = binding, Mode = mode, Command = command };

                if ((opt is null) && (command is IListUpdateCommand || command is ICommandWithSettings))
                {
                    result.Exception = new CommandException("Данные для команды не были получены, в консоли перечислены причины");
                }
                else
                {
                    if (result.Options != null)
                    {
                        if (settings is IOutput output1)
                        {
                            // Copies the output cell from the settings so UpdateWorksheet writes
                            // where the settings point.
                            result.Options.FirstCellAddress = output1.FirstCellAddress;
                        }

                        if (settings is IDefaultHeaderSettings headerCaseSettings)
                        {
                            // A null HeaderCase in the settings falls back to
                            // HeaderCaseEnum.Default.
                            result.Options.HeaderCase = headerCaseSettings.HeaderCase ?? HeaderCaseEnum.Default;
                        }
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                // Nothing is thrown to the caller; UpdateWorksheet rethrows the stored exception
                // so it is reported through its error handling.
                return new GetUpdateOptionsResult { Exception = ex, Binding = binding, Mode = mode, Command = command };
            }
            finally
            {
                binding.Worksheet.DeleteAwaitingProp();
            }
        }

        #region Paging

        /// <summary>
        /// Gets the options synchronously; when no PageFetcher is returned, the output is written
        /// at once. Otherwise the pagers form is prepared with Excel's window as parent and the
        /// fetcher receives the binding, options and form; AddPagingResult is the entry point that
        /// queues a finished load for FinishTask.
        /// </summary>
        private static void StartPaging(this IEfirCommand command, ListObjectBinding binding, object settings)
        {
            // Running the async call on the thread pool and blocking on Result means its
            // continuations do not need the calling thread; Result rethrows failures wrapped in an
            // AggregateException.
            var optRes = Task.Run(async () => await GetOptionsAsync(command, binding, settings)).Result;
            if (optRes.Options?.PageFetcher is null)
            {
                UpdateWorksheet(optRes);
                return;
            }

            PreparePagersForm(binding.Worksheet.Application.Hwnd);
            optRes.Options.PageFetcher(binding, optRes?.Options, PagersConsole.PagersForm);
        }

        #endregion Paging

        /// <summary>
        /// Returns false only for a Refresh or RefreshAll of a list or settings command that is not
        /// an ICustomUpdateCommand, on a sheet with no tables; every other case returns true.
        /// </summary>
        private static bool CanBeRefreshed(this IEfirCommand command, CommandMode commandMode, ListObjectBinding binding)
        {
            if (commandMode == CommandMode.Refresh || commandMode == CommandMode.RefreshAll)
            {
                if (binding != null)
                {
                    if ((command is IListUpdateCommand || command is ICommandWithSettings) && !(command is ICustomUpdateCommand))
                    {
                        if (binding.Worksheet.ListObjects.HasNothing())
                            return false;

                        // Список таблиц. Если удалить таблицу, то будет ошибка при обновлении файла
                        //это условие нужно было предусмотреть изначально, когда происходило обновление 
                        //прежде, чем Excel разберется, что на листе нету ListObject
                        //это нужно при удалении таблиц
                        //так как TableAction.Default разрешает обновление на первом листе, на который курсор Excel
                        //не установлен
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Background body: the result is stored before the task completes, so by the time
        /// FinishTask sees IsCompleted the result is already in _updateOptions. A null result from
        /// GetOptionsAsync is stored as null, and FinishTask then skips writing it.
        /// </summary>
        private static async Task CommandTask(ICommandWithUpdate command, ListObjectBinding binding, CommandMode mode, object settings, Guid commandId)
        {
            var result = await GetOptionsAsync(command, binding, settings, mode);

            lock (_updateLock)
            {
                _updateOptions.TryAdd(commandId, result);
            }
        }

        /// <summary>
        /// Synchronous body: fetches and writes on the calling thread; any exception is logged here
        /// and not rethrown to RunCommand.
        /// </summary>
        private static void CommandTask(ICommandWithUpdate command, ListObjectBinding binding, CommandMode mode, object settings)
        {
            try
            {
                var result = Task.Run(async () => await GetOptionsAsync(command, binding, settings, mode)).Result;
                UpdateWorksheet(result);
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Непредвиденная ошибка при выводе результатов команды \"{binding.CommandName}\" на листе " +
                    $"{binding.Worksheet.Name}: " + ex.FullMessage(), ex);
            }
        }

        /// <summary>
        /// Writes one result to its sheet. Fetch errors, a missing target sheet and write errors
        /// all end in CommandErrorSituation; _executing and the awaiting mark are reset on every
        /// path.
        /// </summary>
        private static void UpdateWorksheet(GetUpdateOptionsResult result)
        {
            Application app = result.Binding.Worksheet.Application;
            _ribbon.TurnOffEditMode(app);

            IEfirCommand command = result.Command;
            try
            {
                // An output address without a sheet part is taken to mean the binding's own sheet.
                Address firstCellAddress = Address.FromString(result.Options?.FirstCellAddress);

                if (firstCellAddress.Worksheet.IsNone())
                {
                    firstCellAddress.Worksheet = result.Binding.Worksheet.Name;
                }

                // Stored fetch errors are rethrown so the catch blocks below report them; a
                // CommandException's message is shown as it is.
                if (result.Exception != null)
                    throw result.Exception;

                // An explicitly set output address on a sheet other than the binding's is treated
                // as an error and nothing is written.
                if (result.Options?.FirstCellAddressSet == true && result.Binding.Worksheet.Name != firstCellAddress.Worksheet)
                    throw new CommandException($"Ошибка при выводе результатов выполнения команды {command.GetType().Name}. Не найден " +
                        $"лист \"{firstCellAddress.Worksheet}\", указанный для вывода в настройках команды.");

                // Screen updating stays off for the whole write and the flag that holds back the
                // timer callback is set inside that scope.
                using (var screenUpdateDisabler = new ScreenUpdateDisabler(() => app))
                {
                    _executing = true;

                    // Custom commands write their own output; other commands write the list object
                    // only when no PageFetcher is present.
                    if (command is ICustomUpdateCommand customUpdate)
                    {
                        customUpdate.CustomUpdate(result.Binding, result.Options);
                    }
                    else if (result.Options?.PageFetcher is null)
                    {
                        result.Binding.Worksheet.UpdateListObject(result.Binding, result.Options);
                        if (result.Mode != CommandMode.Refresh && result.Mode != CommandMode.RefreshAll)
                        {
                            // After New, Edit and Finish writes, A1 on the active sheet is
                            // selected.
                            app.GetActiveSheet().Range("A1").Activate();
                        }
                    }
                }

                // After a write the status bar shows what is still running, or nothing when no
                // other command is left.
                app.StatusBar = GetStatusText(starting: false, result.Binding.CommandName);
            }
            catch (CommandException ce)
            {
                CommandErrorSituation(app, command, result.Binding, ce.Message, ce);
            }
            catch (Exception ex)
            {
                var errText = $"Непредвиденная ошибка при выполнении команды {command.GetType().Name} на листе " +
                    $"{result.Binding.Worksheet.Name}: {ex.FullMessage()}";
                CommandErrorSituation(app, command, result.Binding, errText, ex);
            }
            finally
            {
                _executing = false;
                result.Binding.Worksheet.DeleteAwaitingProp();

                GC.Collect();
                _logger.Trace($"Окончание обновления командой \"{result.Binding.CommandName}\" листа \"{result.Binding.WsName ?? result.Binding.Worksheet.Name}\"");
            }
        }

        /// <summary>
        /// Clears the status bar, logs the error and, when the command may write on the sheet, puts
        /// the error text under the output cell and focuses it. If that write fails too, the status
        /// bar points the user to the console.
        /// </summary>
        private static void CommandErrorSituation(Application app, IEfirCommand command, ListObjectBinding commandBinding,
            string errText, Exception outerEx)
        {
            app.StatusBar = "";

            if (outerEx is null)
                _logger.Error(errText);
            else
                _logger.ErrorException(errText, outerEx);

            try
            {
                if (command.CanWriteMsgOnSheet())
                {
                    AddMessageToSheet(commandBinding, commandBinding.Worksheet, errText, true);
                }
            }
            catch (Exception fex) //нельзя добавить - гарантированно выдает ошибку аналогичную первой
            {
                app.StatusBar = $"Команда \"{commandBinding.CommandName}\" закончилась ошибкой, проверьте консоль";
                _logger.ErrorException("Вывод на лист текста ошибки выполнения команды окончился неудачей из-за ошибки", fex);
            }
        }

        /// <summary>
        /// Handles one item per call, with queued paging results first and otherwise the first
        /// completed background task. The paging write happens inside the lock, while a task result
        /// is written after the lock is released. Errors are logged and not rethrown, so the timer
        /// keeps running.
        /// </summary>
        private static void FinishTask()
        {
            GetUpdateOptionsResult result = null;
            try
            {
                lock (_updateLock)
                {
                    if (_pagings.Any())
                    {
                        result = _pagings.First();
                        _pagings.Remove(result);

                        // A binding with WsName is re-pointed to the sheet with that name in the
                        // active workbook; if no such sheet exists, the error is logged, shown in
                        // the status bar and the result is dropped.
                        if (result.Binding.WsName.Is())
                        {
                            result.Binding.Worksheet = ExcelAppExtensions.GetExcel().GetActiveWorkbook().GetWorksheetByName(result.Binding.WsName);
                            if (result.Binding.Worksheet is null)
                            {
                                var errTxt = $"Не удалось найти лист \"{result.Binding.WsName}\", заданный в настройках команды \"{result.Binding.CommandName}\"";
                                _logger.Error(errTxt);
                                // The Excel wrapper is disposed once the status bar is set.
                                using (var excel = ExcelAppExtensions.GetExcel())
                                    excel.StatusBar = errTxt;
                                return;
                            }
                        }

                        result.Binding.Worksheet.Application.StatusBar = $"Данные команды \"{result.Binding.CommandName}\" выкладываются " +
                            $"на лист \"{result.Binding.Worksheet.Name}\"";
                        UpdateWorksheet(result);
                        // Commands with their own page fetchers register no pager, so the loads'
                        // window goes here once no load is left (the others hide it in AddPaging).
                        if (PagersConsole.PagersCount == 0 && PagersConsole.PagersForm != null)
                            PagersConsole.PagersForm.Visible = false;
                        return;
                    }

                    // Any completed task is picked, including faulted or cancelled ones, so
                    // their records are removed from _tasks as well.
                    var record = _tasks.FirstOrDefault(v => v.Task.IsCompleted);
                    if (record is null)
                        return;

                    //кнопка обновления активна пока работает хотя бы одна задача
                    EfirRibbon.InvalidateControl(RibbonButtons.RefreshAll);

                    _tasks.Remove(record);

                    // A completed task with no stored result, such as one that failed before
                    // storing, is removed and nothing is written.
                    if (!_updateOptions.TryRemove(record.CommandId, out result))
                        return;
                }

                // A stored null result comes from GetOptionsAsync returning null for null settings
                // and is skipped.
                if (result != null)
                {
                    UpdateWorksheet(result);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException($"Непредвиденная ошибка при выводе результатов команды \"{result?.Binding.CommandName}\"", ex);
            }
        }

        #endregion Commands processing

        #region Paging

        /// <summary>
        /// Keeps a single pagers form, created hidden on first use. A form shown over another
        /// parent window is hidden and then shown again over parentHwnd; ParentHwnd 0 or the same
        /// handle leaves it as it is, and an already visible form is not shown again.
        /// </summary>
        public static void PreparePagersForm(int parentHwnd)
        {
            if (PagersConsole.PagersForm is null)
            {
                var form = Container.Resolve<IPagingListForm>();
                form.Visible = false;
                PagersConsole.PagersForm = form;
            }

            //если пейджер настроен по форме где нахдится другая родительский Hwnd, ставляем видимость false
            //и при следующем shownform пейджер откроется поверх этого же instance pagerForm
            if (!(PagersConsole.PagersForm.ParentHwnd == 0 || PagersConsole.PagersForm.ParentHwnd == parentHwnd))
            {
                PagersConsole.PagersForm.Visible = false;
            }

            if (!PagersConsole.PagersForm.Visible)
            {
                PagersConsole.PagersForm.ShowForm(parentHwnd);
            }
        }

        #endregion Paging

        #region Helpers

        /// <summary>
        /// The count comes from the tasks console, or from _tasks when the console is empty, plus
        /// one while starting and minus one when finishing. Starting with 0 others gives the
        /// one-command text with cmdName; with 1 gives "2 команды"; with 4 gives "5 команд".
        /// Finishing with 0 or 1 gives an empty string, with 2 the name of the first console
        /// record, and with 3 "2 команды".
        /// </summary>
        private static string GetStatusText(bool starting, string cmdName)
        {
            int count = TasksConsole.TasksCount == 0 ? _tasks.Count : TasksConsole.TasksCount;
            int cmdDisplayCount = count + (starting ? 1 : -1);

            string name = starting ?
                cmdName :
                TasksConsole.TaskRecords.FirstOrDefault()?.Name;

            string OneCmd() => $"Выполняется команда \"{name}\"...";

            // The plural form switches for counts above 4.
            string ManyCmds()
                => $"Выполняется {cmdDisplayCount} {((cmdDisplayCount > 4) ? "команд" : "команды")}...";

            switch (count)
            {
                case 0:
                    if (starting)
                        return OneCmd();
                    return "";

                case 1:
                    if (starting)
                        return ManyCmds();
                    return "";

                case 2:
                    if (starting)
                        return ManyCmds();
                    return OneCmd();

                default:
                    return ManyCmds();
            }
        }

        /// <summary>
        /// Only a non-inherited Description with text replaces CommandName; without one the
        /// existing name is kept.
        /// </summary>
        private static void SetCmdNameFromDescr(this ListObjectBinding binding, Type cmdType)
        {
            if (binding is null)
                return;

            string cmdDescr = (System.Attribute.GetCustomAttribute(cmdType, typeof(DescriptionAttribute), false) as DescriptionAttribute)?.Description;

            if (cmdDescr.Is())
            {
                binding.CommandName = cmdDescr;
            }
        }

        /// <summary>
        /// False only for commands that are both ICustomUpdateCommand and INonbindableCommand; all
        /// others may write messages on the sheet.
        /// </summary>
        private static bool CanWriteMsgOnSheet(this IEfirCommand command)
        {
            return !(command is ICustomUpdateCommand && command is INonbindableCommand); //вряд-ли какие-то сообщения должны писаться на чужой пользовательский лист
        }

        /// <summary>
        /// Добавление сообщения в область вывода данных списка команды на данном листе.
        /// 
        /// Если ячейка вывода не задана и список не найден, сообщение выводится под ячейкой A1.
        /// </summary>
        public static void AddMessageToSheet(ListObjectBinding binding, Worksheet ws, string message, bool activateCell = true)
        {
            // The message goes under the output cell from the settings, else under the matched
            // table's top-left cell, else under A1. Any failure while finding these, such as a
            // null binding, falls back to A1 with no table.
            if (ws is null)
                return;

            _ribbon.TurnOffEditMode(ws.Application);

            string outputCell;
            ListObject lo;
            try
            {
                lo = ws.ListObjects.Cast<ListObject>().FirstOrDefault(v => v.Name.EqualsInvariant(binding.ListObjectName));
                outputCell = binding.GetGenericSettings<OutputSettings>()?.FirstCellAddress;

                if (!outputCell.Is())
                    outputCell = lo?.Range.Cells[1, 1].Address ?? "A1";
            }
            catch
            {
                outputCell = "A1";
                lo = null;
            }

            var adr = Address.FromString(outputCell);
            // The message goes one row below the output address's first row in the same column:
            // output cell B3 puts the message in B4.
            Range msgCell = ws.GetRange($"{adr.BeginColName}{adr.BeginRowNumber + 1}");

            //если ячейка объединена, redim show error - ячейка объединена и поэтому эта команда не может быть выполнена
            if (BaseParamsParser.Parse<bool>(msgCell.MergeCells, false))
            {
                msgCell.UnMerge();
            }

            // The table body is cleared so the message is the only output left; the header row
            // stays.
            lo?.DataBodyRange?.Clear();
            msgCell.Value = message;

            if (activateCell)
            {
                // Focus is set through a queued macro instead of directly.
                FocusSheetAndCell(ws.Name, outputCell);
            }
        }

        /// <summary>
        /// Lazy depth-first walk that yields each menu before its submenus, including a null menu
        /// itself, which the caller filters out.
        /// </summary>
        private static IEnumerable<RibbonMenu> SelectSubMenus(RibbonMenu menu)
        {
            IEnumerable<RibbonMenu> Iterator()
            {
                yield return menu;

                var subMenusIterator = menu?.SubMenus?.SelectMany(SelectSubMenus);
                if (subMenusIterator != null)
                    foreach (var sub in subMenusIterator)
                        yield return sub;
            }

            return Iterator();
        }

        /// <summary>
        /// Activates the sheet and selects the cell in a queued macro; a COMException schedules
        /// another try after 100 ms, up to attempt 5, so at most six tries in all. A missing sheet
        /// ends it with no retry.
        /// </summary>
        private static void FocusSheetAndCell(string wsName, string a1Address, int attempt = 0)
        {
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                try
                {
                    var excel = ExcelAppExtensions.GetExcel();
                    var ws = ExcelAppExtensions.GetActiveWorkbook(excel).GetWorksheetByName(wsName);
                    if (ws is null)
                        return;

                    ws.Activate();
                    var cell = ws.Range(a1Address);
                    excel.Goto(cell, true);
                    cell.Select();
                }
                catch (COMException)
                {
                    if (attempt >= 5)
                        return;

                    Task.Delay(100).ContinueWith(_ => FocusSheetAndCell(wsName, a1Address, attempt + 1));
                }
            });
        }

        #endregion Helpers

        /// <summary>
        /// Also counts open pagers, so WaitForCommands keeps waiting until paged loads finish and
        /// their results are written.
        /// </summary>
        private static bool HasWaitingTasks()
        {
            lock (_updateLock)
                return _pagings.Count > 0 || _tasks.Count > 0 || _updateOptions.Count > 0 || PagersConsole.PagersCount > 0;
        }

        /// <summary>
        /// Finish and RefreshAll have no own call type and are reported as Other.
        /// </summary>
        private static CallType CommandModeToCallType(this CommandMode mode)
        {
            switch (mode)
            {
                case CommandMode.New: return CallType.RibbonNew;
                case CommandMode.Edit: return CallType.RibbonEdit;
                case CommandMode.Refresh: return CallType.Refresh;

                default: return CallType.Other;
            }
        }
    }
}
