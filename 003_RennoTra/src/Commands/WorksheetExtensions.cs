/*
 * Reads, writes and applies table bindings kept as JSON in worksheet custom properties, and writes
 * command results into Excel tables. A binding links a sheet to a command's data-source class and
 * table name. CanRunCommand and BindingFor resolve the missing half of a command/binding pair from
 * the sheet. An "awaiting" marker property blocks a sheet while a command's results are pending.
 * The public UpdateListObject fills in default options, then the private overload either rebuilds
 * the table entirely or updates columns and rows in place, and finally stores the binding. Column
 * widths persist in a JSON file per data-source class.
 */
using Common;
using Common.RowExtensions;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.UI;
using RennoTra.Ribbon;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.TableExtensions;
using TableExtensions = Common.TableExtensions;
using static RennoTra.EfirCommandMenu;
using Application = NetOffice.ExcelApi.Application;
using Range = NetOffice.ExcelApi.Range;
using IO = System.IO;

namespace RennoTra.Commands
{
    /// <summary>
    /// All members extend NetOffice worksheets or the application, and the binding state lives only
    /// in the sheet's custom properties, so it is saved and loaded with the workbook.
    /// </summary>
    internal static class WorksheetExtensions
    {
        /// <summary>
        /// Имя свойства, которая показывает на каком листе ожидается вывод результатов
        /// </summary>
        private const string AWAITING_PROP_NAME = "AwaitingResult";

        /// <summary>
        /// Максимальное количество строк на листе
        /// </summary>
        private const int MAX_EXCEL_ROWS = 1048576;

        /// <summary>
        /// Устанавливает привязку на лист и перезагружает ленту
        /// </summary>
        public static void SaveListObjectBinding(this Worksheet sheet, ListObjectBinding binding)
        {
            // Removes the property with the same class name and every other property whose value
            // parses as a binding, so a sheet ends up holding only the binding written below.
            foreach (var item in sheet.CustomProperties)
                if (binding.DataSourceClass == item.Name || IsListObjectBinding(item.Value as string))
                    item.Delete();

            // The property name is the full class name, which GetListObjectBinding later matches
            // exactly or by its last dot-separated segment.
            if (binding is not null && binding.DataSourceClass.Is())
                sheet.CustomProperties.Add(binding.DataSourceClass, binding.ToJson());

            // Refreshes the ribbon so controls that depend on the sheet's binding reflect the
            // change.
            EfirRibbon.InvalidateAndActivate();
        }

        /// <summary>
        /// Получает привязку на лист по названию, если привязки не существует возвращает null
        /// </summary>
        public static ListObjectBinding GetListObjectBinding(this Worksheet sheet, string bindingName)
        {
            ListObjectBinding result = null;

            // такое бывает, если ссылка на sheet протухла.
            var cp = sheet?.CustomProperties;
            if (cp is null)
                return null;

            // Accepts the full name or its short form: for "A.B.FooCommand" a property named
            // either "A.B.FooCommand" or "FooCommand" matches, and the first one whose value
            // parses stops the loop.
            foreach (var prop in cp)
                if (prop.Name == bindingName || prop.Name == bindingName.Split('.').LastOrDefault())
                    if (ListObjectBinding.TryFromJson(prop.Value as string, out result))
                        break;

            // The worksheet is not part of the stored JSON, so it is attached after loading.
            if (result is not null)
                result.Worksheet = sheet;

            return result;
        }

        /// <summary>
        /// Получает все привязки к листу
        /// </summary>
        public static IEnumerable<ListObjectBinding> GetAllListObjectBindings(this Worksheet sheet)
        {
            // Lazy iterator: properties are read only as the caller enumerates, and values that
            // are not strings or do not parse are skipped.
            foreach (var prop in sheet.CustomProperties)
            {
                if (ListObjectBinding.TryFromJson(prop.Value as string, out var binding))
                {
                    binding.Worksheet = sheet;
                    yield return binding;
                }
            }
        }

        /// <summary>
        /// Returns the property names, which are the data-source class names, of every property
        /// holding a parsable binding.
        /// </summary>
        public static IEnumerable<string> GetListObjectBindingNames(this Worksheet sheet)
        {
            foreach (var prop in sheet.CustomProperties)
                if (ListObjectBinding.TryFromJson(prop.Value as string, out var _))
                    yield return prop.Name;
        }

        /// <summary>
        /// Returns true only when the JSON parses as a binding; a null string from a non-string
        /// property value goes through the same check.
        /// </summary>
        private static bool IsListObjectBinding(string json)
        {
            if (ListObjectBinding.TryFromJson(json, out var binding))
                return true;

            return false;
        }

        /// <summary>
        /// Returns the first sheet after this one that has neither tables nor stored bindings, or
        /// appends a new worksheet at the end when none qualifies.
        /// </summary>
        public static Worksheet GetNextEmptySheet(this Worksheet sheet)
        {
            var sheets = sheet.Application.Worksheets;
            var index = sheet.Index;

            // Sheet indexes are 1-based, so from index 2 of 4 the loop pre-increments and checks
            // sheets 3 and 4.
            while (index < sheets.Count)
            {
                sheet = (Worksheet)sheets[++index];
                if (sheet.ListObjects.Count == 0 && !sheet.GetAllListObjectBindings().Any())
                    return sheet;
            }

            // No empty sheet was found after the current one, so a new sheet is added after the
            // last.
            var lastSheet = sheets[sheets.Count];
            sheet = (Worksheet)sheets.Add(Type: XlSheetType.xlWorksheet, After: lastSheet, Count: 1);

            return sheet;
        }

        /// <summary>
        /// Возвращает данные для получения таблицы данных с данной команды
        /// </summary>
        public static ListObjectBinding BindingFor(this Worksheet ws, IEfirCommand command)
        {
            return ws.BindingFor(command.GetType());
        }

        /// <summary>
        /// Формирует привязку данных для команды (без имени листа)
        /// </summary>
        public static ListObjectBinding GetBinding(this Type commandType)
        {
            // The table name is the command type name plus "Table" with no collision check, since
            // no worksheet is involved here.
            var commandName = commandType.Name;
            var listObjectName = commandName + "Table";

            return new ListObjectBinding
            {
                ListObjectName = listObjectName,
                DataSourceClass = commandType.FullName,
                CommandName = EfirCommandMenu.GetMenuName(commandType),
            };
        }

        /// <summary>
        /// Возвращает, если есть, данные для получения таблицы данных с указанного листа
        /// </summary>
        public static ListObjectBinding BindingFor(this Worksheet ws, Type commandType)
        {
            var commandName = commandType.Name;
            var listObjectName = commandName + "Table";

            // Looks up a binding stored under the command's full type name or its short name.
            var result = ws.GetListObjectBinding(commandType.FullName);

            // если нет сохраненной привязки
            if (result is null)
            {
                // First use on this sheet: a fresh binding whose table name is made unique across
                // the workbook.
                return new ListObjectBinding
                {
                    ListObjectName = ws.CheckListObjectName(listObjectName),
                    DataSourceClass = commandType.FullName,
                    Worksheet = ws,
                    CommandName = EfirCommandMenu.GetMenuName(commandType),
                };
            }

            // The stored table may have been renamed or removed, so the name actually present on
            // the sheet is resolved.
            var existingName = ws.GetFirstOrDefaultName(result.ListObjectName, listObjectName);
            if (existingName is null)
            {
                // Several tables exist and none has the stored name, so the user is told to clear
                // the sheet, and null tells callers such as CanRunCommand to stop.
                RennoTra.UI.MessageBox.ShowError(ws.Application.Hwnd,
                    "Исходная таблица не найдена. Удалите все таблицы с текущего листа или загрузите справочник на чистый лист.", "Ошибка");
                return null;
            }
            
            result.ListObjectName = existingName;

            return result;
        }

        /// <summary>
        /// Возвращает имя таблицы на листе по имени; если таблиц нет - имя по умолчанию,
        /// если таблица не найдена и таблиц несколько - null
        /// </summary>
        private static string GetFirstOrDefaultName(this Worksheet sheet, string name, string defaultName)
        {
            // An empty sheet gets the default name, made unique across the workbook.
            if (sheet.ListObjects.HasNothing())
                return sheet.CheckListObjectName(defaultName);

            // A table with the stored name wins; otherwise a lone table is adopted whatever its
            // name (stored "FooTable", only table "Table1" gives "Table1"), and with two or more
            // tables the result is null.
            return sheet.ListObjects.FirstOrDefault(item => item.Name == name)?.Name
                ?? (sheet.ListObjects.Count > 1 ? null : sheet.ListObjects.First().Name);
        }

        public static string CheckListObjectName(this Worksheet sheet, string listObjectName)
        {
            // A null sheet or an empty name throws before any workbook access.
            if (sheet is null)
                throw new ArgumentNullException(nameof(sheet));
            if (listObjectName.IsNone())
                throw new ArgumentException("Название таблицы должно быть непустым", nameof(listObjectName));

            string validatedName = listObjectName;

            int counter = 1;
            // A name taken anywhere in the workbook gets a number appended, starting at 1:
            // "XTable", then "XTable1", "XTable2" and so on until the name is free.
            var taken = sheet.GetWorkbook().Worksheets.OfType<Worksheet>().SelectMany(ws => ws.ListObjects).Select(item => item.Name).ToList();
            while (taken.Contains(validatedName))
            {
                validatedName = string.Format("{0}{1}", listObjectName, counter);
                counter++;
            }

            return validatedName;
        }

        /// <summary>
        /// Resolved from the container once, when the class is first used, and shared by every
        /// method here.
        /// </summary>
        private static readonly IAddInLogger _logger = RennoTra.Container.Resolve<IAddInLogger>();

        /// <summary>
        /// Проверяет возможность запуска команды на указанном листе
        /// </summary>
        public static bool CanRunCommand(this Application app, ref ListObjectBinding binding, ref IEfirCommand command)
        {
            // With no binding, the active sheet is checked.
            var sheet = binding?.Worksheet ?? app.GetActiveSheet();
            // The awaiting marker set by AddAwaitingProp reserves the sheet for another command's
            // output; its value is the name shown in the warning.
            var prop = sheet.GetCustomProperties().FirstOrDefault(v => v.Name == AWAITING_PROP_NAME);
            if (prop is not null)
            {
                MessageBox.ShowWarning($"Невозможно использовать лист \"{sheet.Name}\", на него ожидается вывод результатов команды \"{prop.Value}\"");

                return false;
            }

            // With neither given, the first parsable binding stored on the sheet is used.
            if (command is null && binding is null)
                binding = sheet.GetAllListObjectBindings().FirstOrDefault();

            // With only a command, the binding is resolved or created for this sheet; BindingFor
            // may return null after showing its error.
            if (binding is null && command is not null)
                binding = sheet.BindingFor(command);

            // With only a binding, the command is recreated from it.
            if (command is null && binding is not null)
                command = binding.GetCommand();

            // Both ref parameters now carry what was resolved back to the caller, and the result
            // is true only when both are set.
            return command is not null && binding is not null;
        }

        /// <summary>
        /// Определение режима вывода результата на лист
        /// </summary>
        public static TableAction GetTableAction(this Worksheet worksheet, IEfirCommand command, CommandMode mode)
        {
            // The dialog appears only for bindable commands in New mode on a sheet whose used
            // range holds a value; UsedRange.Value2 is null when that range is a single empty
            // cell.
            if (!(command is INonbindableCommand)
            && worksheet.UsedRange.Value2 is object
            && mode is CommandMode.New)
            { // только если привязанная команда, для функций плевать, что там за текст на листе
                // Показать сообщение, для привязанных команд
                var dialog = Container.Resolve<ITableWarningForm>();
                return dialog.SelectAction();
            }
            else
            {
                // Without the dialog, New mode clears and inserts, and any other mode clears and
                // expands.
                return mode == CommandMode.New ? TableAction.ClearAndInsert
                     : TableAction.ClearAndExpand;
            }
        }

        /// <summary>
        /// Marks the sheet as reserved; CanRunCommand refuses it until DeleteAwaitingProp removes
        /// the marker.
        /// </summary>
        public static void AddAwaitingProp(this Worksheet ws, string value)
        {
            ws.CustomProperties.Add(AWAITING_PROP_NAME, value);
        }

        /// <summary>
        /// Removes the awaiting marker through ComServerAwaiter inside SuppressException, tagged
        /// with this method's name.
        /// </summary>
        public static void DeleteAwaitingProp(this Worksheet ws)
        {
            SystemExtensions.SuppressException(() =>
            {
                SystemExtensions.ComServerAwaiter(() =>
                {
                    var sheet = ws;
                    if (sheet is null)
                        return;

                    // Only the first property with the marker name is deleted.
                    var prop = sheet.GetCustomProperties().FirstOrDefault(v => v.Name == AWAITING_PROP_NAME);

                    prop?.Delete();
                });
            }, nameof(DeleteAwaitingProp));
        }

        /// <summary>
        /// Получает новый лист, если необходимо
        /// </summary>
        public static Worksheet GetNewSheetIfNeeded(this Worksheet worksheet, string sheetName, TableAction tableAction)
        {
            // Only AddNewSheet creates a sheet; every other action keeps writing to the current
            // one.
            if (tableAction != TableAction.AddNewSheet)
                return worksheet;

            // A null sheet name falls back to "Лист".
            return worksheet.GetWorkbook().AddWorksheetWithName(sheetName ?? "Лист");
        }

        /// <summary>
        /// Обновление таблицы данных
        /// </summary>
        public static ListObject UpdateListObject(this Worksheet worksheet, ListObjectBinding binding, ListObjectUpdateOptions updateOptions)
        {
            // Null options produce no table and no binding save.
            if (updateOptions is null)
                return null;

            // Applies only when the caller left CaptionsUsage unset: Custom when captions were
            // supplied, Hide otherwise.
            updateOptions.CaptionsUsage ??= updateOptions.Captions is null ? DataUsage.Hide : DataUsage.Custom;

            // Null data becomes an empty array; non-empty data goes through MakeNullable using the
            // runtime type of its first element, and empty data passes through unchanged.
            var data = updateOptions.Data is not null ?
                updateOptions.Data.Any() ? updateOptions.Data.MakeNullable(updateOptions.Data.First().GetType()) : updateOptions.Data
                : Array.Empty<object>();

            // Without explicit fields, the data type's public properties not marked ProviderIgnore
            // are used, in reflection order.
            var fields = updateOptions.Fields ?? updateOptions.DataType.GetProperties()
                .Where(v => !v.HasAttribute<ProviderIgnoreAttribute>())
                .Select(v => v.Name);
            // An empty field list throws, since no column could be produced.
            if (fields.HasNothing())
                throw new ArgumentException("Не удалось определить список полей", nameof(fields));

            // Written back so the private overload and its local helpers read the resolved list.
            updateOptions.Fields = fields;

            // An empty table name falls back to the binding's; if that is also missing, the
            // private overload writes bare values without a table.
            if (updateOptions.ListObjectName.IsNone())
                updateOptions.ListObjectName = binding?.ListObjectName;

            var listObject = worksheet.UpdateListObject(data, updateOptions);

            // FinalAction runs here only when no page fetcher is set.
            if (updateOptions.PageFetcher is null)
                updateOptions.FinalAction?.Invoke(listObject);

            // The binding is stored after the output, which also deletes other bindings on the
            // sheet and refreshes the ribbon.
            if (binding is not null)
                worksheet.SaveListObjectBinding(binding);
            return listObject;
        }

        /// <summary>
        /// Сохраняет ширину колонок таблицы в составе определения
        /// </summary>
        /// <param name="worksheet">Лист с колонками</param>
        /// <param name="definition">Определение вывода таблицы</param>
        private static void SaveColWidths(this Worksheet worksheet, ListObjectDefinition definition)
        {
            if (worksheet is null || definition is null)
                return;

            // Existing saved widths are merged with, not replaced by, the table's current widths.
            var savedWidths = worksheet.GetColWidths() ?? new Dictionary<string, double>(StringComparer.InvariantCultureIgnoreCase);

            // Widths from the current table overwrite saved entries with the same column name.
            definition.ColWidths.ForEach(v => savedWidths[v.Key] = v.Value);

            var json = JsonConvert.SerializeObject(savedWidths);
            // A sheet without a stored binding has no width file path, so nothing is written.
            var path = worksheet.GetFilePath();
            if (path.Is())
                IO.File.WriteAllText(path, json);
        }

        /// <summary>
        /// Восстанавливает сохраненную ширину колонок таблицы
        /// </summary>
        /// <param name="worksheet">Лист с колонками</param>
        private static Dictionary<string, double> GetColWidths(this Worksheet worksheet)
        {
            if (worksheet is null)
                return null;

            var path = worksheet.GetFilePath();
            // Returns null when the sheet is missing, has no binding, the file is absent or empty,
            // or the JSON does not deserialize.
            if (path.IsNone() || !IO.File.Exists(path))
                return null;
            var json = IO.File.ReadAllText(path);
            if (json.IsNone())
                return null;

            try
            {
                return JsonConvert.DeserializeObject<Dictionary<string, double>>(json);
            }
            catch { return null; }
        }

        /// <summary>
        /// Получает путь к файлу ширины колонок таблицы
        /// </summary>
        /// <param name="worksheet">Лист с колонками</param>
        private static string GetFilePath(this Worksheet worksheet)
        {
            // Uses the first binding's class, so all sheets bound to the same class share one
            // "<class>-Columns.json" file in the commands settings folder.
            string typeName = worksheet.GetAllListObjectBindings().FirstOrDefault()?.DataSourceClass;
            return typeName.Is() ? IO.Path.Combine(EfirAddin.Instance.AppFolders.CommandsSettingsFolder,
                typeName + "-Columns.json")
                : null;
        }

        /// <summary>
        /// Выводит данные в таблицу на листе
        /// </summary>
        private static ListObject UpdateListObject(this Worksheet worksheet, IEnumerable<object> data, ListObjectUpdateOptions updateOptions)
        {
            // Maps field names to caption data for the data type, used for Auto captions and Auto
            // tooltips.
            var map = ExcelTableReader.GetNameToCaptionMap(updateOptions.DataType);
            var captions = ToCase(GetCaptions(), updateOptions.HeaderCase);
            var listObject = worksheet.ListObjects.FirstOrDefault(item => item.Name == updateOptions.ListObjectName);
            // The definition is captured from the existing table before anything is cleared, so
            // its address and parameters can be restored afterwards.
            var definition = listObject is null ? null : ListObjectHelper.GetListObjectDefinition(listObject);
            // Current widths are persisted first so a rebuild can reapply the widths the user had
            // set.
            worksheet.SaveColWidths(definition);

            // An explicit address wins, then the existing table's first cell, then A1.
            updateOptions.FirstCellAddress = !updateOptions.FirstCellAddress.IsNone()
                ? updateOptions.FirstCellAddress
                : definition?.FirstCellAddress ?? "A1";

            // With MAX_EXCEL_ROWS of 1048576 and output starting in row 1, 1048574 or more records
            // are rejected before anything is written.
            if (IsTooManyRows())
                throw new Exception("Запрос вернул больше записей, чем можно вывести на лист. Измените параметры запроса для уменьшения выборки.");

            // без имени таблицы выводим только значения
            if (updateOptions.ListObjectName.IsNone())
            {
                // Writes only data values, without a header row, and returns null because no table
                // exists.
                if (data.HasAny())
                    worksheet.Range(updateOptions.FirstCellAddress).ResizeAndSet((object[,])RowExtensions.GetValuesArray(data, updateOptions.Fields), null);
                return null;
            }

            var fieldsCount = updateOptions.Fields.Count();
            var diffIndex = -1;
            // A missing table, a forced rebuild, a moved target cell or empty data triggers a full
            // rebuild that also applies sort and the new-table callback.
            if (listObject == null || updateOptions.ForceRecreateListObject || !IsEqualAddresses() || !data.Any())
                return RecreateListObject(true);

            // Zero means the first header already differs, so nothing can be kept and the table is
            // rebuilt without the new-table steps.
            diffIndex = GetDiffIndex();
            if (diffIndex == 0)
                return RecreateListObject(false);

            // False means columns still fall short of the captions after rewriting the headers, so
            // the table is rebuilt.
            if (!RecreateColumns())
                return RecreateListObject(false);

            SetColumnsWidth(listObject);
            if (!data.HasAny())
                return listObject;

            // Target range for the data rows: data.Count() rows by fieldsCount columns as returned
            // by TableAfter for the table's range.
            var dataRange = listObject.Range.TableAfter(data.Count(), fieldsCount, TableExtensions.Orientation.Vertical);
            // Leftover rows and columns are cleared while the table still has its old size, since
            // ClearRange reads the old bounds.
            ClearRange();
            // One extra row for the header: 25 records and 6 fields resize the table to 26 rows by
            // 6 columns.
            listObject.Resize(listObject.Range.Resize(data.Count() + 1, fieldsCount));
            // Range.AutoFilter without arguments toggles the filter, so this call and the one
            // after the write bracket the data output.
            listObject.Range.AutoFilter();
            // Values only, no captions, since the header row stays in place on this path.
            var dataArray = ArrayExtensions.GetWorksheetCompatibleArray((object[,])RowExtensions.GetValuesArray(data, updateOptions.Fields), updateOptions.IgnoreArrayCompatibility);
            // Data is present here, so the cell under the header is set to empty text rather than
            // the no-data marker.
            SetNoData(dataRange.Cells[1, 1], dataArray.GetUpperBound(1), data.HasAny());
            ApplyFormats(dataRange);
            try
            {
                // The write is attempted up to 10 times through MultipleRetry; a final failure is
                // rethrown with context.
                SystemExtensions.MultipleRetry(() => dataRange.Value = dataArray, 10);
            }
            catch (Exception ex)
            {
                throw new Exception("Ошибка при выводе массива в диапазон", ex);
            }
            dataRange.WrapText = false;
            SetTooltip(listObject);
            listObject.Range.AutoFilter();
            // Reapplies parameters captured in the definition before any change.
            ListObjectHelper.RestoreListObjectParameters(listObject, definition, null);
            return listObject;

            // Приводит заголовки к нужному регистру
            IEnumerable<string> ToCase(IEnumerable<string> names, HeaderCaseEnum headerCase)
            {
                // Lower and Upper produce materialized lists; any other case returns the names
                // untouched.
                switch (headerCase)
                {
                    case HeaderCaseEnum.Lower:
                        return names.Select(l => l.ToLower()).ToList();
                    case HeaderCaseEnum.Upper:
                        return names.Select(u => u.ToUpper()).ToList();
                    default:
                        return names;
                }
            }

            // Получает заголовки колонок
            IEnumerable<string> GetCaptions()
            {
                switch (updateOptions.CaptionsUsage)
                {
                    // Custom falls back to field names when no captions were supplied.
                    case DataUsage.Custom:
                        return updateOptions.Captions ?? updateOptions.Fields;
                    // Auto looks up each field in the map with EqualsInvariant and uses the found
                    // entry's Name, or the field name when no entry or name exists.
                    case DataUsage.Auto:
                        return updateOptions.Fields.Select(f =>
                            map.FirstOrDefault(pair => pair.Key.EqualsInvariant(f)).Value?.Name ?? f);
                    // Hide and any other usage still put field names in the header row.
                    default:
                        return updateOptions.Fields;
                }
            }

            // Пересоздает таблицу целиком
            ListObject RecreateListObject(bool NewListObject)
            {
                try
                {
                    ClearListObjects();
                    // An explicitly set address wins; otherwise the previous table's first cell is
                    // preferred over the options address.
                    var firstCell = updateOptions.FirstCellAddressSet == true
                        ? worksheet.Range(updateOptions.FirstCellAddress ?? "A1")
                        : worksheet.Range(definition?.FirstCellAddress ?? updateOptions.FirstCellAddress);
                    // Passing captions makes the array include the header row.
                    var values = ArrayExtensions.GetWorksheetCompatibleArray((object[,])RowExtensions.GetValuesArray(data, updateOptions.Fields, captions), updateOptions.IgnoreArrayCompatibility);
                    // Upper bounds are zero-based, so bounds of 3 and 3 give a 4 by 4 range
                    // starting at the first cell.
                    var tableRange = firstCell.Resize(values.GetUpperBound(0) + 1, values.GetUpperBound(1) + 1);
                    tableRange.UnMergeClear();
                    // With no records, the cell under the header gets the no-data marker text.
                    SetNoData(firstCell, values.GetUpperBound(1), data.HasAny());
                    tableRange.WrapText = false;
                    // Formats target only the data rows, so they are skipped when there is no
                    // data.
                    if (data.HasAny())
                        ApplyFormats(firstCell.TableAfter(data.Count(), fieldsCount, TableExtensions.Orientation.Vertical));

                    tableRange.Value = values;
                    // Falls back to the data type's name plus "List" when no table name is set;
                    // the previous definition is handed to the helper.
                    var listObj = ListObjectHelper.AddListObject(tableRange, updateOptions.ListObjectName ?? updateOptions.DataType.Name + "List", definition);
                    SetColumnsWidth(listObj);
                    // Sort and the new-table callback run only from the first rebuild branch in
                    // the main body.
                    if (NewListObject)
                    {
                        ListObjectHelper.RestoreSort(listObj, updateOptions.Sort);
                        updateOptions.NewListObjectAction?.Invoke(listObj);
                    }
                    firstCell.EntireRow.AutoFit();
                    // Tooltips are written through ComServerAwaiter; errors in them are logged,
                    // not thrown.
                    SystemExtensions.ComServerAwaiter(() => SetTooltip(listObj));
                    return listObj;
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в RecreateListObject", ex);
                }
            }

            // Очищает все таблицы на листе
            void ClearListObjects()
            {
                // Runs only when diffIndex is -1 or 0; a rebuild after a partial header mismatch
                // leaves existing tables uncleared.
                if (worksheet.ListObjects.Any() && diffIndex <= 0)
                {
                    // ListObjects is 1-based and is walked from the last table down to the first,
                    // clearing each table's range.
                    for (int i = worksheet.ListObjects.Count; i > 0; i--)
                        worksheet.ListObjects[i].Range.Clear();
                }
            }

            // Выводит подсказки к заголовкам
            void SetTooltip(ListObject lo)
            {
                try
                {
                    // None removes header comments; otherwise explicit tooltips win, and Auto uses
                    // caption names from the map; other usages leave comments as they are.
                    if (updateOptions.TooltipsUsage == DataUsage.None)
                        lo.Range.Rows[1].ClearComments();
                    else if (updateOptions.Tooltips.HasAny())
                        lo.Range.SetComments(updateOptions.Tooltips);
                    else if (updateOptions.TooltipsUsage == DataUsage.Auto)
                        lo.Range.SetComments(map.Select(v => v.Value.Name));
                }
                catch (Exception ex)
                {
                    _logger.WarnException("Ошибка в SetTooltip, подсказки не выведены", ex);
                }
            }

            // Пересоздает колонки, начиная с первой отличающейся
            bool RecreateColumns()
            {
                // -1 means every header matched, so no column is touched.
                if (diffIndex == -1)
                    return true;

                try
                {
                    // Skip uses zero-based positions: with diffIndex 3 and five columns, columns
                    // four and five are deleted.
                    if (diffIndex < listObject.ListColumns.Count)
                        listObject.ListColumns.Skip(diffIndex).ToList().ForEach(col => col.Delete());

                    // New captions are written into the header row from the first differing column
                    // to the right.
                    var startColumn = listObject.Range.Column + diffIndex;
                    var newCaptions = captions.Skip(diffIndex).ToArray();
                    worksheet.Range(worksheet.Cells[listObject.Range.Row, startColumn],
                        worksheet.Cells[listObject.Range.Row, startColumn + newCaptions.Length - 1]).Value = newCaptions;

                    // If writing the headers did not give the table as many columns as captions,
                    // the caller rebuilds it.
                    if (listObject.ListColumns.Count < captions.Count())
                        return false;

                    return true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в RecreateColumns", ex);
                }
            }

            // Устанавливает ширину колонок таблицы
            void SetColumnsWidth(ListObject lo)
            {
                try
                {
                    // The header row wraps text and its height is autofitted before widths are
                    // set.
                    var header = lo.Range.Rows[1];
                    header.WrapText = true;
                    header.EntireRow.AutoFit();
                    var colWidths = worksheet.GetColWidths();
                    // With no earlier table and no saved widths, only autofit and the positive
                    // widths from FieldsWidth apply.
                    if (definition is null && colWidths.HasNothing())
                    {
                        if (updateOptions.AutoFitColumns)
                            lo.ListColumns.ForEach(v => v.Range.EntireColumn.AutoFit());

                        var hasWidths = updateOptions.FieldsWidth?.Where(v => v > 0).HasAny() ?? false;
                        if (hasWidths && updateOptions.FieldsWidth.Count() != updateOptions.Fields.Count())
                        {
                            updateOptions.FieldsWidth.ForEach((fieldWidth, index) =>
                            {
                                if (fieldWidth > 0)
                                    lo.Range.Columns[index + 1].ColumnWidth = fieldWidth;
                            });
                        }
                        return;
                    }

                    // Saved widths are applied by column name; columns without a saved entry keep
                    // their width.
                    if (colWidths.HasAny())
                    {
                        lo.ListColumns.ForEach(column =>
                        {
                            if (colWidths.TryGetValue(column.Name, out var savedWidth))
                                column.Range.ColumnWidth = savedWidth;
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Width failures are logged and do not stop the output.
                    _logger.WarnException("Ошибка в SetColumnsWidth, ширина колонок не установлена", ex);
                }
            }

            // Возвращает индекс первой колонки, заголовок которой отличается
            int GetDiffIndex()
            {
                try
                {
                    // Current header names, padded with nulls when there are more new captions
                    // than old columns.
                    var oldCaptions = listObject.ListColumns.Select(lc => lc.Name).ToList();
                    if (captions.Count() > oldCaptions.Count)
                        oldCaptions.AddRange(Enumerable.Range(1, captions.Count() - oldCaptions.Count).Select(i => (string)null));

                    // Old [A,B,C] and new [A,B,D,E] pad to [A,B,C,null] and give index 2; an
                    // exact, case-sensitive match of all pairs gives -1.
                    return captions.ZipNull(oldCaptions, (New, Old) => new { New, Old })
                        .ToList()
                        .FindIndex(cp => cp.Old == null || cp.New == null || !cp.Old.Equals(cp.New));
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в GetDiffIndex", ex);
                }
            }

            // Очищает лишние строки и колонки после таблицы
            void ClearRange()
            {
                try
                {
                    // Surplus trailing columns count only when every header matched: six columns
                    // for four fields gives 2.
                    var removedLast = diffIndex == -1 && listObject.ListColumns.Count > fieldsCount
                        ? listObject.ListColumns.Count - fieldsCount
                        : 0;

                    bool HasRemovedColumns() => removedLast > 0;

                    if (!HasExtraRows() && !HasRemovedColumns())
                        return;

                    // Clears rows below the new data down to the used range's last row, across the
                    // table's current width.
                    if (HasExtraRows())
                        worksheet.Range(worksheet.Cells[dataRange.LastRow() + 1, listObject.Range.Column],
                            worksheet.Cells[worksheet.UsedRange.LastRow(), listObject.Range.Column + listObject.ListColumns.Count - 1]).UnMergeClear();

                    // Clears the surplus trailing columns from the header row down to the last new
                    // data row.
                    if (HasRemovedColumns())
                        worksheet.Range(worksheet.Cells[listObject.Range.Row, listObject.Range.LastColumn() - removedLast + 1],
                            worksheet.Cells[dataRange.LastRow(), listObject.Range.LastColumn()]).UnMergeClear();
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в ClearRange", ex);
                }
            }

            // Есть ли в таблице строки сверх новых данных
            bool HasExtraRows()
            {
                // A table starting at row 1 with rows up to 11 has extra rows when 4 records
                // arrive, since 11 is greater than 4 plus 1.
                return listObject.Range.LastRow() > data.Count() + listObject.Range.Row;
            }

            // Совпадает ли адрес таблицы с адресом вывода
            bool IsEqualAddresses()
            {
                try
                {
                    // Compares top-left cells and sheet indexes; an address that GetRange cannot
                    // resolve counts as unequal.
                    var tableCell = listObject.Range.Cells[1, 1];
                    var targetCell = worksheet.GetRange(updateOptions.FirstCellAddress)?.Cells[1, 1];
                    return tableCell.Address == targetCell?.Address
                        && tableCell.Worksheet.Index == targetCell?.Worksheet.Index;
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в IsEqualAddresses", ex);
                }
            }

            // Проверяет, поместятся ли данные на лист
            bool IsTooManyRows()
            {
                try
                {
                    var firstRow = worksheet.Range(updateOptions.FirstCellAddress).Row;
                    // The count is compared against the sheet limit minus the first row and one
                    // more row.
                    return data.Count() >= MAX_EXCEL_ROWS - firstRow - 1;
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в IsTooManyRows", ex);
                }
            }

            // Применяет форматы к ячейкам
            void ApplyFormats(Range range)
            {
                try
                {
                    // Formats apply only when at least one entry is set; the Formatting callback
                    // runs even without them.
                    if (updateOptions.Formats != null && updateOptions.Formats.Any(v => v.Is()))
                        range.ApplyFormats(updateOptions.Formats, TableExtensions.Orientation.Vertical);

                    updateOptions.Formatting?.Invoke(range);
                }
                catch (Exception ex)
                {
                    // Formatting failures are logged and the output continues.
                    _logger.WarnException("Ошибка в ApplyFormats, форматы к ячейкам не прменены", ex);
                }
            }

            // Очищает область под заголовком или пишет, что данных нет
            void SetNoData(Range firstCell, int colCount, bool clear)
            {
                try
                {
                    // The cell directly below the header cell is where the no-data marker goes.
                    var secondCell = firstCell.Cells[2, 1];
                    var usedRow = firstCell.Worksheet.UsedRange.Row;
                    // A used range starting at row 1 with 20 rows gives lastRow 19.
                    var lastRow = firstCell.Worksheet.UsedRange.Rows.Count + usedRow - 2;
                    // Older content is cleared only when the used range reaches past the header
                    // row.
                    if (firstCell.Row < lastRow)
                    {
                        var lastCell = firstCell.Offset(lastRow, colCount);
                        firstCell.Worksheet.Range(secondCell, lastCell).UnMergeClear();
                    }
                    // With data, the cell is cleared because the values overwrite it; without data
                    // it shows "Нет данных...".
                    secondCell.Value = clear ? "" : "Нет данных...";
                }
                catch (Exception ex)
                {
                    throw new Exception("Ошибка в SetNoData", ex);
                }
            }
        }
    }
}
