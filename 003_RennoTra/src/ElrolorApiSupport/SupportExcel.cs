/*
 * Fills formula columns of Excel worksheet tables downward, writes a range to a text file and
 * copies the selection to the clipboard as a comma-joined string. FillFormulas and FillFormulasEx
 * each have a sheet-name overload that resolves the worksheet and then calls the Worksheet
 * overload. Both Worksheet overloads find the table's last row through GetLastRow, which scans the
 * key column with GetFirstEmptyRow. FillFormulas then repeatedly finds blocks of empty rows with
 * GetEmptyRowsRange and autofills each block from the row above it, while FillFormulasEx copies
 * one master row into every row below it. Errors are shown through MessageBox followed by an early
 * return; the only shared state is the static Logger.
 */
using Common;
using RennoTra.UI;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Содержит вспомогательные методы, используемые компонентом SupportExcel Elrolor API
    /// </summary>
    internal static class SupportExcel
    {
        /// <summary>
        /// Resolved once, when the type is initialized; only GetEmptyRowsRange writes to it, at
        /// debug level.
        /// </summary>
        private static readonly RennoTra.Log.IAddInLogger Logger = Container.Resolve<RennoTra.Log.IAddInLogger>();

        /// <summary>
        /// Заполняет формулами диапазон указанного листа Excel
        /// </summary>
        /// <param name="sheet">Лист Excel, в котором заполняется диапазон</param>
        /// <param name="keyColumn">Буквенный код столбца, по данным которого определяется последняя строка таблицы</param>
        /// <param name="formulaColumnFrom">Буквенный код начального столбца диапазона, в котором заполняются формулы</param>
        /// <param name="formulaColumnTo">Буквенный код конечного столбца диапазона, в котором заполняются формулы</param>
        /// <param name="firstRow">Номер строки таблицы, в которой начинаются формулы</param>
        public static void FillFormulas(Worksheet sheet, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstRow)
        {
            // Read up front so that later error messages can be prefixed with the sheet's name.
            string sheetName = sheet.Name;

            // имена полей могут иметь вид того, что задается через Ctrl+F3
            keyColumn = sheet.GetColumnByDefinedName(keyColumn);
            formulaColumnFrom = sheet.GetColumnByDefinedName(formulaColumnFrom);
            formulaColumnTo = sheet.GetColumnByDefinedName(formulaColumnTo);

            // Assigned inside CheckParams, which captures it; after CheckParams returns true it
            // holds the from..to cells of firstRow, for example C5:F5.
            Range formulasRange = default(Range);

            // Checks the start column first, then the end column, then whether Excel accepts the
            // built address; each failure shows its own message and returns false.
            bool CheckParams()      // возвращает false, если входные параметры не корректны
            {
                if (string.IsNullOrEmpty(formulaColumnFrom))
                {
                    MessageBox.Show(string.Format(RS.FromColumnNameEmpty_Error, nameof(formulaColumnFrom)));
                    return false;
                }
                else if (string.IsNullOrEmpty(formulaColumnTo))
                {
                    MessageBox.Show(string.Format(RS.ToColumnNameEmpty_Error, nameof(formulaColumnTo)));
                    return false;
                }

                string address = $"{formulaColumnFrom}{firstRow}:{formulaColumnTo}{firstRow}";
                try
                {
                    // An address Excel cannot parse throws here; the catch turns that into a
                    // message instead of an exception.
                    formulasRange = sheet.Range(address);
                }
                catch
                {
                    MessageBox.Show(RS.ColumnsRange_Error);
                    return false;
                }

                return true;
            }   // end CheckParams

            if (!CheckParams())
            {
                return;
            }

            // GetLastRow has already shown a message whenever it returns -1.
            int lastRow = GetLastRow(keyColumn, firstRow, sheet);

            if (lastRow < 0)
            {
                return;
            }

            // Holds the row from which the next search for empty rows starts; it begins at
            // firstRow and moves down after each filled block.
            int formulasLastRow = firstRow;
            Range emptyRows;

            do
            {
                // Shifts the first-row range down to formulasLastRow, e.g. by 0 when both are row
                // 5. A size of 1 means only the first column of each row decides whether the row
                // is empty, and the search stops at lastRow.
                emptyRows = GetEmptyRowsRange(formulasRange.Offset(formulasLastRow - formulasRange.Row), formulasLastRow, 1, lastRow);
                if (emptyRows == null)
                {
                    break;  // подходящий пустой диапазон не найден
                }

                // The row just above the empty block serves as the formula source: a block
                // starting at row 9 is filled from row 8. A block at or below lastRow is left
                // untouched.
                firstRow = emptyRows.Row - 1;
                if (lastRow <= firstRow)
                {
                    break;
                }

                string fromAddress = $"{formulaColumnFrom}{firstRow}:{formulaColumnTo}{firstRow}";

                Range formulasSource = sheet.Range(fromAddress);
                if (formulasSource == null)
                {
                    MessageBox.Show(RS.FormulasSourceRange_Error);
                    return;
                }

                // For a multi-cell range Formula returns an object[,], and for a single cell it
                // returns a string. The row counts as a source if any of its cells holds text
                // starting with "=".
                object formula = formulasSource.Formula;
                bool hasFormulas = false;

                if (formula is object[,])
                {
                    if (BaseParamsParser.TryParse<string[]>(formula, out string[] arFormulas))
                    {
                        hasFormulas = arFormulas.Any(item => !string.IsNullOrEmpty(item) && item.StartsWith("="));
                    }
                }
                else if (formula is string strFormula)
                {
                    hasFormulas = strFormula.StartsWith("=");
                }

                if (!hasFormulas)
                {
                    MessageBox.Show($"{sheetName}: " + string.Format(RS.NoFormulasInRange_Error, firstRow, formulaColumnFrom, formulaColumnTo));
                    return;
                }

                // Covers the source row through the block's last row: source row 8 and block 9..12
                // give "C8:F12" for columns C..F.
                string toAddress = $"{formulaColumnFrom}{firstRow}:{formulaColumnTo}{emptyRows.Row + emptyRows.Rows.Count - 1}";

                Range formulasDest = sheet.Range(toAddress);
                // xlFillDefault extends the source row down through the destination, with relative
                // references shifted row by row.
                formulasSource.AutoFill(formulasDest, XlAutoFillType.xlFillDefault);

                // The next search starts one row above the block's last row. The loop ends after a
                // block of exactly one row has been filled.
                formulasLastRow = emptyRows.Row + emptyRows.Rows.Count - 2;

            } while (emptyRows.Rows.Count != 1);
        }

        /// <summary>
        /// Заполняет формулами диапазон указанного листа Excel
        /// </summary>
        /// <param name="sheetName">Имя листа Excel, в котором заполняется диапазон</param>
        /// <param name="keyColumn">Буквенный код столбца, по данным которого определяется последняя строка таблицы</param>
        /// <param name="formulaColumnFrom">Буквенный код начального столбца диапазона, в котором заполняются формулы</param>
        /// <param name="formulaColumnTo">Буквенный код конечного столбца диапазона, в котором заполняются формулы</param>
        /// <param name="firstRow">Номер строки таблицы, в которой начинаются формулы</param>
        public static void FillFormulas(string sheetName, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstRow)
        {
            // Disposing the NetOffice wrapper at the end of the using block releases its COM
            // reference.
            using (Application excel = ExcelAppExtensions.GetExcel())
            {
                // The as-cast gives null when the active sheet is not a worksheet, for example a
                // chart sheet.
                Worksheet sheet = excel.ActiveSheet as Worksheet;

                if (sheet != null)
                {
                    string activeSheetName = sheet.Name;
                    // An empty sheet name means the active sheet.
                    if (string.IsNullOrEmpty(sheetName))
                    {
                        sheetName = activeSheetName;
                    }
                }

                // The active workbook is searched only for a name that passes IsNone; otherwise
                // the active sheet found above is kept.
                if (!sheetName.IsNone())
                {
                    sheet = excel.ActiveWorkbook.GetWorksheetByName(sheetName);
                    if (sheet == null)
                    {
                        MessageBox.Show(string.Format(RS.UnknownExcelPage_Error, sheetName));
                        return;
                    }
                }

                FillFormulas(sheet, keyColumn, formulaColumnFrom, formulaColumnTo, firstRow);
            }
        }

        /// <summary>
        /// Сохраняет значения ячеек в файл, как в функции "Сохранить как Текст"
        /// </summary>
        /// <param name="range">Диапазон ячеек, который сохраняется в файл</param>
        /// <param name="fileName">Имя файла для записи</param>
        /// <param name="codePage">Кодировка файла. По умолчанию используется кодировка ANSI</param>
        public static void SaveCellsToTxt(string range, string fileName, int codePage = -1)
        {
            // xlfTextref with true reads the text as an A1-style address; any result that is not a
            // reference, such as an Excel error, is reported as an invalid range.
            if (!(XlCall.Excel(XlCall.xlfTextref, range, true) is ExcelReference dataCells))
            {
                MessageBox.Show(string.Format(RS.DataRangeInvalid_Error, range));
                return;
            }

            using (Application excel = ExcelAppExtensions.GetExcel())
            {
                // Without a file name, a Save As dialog is shown using filter index 1. It returns
                // false when cancelled and a path string otherwise.
                if (string.IsNullOrEmpty(fileName))
                {
                    var initial = excel.GetSaveAsFilename("", RS.KlikoReportFileTypes, 1, RS.SaveKlikoReport_Caption);
                    if (initial is bool bres && bres == false)
                    {
                        return;
                    }
                    else if (initial is string strfilename)
                    {
                        fileName = strfilename;

                        // Overwrite confirmation happens only for names picked in the dialog; an
                        // explicit fileName is overwritten without asking, because FileMode.Create
                        // truncates the file.
                        if (System.IO.File.Exists(fileName))
                        {
                            string shortName = System.IO.Path.GetFileName(fileName);
                            if (MessageBox.AskYesNoWarning(string.Format(RS.OverwriteConfirmation_Text, shortName), RS.OverwriteConfirmation_Caption) == DialogResult.No)
                            {
                                return;
                            }
                        }

                    }
                }

                try
                {
                    // Each string produced from the reference becomes one line of the file; if
                    // parsing fails, the method returns without writing or reporting.
                    if (!BaseParamsParser.TryParse<string[]>(dataCells, out string[] data))
                    {
                        return;
                    }

                    using (System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        // A negative code page, including the default -1, selects
                        // Encoding.Default; otherwise the given page is used, e.g. 1251.
                        Encoding encoding = codePage >= 0 ? System.Text.Encoding.GetEncoding(codePage) : System.Text.Encoding.Default;

                        using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs, encoding))
                        {
                            foreach (string s in data)
                            {
                                sw.WriteLine(s);
                            }
                        }
                    }
                }
                catch (System.IO.IOException ex)
                {
                    // Only IOException is caught here and shown to the user.
                    MessageBox.ShowError(ex.Message, RS.CompRoot_Error);
                }
            }
        }

        /// <summary>
        /// Возвращает диапазон пустых строк, начиная со строки <paramref name="row"/>
        /// в указанном диапазоне.
        /// </summary>
        /// <param name="source">Диапазон, в котором требуется найти пустые строки.</param>
        /// <param name="row">Начальная строка диапазона, в котором ищется пустые строки</param>
        /// <param name="size">Число проверяемых на пустоту столбцов строки</param>
        /// <param name="maxRow">Номер максимальной строки, которая проверяется на пустоту</param>
        private static Range GetEmptyRowsRange(Range source, int row, int size, int maxRow)
        {
            // At least one column must be tested for emptiness.
            if (size < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            try
            {
                // start is the sheet row number and index is the matching offset from source's
                // first row; the two always advance together.
                int start = row;
                int emptyRowFirst = -1;
                // Resize(1) keeps source's column count, but only the first size columns are
                // checked, through IsDirty.
                Range line = source.Resize(1);

                int index = 0;
                // First phase: scan down to maxRow for the first empty row. A row is empty when
                // its Formula is null, is an array whose first size cells are all empty, or is an
                // empty string.
                while (start <= maxRow)
                {
                    using (Range r = line.Offset(index))
                    {
                        object formulas = r?.Formula;
                        if (formulas == null)
                        {
                            emptyRowFirst = start;
                            break;
                        }

                        if (formulas is object[,] arFormulas && !IsDirty(arFormulas, size))
                        {
                            emptyRowFirst = start;
                            break;
                        }

                        if (formulas is string strFormula && string.IsNullOrEmpty(strFormula))
                        {
                            emptyRowFirst = start;
                            break;
                        }
                    }

                    start++;
                    index++;
                }

                // Steps past the empty row just found, so the second phase begins on the row below
                // it.
                start++;
                index++;

                // No empty row was found up to maxRow.
                if (emptyRowFirst < 0)
                {
                    return null;
                }

                // Second phase: extend the block while rows stay empty, up to maxRow, this time
                // testing Value2. start is incremented before the test and decremented on a
                // non-empty row, so after the loop it points one past the last empty row.
                while (start <= maxRow)
                {
                    using (Range r = line.Offset(index))
                    {
                        start++;
                        object formulas = r.Value2;
                        if (formulas != null
                            && !(formulas is object[,] arFormulas && !IsDirty(arFormulas, size))
                            && !(formulas is string strFormula && string.IsNullOrEmpty(strFormula)))
                        {
                            start--;
                            break;
                        }
                    }
                    index++;
                }

                // Example: row 5, rows 9..11 empty, row 12 filled. Phase two starts at 10 and
                // breaks with start 12, so emptyRowLast is 11 and the result is
                // Offset(4).Resize(3), covering rows 9..11. If the empty row is maxRow itself, the
                // block has one row.
                int emptyRowLast = start - 1;

                return source.Offset(emptyRowFirst - row).Resize(emptyRowLast - emptyRowFirst + 1);
            }
            catch (Exception ex)
            {
                // Any Excel error during the scan yields null, which FillFormulas treats as "no
                // empty block".
                Logger.DebugException("Диапазон пустых строк не обнаружен", ex);
            }

            return null;
        }

        /// <summary>
        /// Tests only the first column of each row.
        /// </summary>
        public static Range GetFirstEmptyRow(this Range start)
        {
            return GetFirstEmptyRow(start, 1);
        }

        /// <summary>
        /// Scans down from start with no row limit and returns the first row whose first size cells
        /// are null, all empty in the array, or a string for which IsNone holds. Any exception ends
        /// the scan and returns null.
        /// </summary>
        public static Range GetFirstEmptyRow(this Range start, int size)
        {
            if (size < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(size));
            }

            try
            {
                // The row probe is one row tall and size columns wide, anchored at start's
                // top-left cell.
                Range line = start.Resize(1, size);

                int index = 0;

                while (true)
                {
                    using (Range r = line.Offset(index))
                    {
                        object values = r.Value2;
                        if (values == null
                            || (values is object[,] arValues && !IsDirty(arValues, size))
                            || (values is string strValue && strValue.IsNone()))
                        {
                            // A fresh Offset is returned because r is disposed when the using
                            // block ends.
                            return line.Offset(index);
                        }
                    }

                    index++;
                }
            }
            catch (Exception)
            { }

            return null;
        }

        /// <summary>
        /// Looks only at the array's first row, across size columns from the lower bound; Excel
        /// arrays are usually 1-based. Example: {{"", null, 5}} is clean for size 2 and dirty for
        /// size 3.
        /// </summary>
        private static bool IsDirty(object[,] values, int size)
        {
            for (int i = values.GetLowerBound(1); i < values.GetLowerBound(1) + size; i++)
            {
                object val = values[values.GetLowerBound(0), i];
                if (val != null && !(val is string str && string.IsNullOrEmpty(str)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the selected values, limited to the used range, to the clipboard. A single cell
        /// gives its value's text; several cells give the distinct non-empty values joined by
        /// commas. An empty result clears the clipboard.
        /// </summary>
        public static void CopyAsString()
        {
            HashSet<string> unique = new HashSet<string>();
            List<string> strings = new List<string>();

            using (Application excel = ExcelAppExtensions.GetExcel())
            {
                Worksheet sheet = (Worksheet)excel.ActiveSheet;
                Range selected = excel.Selection as Range;
                // The intersection keeps a whole-column selection from visiting every cell of the
                // column.
                Range range = excel.Intersect(selected, sheet.UsedRange);

                long count = 0;
                if (range != null)
                {
                    count = range.GetSafeCount();
                }

                string join = string.Empty;
                if (count == 1 && range.Value != null)
                {
                    join = range.Value.ToString();
                }
                else if (count > 1)
                {
                    // xlCellTypeVisible skips hidden and filtered-out cells; if it reports more
                    // cells than the range itself, the whole range is used instead.
                    Range rcells = range.SpecialCells(XlCellType.xlCellTypeVisible);
                    if (rcells.GetSafeCount() > count)
                    {
                        rcells = range;
                    }

                    foreach (Range cell in rcells.Cells)
                    {
                        if (cell.Value != null)
                        {
                            string val = cell.Value.ToString();
                            // Duplicates are compared in upper case and the first spelling wins:
                            // for "abc" then "ABC", only "abc" is kept, in the original order.
                            if (!string.IsNullOrEmpty(val) && !unique.Contains(val.ToUpper()))
                            {
                                strings.Add(val);
                                unique.Add(val.ToUpper());
                            }
                        }
                    } 

                    join = string.Join(",", strings.TrimItems(true));
                }

                if (!string.IsNullOrEmpty(join))
                {
                    Clipboard.SetText(join);
                }
                else
                {
                    Clipboard.Clear();
                }
            }
        }

        /// <summary>
        /// Умная версия функции заполнения диапазона формулами
        /// 
        /// Два дополнительных параметра заполняют ячейки комментарием:  commentForAutoCell и commentForManualCell
        /// Эти параметры опциональны. Если они не заданы, то и комментарии не заполняются
        ///
        /// Функция умнее базовой тем, что если обнаруживает в ячейке пользовательские данные - не заменяет их и идет дальше
        /// </summary>
        /// <param name="sheet">Рабочий лист Excel</param>
        /// <param name="keyColumn">Столбец, указывающий на наличие данных в ряду</param>
        /// <param name="formulaColumnFrom">Столбец диапазона, формулами которого будет заполняться нижележащий диапазон</param>
        /// <param name="formulaColumnTo">Столбец диапазона, формулами которого будет заполняться нижележащий диапазон</param>
        /// <param name="firstFormulaRow">Первый ряд с формулами в диапазоне</param>
        /// <param name="commentForAutoCell">Комментарий для формульной ячейки</param>
        /// <param name="commentForManualCell">Комментарий для ячейки с данными, вбитыми вручную</param>
        public static void FillFormulasEx(Worksheet sheet, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstFormulaRow, string commentForAutoCell, string commentForManualCell = null)
        {
            // Unlike FillFormulas, the column names are checked for emptiness before defined names
            // are resolved.
            if (string.IsNullOrEmpty(formulaColumnFrom))
            {
                MessageBox.Show(string.Format(RS.FromColumnNameEmpty_Error, nameof(formulaColumnFrom)));
                return;
            }
            else if (string.IsNullOrEmpty(formulaColumnTo))
            {
                MessageBox.Show(string.Format(RS.ToColumnNameEmpty_Error, nameof(formulaColumnTo)));
                return;
            }

            keyColumn = sheet.GetColumnByDefinedName(keyColumn);
            formulaColumnFrom = sheet.GetColumnByDefinedName(formulaColumnFrom);
            formulaColumnTo = sheet.GetColumnByDefinedName(formulaColumnTo);

            int lastRow = GetLastRow(keyColumn, firstFormulaRow, sheet);
            // GetLastRow signals every failure with -1 after showing its message.
            if (lastRow == -1)
            {
                return;
            }

            string masterFormulaAddress = $"{formulaColumnFrom}{firstFormulaRow}:{formulaColumnTo}{firstFormulaRow}";

            using (Range masterFormulaRange = sheet.Range(masterFormulaAddress))
            {
                if (masterFormulaRange == null)
                {
                    MessageBox.Show(RS.FormulasSourceRange_Error);
                    return;
                }

                // The master row must contain formulas; otherwise nothing below it is touched.
                if (!masterFormulaRange.HasFormula())   // диапазон источника нормального заполнения формулами отсутствует
                {
                    MessageBox.Show($"{sheet.Name}: " + string.Format(RS.NoFormulasInRange_Error, firstFormulaRow, formulaColumnFrom, formulaColumnTo));
                    return;
                }

                // Every row from the one below the master row down to lastRow receives the master
                // formulas: master row 5 with lastRow 9 covers rows 6..9. If lastRow is not below
                // the master row, nothing is copied.
                for (int row = firstFormulaRow + 1; row <= lastRow; row++)
                {
                    string address = $"{formulaColumnFrom}{row}:{formulaColumnTo}{row}";

                    using (Range destinationRange = sheet.Range(address))
                    {
                        if (destinationRange == null)
                        {
                            MessageBox.Show(RS.FormulasDestinationRange_Error);
                            return;
                        }

                        // The two comments are passed through to CopyFormulaTo, which decides per
                        // cell how they are applied.
                        masterFormulaRange.CopyFormulaTo(destinationRange, commentForAutoCell, commentForManualCell);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the sheet by name, falling back to the active sheet's name when the name is
        /// empty, then delegates to the Worksheet overload.
        /// </summary>
        public static void FillFormulasEx(string sheetName, string keyColumn, string formulaColumnFrom, string formulaColumnTo, int firstFormulaRow, string commentForAutoCell, string commentForManualCell)
        {
            using (Application excel = ExcelAppExtensions.GetExcel())
            {
                Worksheet sheet = (Worksheet)excel.ActiveSheet;

                if (sheet != null && string.IsNullOrEmpty(sheetName))
                {
                    sheetName = sheet.Name;
                }

                if (!string.IsNullOrEmpty(sheetName))
                {
                    // The name must match exactly, including case, among the worksheets only; a
                    // failed lookup is reported and stops the fill.
                    sheet = excel.Worksheets.OfType<Worksheet>().FirstOrDefault(w => w.Name == sheetName);
                    if (sheet == null)
                    {
                        MessageBox.Show(string.Format(RS.UnknownExcelPage_Error, sheetName));
                        return;
                    }

                    sheet = (Worksheet)excel.Worksheets[sheetName];
                }

                FillFormulasEx(sheet, keyColumn, formulaColumnFrom, formulaColumnTo, firstFormulaRow, commentForAutoCell, commentForManualCell);
            }
        }

        /// <summary>
        /// Returns the table's last data row, or -1 after showing a message. Without a key column
        /// it returns UsedRange's row count, which equals the last row number only when the used
        /// range starts at row 1.
        /// </summary>
        private static int GetLastRow(string keyColumn, int firstFormulaRow, Worksheet sheet)
        {
            if (string.IsNullOrEmpty(keyColumn))
            {
                Range range = sheet.UsedRange;
                if (range == null)
                {
                    MessageBox.Show(RS.DataRangeNotFound_Error);
                    return -1;
                }
                else
                {
                    return range.Rows.Count;
                }
            }
            else
            {
                // With a key column, the scan begins at that column's cell in the first formula
                // row.
                string keyAddress = $"{keyColumn}{firstFormulaRow}";

                using (Range keyRange = sheet.Range(keyAddress))
                {
                    if (keyRange == null)
                    {
                        MessageBox.Show(string.Format(RS.IncorrectParameterFormat_Error, nameof(keyColumn), keyColumn));
                        return -1;
                    }

                    // Scanning starts one row below the key cell. Example: key column B with row
                    // 5, B6..B20 filled and B21 empty gives 20.
                    using (Range forward = keyRange.Offset(1))
                    using (Range emptyRow = forward.GetFirstEmptyRow())
                    {
                        if (emptyRow == null)
                        {
                            MessageBox.Show(RS.DataRangeNotFound_Error);
                            return -1;
                        }

                        return emptyRow.Row - 1;
                    }
                }
            }
        }
    }
}
