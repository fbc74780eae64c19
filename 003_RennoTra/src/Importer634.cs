/*
 * Imports form 634 data from another workbook into the consolidated report of the active workbook,
 * and rebuilds the multi-bank report layout. ImportDataMulti walks the source rows in order and
 * sorts each one: some are skipped, one supplies the capital figure, metal rows add to
 * MetalPosition totals, and other rows go into currency columns, which are added when missing.
 * Metal totals are then written to the report, and long and short rows are written to the
 * portfolio sheet. Import and MultiImport open the file through GetWorkbook, re-activate the main
 * workbook, then call ImportDataMulti. A null bank index selects the single-bank sheet; a bank
 * index selects one row of the multi-bank sheet. SetupMultibank sizes the multi-bank ranges from
 * the BanksGroup table before bank rows are filled.
 */
using Common;
using DataHubAdapter;
using RennoTra.ElrolorApiSupport;
using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.UI;
using ExcelDna.Integration;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace RennoTra
{
    internal static class Importer634
    {
        public const string GoldName = "ЗОЛОТО";
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();
        private static readonly ICurrenciesCache _currenciesCache = Container.Resolve<ICurrenciesCache>();

        private const string CalcDateRangeName = "дата_рр";
        private const string FilledFormulasPropertyName = "FilledFormulasLastRow";
        private const string TitleMessage = "Импорт ф.634";
        private const string CurrenciesRangeName = "Валюты";
        private const string CapitalOvp = "CapitalOVP";
        private const string BankCapital = "Капитал_банка";
        private const string PortfolioSheetCodeName = "PortfolioSheet";
        private const string ImportedFrom634RangeName = "ImportFrom634";
        private const string BankNameRange = "BankName";
        private const string ConsolidatedSingleCodeName = "ConsolidatedReport";
        private const string ConsolidatedMultiCodeName = "ConsolidatedReportMulti";
        private const string DimensionSingle = "Множитель";
        private const string DimensionMulti = "Multiplier";
        /// <summary>
        /// Parallel to _metalCodes by position; CreateMetalPositions zips the two arrays. The
        /// length, 4, is also the number of trailing metal columns that the add-column code steps
        /// over.
        /// </summary>
        private static readonly string[] _metals = { "ЗОЛОТО", "СЕРЕБРО", "ПЛАТИНА", "ПАЛЛАДИЙ" };
        private static readonly string[] _metalCodes = { "GLD", "SLV", "PLT", "PLD" };
        /// <summary>
        /// GetCurrencyCode looks for these markers in the name of the sub-row that follows a row.
        /// It takes the three characters after the marker as a letter code or an ISO numeric code.
        /// </summary>
        private static readonly string[] _searchTokens = { "В Т.Ч. 810/", "В ТОМ ЧИСЛЕ 810/", "В Т.Ч. РУБ./", "В ТОМ ЧИСЛЕ РУБ./" };
        /// <summary>
        /// GetCapital scans source columns up to, but not including, this column number.
        /// </summary>
        private const int ColumnsInSource = 19;
        private const string GoldCode = "GLD";
        private const string RisksRangeName = "Risks";
        private const string FundingRatesRange = "FundingRatesRange";
        private const string BanksGroupTableName = "BanksGroup";

        private const string Import634MetalsPropertyName = "Import634Metals";
        private const string GroupSheetCodeName = "Group";
        private const string NameColumn = "A";
        private const string PositionColumn = "B";

        /// <summary>
        /// Interactive single-bank import. When no file name is passed, the user picks one, and a
        /// cancelled dialog ends the import quietly.
        /// </summary>
        public static void Import(string fileName = null)
        {
            if (fileName.IsNone())
            {
                fileName = SelectFile();
                if (fileName.IsNone())
                    return;
            }

            using (var app = ExcelAppExtensions.GetExcel())
            {
                var appBook = app.ActiveWorkbook;
                // needClose is true only when GetWorkbook opened the file itself, so a workbook
                // the user already had open is never closed here.
                var (importBook, needClose) = app.GetWorkbook(fileName);

                if (importBook == null)
                {
                    return;
                }

                // Opening the file can make it the active workbook, so the target workbook is
                // activated again.
                appBook.Activate();
                // Starts as Success. If ImportDataMulti throws, for example on a missing
                // multiplier, the value is still Success, and the finally block closes the import
                // book.
                ImportResult result = ImportResult.Success;
                try
                {
                    // Calculation and events are suspended only while data is written. Both are
                    // restored before any message box appears.
                    using (new DisableAutoCalc(() => appBook.Application))
                    using (new EventsDisabler(() => appBook.Application))
                    {
                        var table = importBook.FindTableMatching<Import634Row>();
                        result = appBook.ImportDataMulti(table);
                    }

                    switch (result)
                    {
                        case ImportResult.Success:
                            MessageBox.ShowInfo("Импорт ф.634 завершён", TitleMessage);
                            break;
                        case ImportResult.Error:
                            MessageBox.ShowWarning("Импорт ф.634 завершён с замечаниями", TitleMessage);
                            // On Error the import book is brought forward so the user can see the
                            // cells that MarkErrCell coloured orange in the source table.
                            importBook.Activate();
                            break;
                        default:
                            MessageBox.ShowWarning("Импорт ф.634 прерван из-за ошибки", TitleMessage);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.ShowWarning("Не удалось импортировать данные из-за ошибки: " + ex.FullMessage(), TitleMessage);
                }
                finally
                {
                    // A book opened here is closed only after a clean import. Saved is set first,
                    // so the marks made by MarkErrCell are discarded without a save prompt.
                    if (needClose && result == ImportResult.Success)
                    {
                        importBook.Saved = true;
                        importBook.Close();
                    }
                }
            }
        }


        /// <summary>
        /// Always returns the multi-bank sheet of whichever workbook is active.
        /// </summary>
        static Worksheet GetConsolidated(this Application app)
        {
            return app.ActiveWorkbook.GetWorksheetByCodeName(ConsolidatedMultiCodeName);
        }

        /// <summary>
        /// Создает структуру сводной ведомости для набора банков из группы
        /// </summary>
        public static void SetupMultibank()
        {
            using (var app = ExcelAppExtensions.GetExcel())
            {
                var appBook = app.ActiveWorkbook;
                var table = appBook.Tables().FirstOrDefault(t => t.Name == BanksGroupTableName);
                // Only BanksGroup rows that have a Number are kept. Their order sets the order of
                // the report rows, and the first row matches the template row that already exists
                // in each range.
                var banks = table?.ReadTable<BanksGroupRow>().Where(row => row.Number.HasValue)
                    .ToList();
                // At least two numbered rows are required, because the code below writes only
                // banks.Skip(1) and inserts banks.Count - 1 rows.
                if (banks == null || banks.Count < 2)
                {
                    Logger.Warn("В группе должен быть как минимум один банк.");
                    return;
                }

                var consolidated = GetConsolidated(app);

                using (new DisableAutoCalc(() => appBook.Application))
                using (new EventsDisabler(() => appBook.Application))
                {
                    // Each range is rebuilt on its own. Rows deleted or inserted in one range move
                    // the ranges below it before they are read.
                    consolidated.RecreateRange(banks, FundingRatesRange);
                    consolidated.RecreateRange(banks, CapitalOvp);
                    consolidated.TotalReport_RiskTable(banks);
                }

                var firstSheet = consolidated;
                firstSheet.Activate();
                firstSheet.Range("A1").Select();
                // Collapses the outline to level 1 so that grouped detail rows start hidden.
                firstSheet.Outline.ShowLevels(1); // Скрыть группировки
            }
        }

        /// <summary>
        /// Keeps the first data row of a named range as the template. It deletes the old bank rows,
        /// inserts one row per remaining bank, writes Number and BankName into columns 1 and 2, and
        /// copies columns 3 and beyond from the template row.
        /// </summary>
        private static void RecreateRange(this Worksheet consolidated, IList<BanksGroupRow> banks, string rangeName)
        {
            var range = consolidated.Range(rangeName);
            int firstBankRowIndex = range.Row + 1;
            if (range.Rows.Count > 1)
            {
                // очищаем все ячейки кроме первой
                int lastBankRow = range.End(XlDirection.xlDown).Row;
                // Deletes from the row under the template down to the end of the contiguous block
                // found from the range's first cell.
                consolidated.Rows[$"{firstBankRowIndex}:{lastBankRow}"].Delete(XlDeleteShiftDirection.xlShiftUp);
            }

            // создаем пустые строки
            consolidated.Rows[$"{firstBankRowIndex}:{firstBankRowIndex + banks.Count - 2}"].Insert(XlDirection
                .xlDown);

            // копируем строки
            int bankRowIndex = 2;
            // Example: with 3 banks and the range starting at row 10, rows 11:12 are inserted, and
            // range rows 2 and 3 get the second and third banks.
            foreach (var bank in banks.Skip(1))
            {
                range.Cells[bankRowIndex, 1].Value = bank.Number;
                range.Cells[bankRowIndex, 2].Value = bank.BankName;
                for (int i = 3; i <= range.Columns.Count; i++)
                {
                    // Copies the template's values into the new row's columns, from column 3
                    // onward.
                    range.Cells[bankRowIndex, i].Value = range.Cells[1, i].Value;
                }

                bankRowIndex++;
            }
        }


        /// <summary>
        /// The Risks table holds one 16-row block per bank, and the first block is the template.
        /// The method cuts the table back to two blocks, resizes its list object for more banks,
        /// then fills and copies the blocks one after another.
        /// </summary>
        private static void TotalReport_RiskTable(this Worksheet consolidated, IList<BanksGroupRow> banks)
        {
            var range = consolidated.Range(RisksRangeName);
            // When the table is longer than two blocks, everything from the third block down to
            // the end of the contiguous data is deleted.
            if (range.Rows.Count > 32) // Риск-колонки для списка должны быть 16 строк.
            {
                int offset = range.Row + 32;
                int lastBankRow = range.End(XlDirection.xlDown).Row;
                if (lastBankRow > offset)
                {
                    consolidated.Rows[$"{offset}:{lastBankRow}"].Delete(XlDeleteShiftDirection.xlShiftUp);
                }
            }

            // создаем недостающие строки
            int firstBankRowIndex = range.Row + 16;
            // With two banks the two kept blocks are enough. Otherwise the list object is
            // stretched so that it ends at sheet row 16 * (banks.Count + 1) + 2; for 4 banks that
            // is row 82.
            if (banks.Count > 2) // Риск-колонки для списка должны быть 16 строк. 
                // Из за этого создаем bankCount - 1 списков по 16 строк
            {
                var first = consolidated.Cells[range.Rows[0].Row, range.Columns[1].Column];
                var last = consolidated.Cells[16 * (banks.Count + 1) + 2, range.Columns.Count + range.Columns[0].Column];
                range.ListObject.Resize(consolidated.Range(first, last));
            }

            // очищаем все ячейки кроме первой
            foreach (var bank in banks.Skip(1))
            {
                // A bank with Number 0 only clears columns G:AS of the template block's second
                // row, and the block pointer does not move.
                if (bank.Number == 0)
                {
                    consolidated.Range($"G{range.Row + 1}:AS{range.Row + 1}").ClearContents();
                }
                else
                {
                    // Clears columns G:AS in the second row of the current block, then stamps the
                    // bank number and name in columns C and D on all 16 rows.
                    consolidated.Range($"G{firstBankRowIndex + 1}:AS{firstBankRowIndex + 1}").ClearContents();
                    for (int rowIndex = firstBankRowIndex; rowIndex <= firstBankRowIndex + 16 - 1; rowIndex++)
                    {
                        consolidated.Cells[rowIndex, "C"].Value = bank.Number;
                        consolidated.Cells[rowIndex, "D"].Value = bank.BankName;
                    }

                    // Unless this bank equals the last list entry, the filled block is copied into
                    // the next 16 rows. That copy becomes the starting point for the next bank.
                    if (!bank.Equals(banks.Last()))
                    {
                        consolidated.Rows[$"{firstBankRowIndex}:{firstBankRowIndex + 16 - 1}"].EntireRow.Copy();
                        consolidated.Paste(consolidated.Range($"A{firstBankRowIndex + 16}"));
                    }

                    firstBankRowIndex += 16;
                }
            }
        }

        /// <summary>
        /// Returns the sheet column of the new currency in the CapitalOVP table of the multi-bank
        /// sheet.
        /// </summary>
        public static int AddCurrencyInReport(string currencyCode)
        {
            using (var app = ExcelAppExtensions.GetExcel())
            {
                return app.GetConsolidated().AddCurrencyMulti(currencyCode);
            }
        }

        /// <summary>
        /// Adds a currency column to three list objects on the multi-bank sheet. All three sit just
        /// before the four metal columns.
        /// </summary>
        private static int AddCurrencyMulti(this Worksheet consolidated, string code)
        {
            int AddColumnToRange(string currencyCode, string rangeName)
            {
                var table = consolidated.Range(rangeName).ListObject;
                // Takes the last column before the metal block. Example: in a 10-column table it
                // copies column 6, the new column becomes list column 7, and the metals move to
                // 8–11.
                var listColumn = table.ListColumns[table.ListColumns.Count - _metals.Length].Range;
                var listColumnNew = table.ListColumns.Add(table.ListColumns.Count - _metals.Length + 1).Range;
                // ExcelReference is zero-based, so this covers the rows of the old column and the
                // sheet columns of both the old and the new column. AutoFill then carries the old
                // column's formulas and formats into the new one.
                var destination = new ExcelReference(listColumn.Row - 1, listColumn.Row + listColumn.Rows.Count - 2,
                    listColumn.Column - 1, listColumn.Column).ToRange(consolidated);
                listColumn.AutoFill(destination, XlAutoFillType.xlFillDefault);
                // The header cell of the new column receives the currency code, which MATCH finds
                // in later lookups.
                listColumnNew.Cells[1, 1].Value = currencyCode;
                return listColumnNew.Column;
            }

            if (consolidated == null)
            {
                Logger.Error("AddCurrencyMulti: не найден лист сводного отчета");
                return 0;
            }

            AddColumnToRange(code, FundingRatesRange);
            // Only the CapitalOVP column is returned. SetCurrencyValue writes into that sheet
            // column on the bank's row.
            var column = AddColumnToRange(code, CapitalOvp);

            AddColumnToRange(code, RisksRangeName); // for resize only

            return column;
        }

        /// <summary> Работает только со сводным отчетом для нескольких банков! </summary>
        public static ImportResult MultiImport(string fileName, int bankIndex, string bankName)
        {
            // Imports one bank's file into its row of the multi-bank report. Unlike Import, it
            // leaves calculation and events on.
            using (var app = ExcelAppExtensions.GetExcel())   // Application with the workbook
            {
                var appBook = app.ActiveWorkbook;  // main workbook
                var (impotedBook, _) = app.GetWorkbook(fileName);  // workbook with the data to import
                if (impotedBook == null)
                    return ImportResult.NoData;

                // Opening the file makes it active; the main workbook is activated again, as in Import.
                appBook.Activate();
                try
                {
                    // Process the selected sheet from the imported workbook
                    var table = impotedBook.FindTableMatching<Import634Row>();

                    // Import Data to the main workbook from the imported table range
                    return appBook.ImportDataMulti(table, bankIndex, bankName);
                }
                catch (Exception ex)
                {
                    MessageBox.ShowWarning($@"Не удалось импортировать данные из-за ошибки: {ex.FullMessage()}", TitleMessage);
                    return ImportResult.NoData;
                }
                finally
                {
                    // The source book is closed without saving whether or not GetWorkbook opened
                    // it, because the opened-here flag is discarded above.
                    impotedBook.Close(false);
                }
            }
        }

        /// <summary>
        /// Перенос входных данных
        /// </summary>
        /// <param name="bookMain">the main workbook.</param>
        /// <param name="table">Information containing the range and attributes for import.</param>
        /// <param name="bankIndex">Bank index used for indexing operations.</param>
        /// <param name="bankName">Optional bank name.</param>
        /// <returns>Import result indicating success, error, or no data.</returns>
        private static ImportResult ImportDataMulti(this Workbook bookMain, MatchedTable table, int? bankIndex = null, string bankName = null)
        {
            // Convert the selected range to a model collection
            IList<Import634Row> source = table.Range.ToModel<Import634Row>(table.ColumnAttributes);

            // Check for empty data
            if (!source.Any())
            {
                // The source table produced no model rows.
                Logger.Warn("Нет данных для импорта");
                return ImportResult.NoData;
            }

            // Get the calculation date.
            var calcDate = bookMain.GetCalcDate();
            // Without a calculation date the currency list cannot be loaded, so the import stops
            // before writing anything.
            if (calcDate == null)
                return ImportResult.NoData;

            // Trims currency values so that later name and code comparisons are not thrown off by
            // padding.
            source.ForEach(v => v.Currency = v.Currency?.Trim());
            var currencies = _currenciesCache.GetCurrenciesOnDate(null, calcDate, true);

            // A null bankIndex, which is how Import calls this, means the single-bank sheet and
            // its multiplier name. Otherwise the multi-bank sheet and one bank row are used.
            bool isSingleBankReport = bankIndex == null;
            string codeName = isSingleBankReport ? ConsolidatedSingleCodeName : ConsolidatedMultiCodeName;
            string dimensionRangeName = isSingleBankReport ? DimensionSingle : DimensionMulti;

            var consolidated = bookMain.GetWorksheetByCodeName(codeName);
            if (consolidated == null)
            {
                Logger.Error($"Не найден лист {codeName}");
                return ImportResult.Error;
            }

            // Recalculates the sheet first, so the multiplier read below is current while
            // automatic calculation is suspended.
            consolidated.Calculate();

            // Get dimension and capital range
            int dimensionVal = Convert.ToInt32((consolidated.Parent as Workbook)
                .FindName(dimensionRangeName)
                ?.RefersToRange?.Value);
            // A missing name or an empty value converts to 0. The import then throws, and the
            // metal positions are never divided by zero.
            if (dimensionVal == 0)
            {
                throw new Exception($"Не удалось определить размерность в именованном диапазоне \"{dimensionRangeName}\"");
            }

            var metalPositions = CreateMetalPositions();
            // Multi-bank example: if CapitalOVP starts at row 40 and bankIndex is 2, capital goes
            // to E42, and currency values go to row 42 under headers taken from row 39.
            int capitalRow = isSingleBankReport ? 0 : consolidated.Range(CapitalOvp).Row;

            var capitalRange = isSingleBankReport
                ? consolidated.Range(BankCapital)
                : consolidated.Range($"E{capitalRow + bankIndex}");

            // In single-bank mode, currency headers are looked up in the Валюты range and values
            // go two rows below it. In multi-bank mode the whole row above CapitalOVP serves as
            // the header row.
            var currenciesRange = isSingleBankReport ? consolidated.Range(CurrenciesRangeName) : consolidated.Rows[capitalRow - 1];
            int? curRowIndex = isSingleBankReport ? currenciesRange.Row + 2 : capitalRow + bankIndex;
            // Only the single-bank report is zeroed before import, so currencies that are missing
            // from this file do not keep old values.
            if (isSingleBankReport)
                consolidated.ClearFundingRates();

            bool hasErrors = false;

            // Returns the cache code for the row's currency name. If there is none, and the next
            // row is numbered as its sub-row ("3" followed by "3.1" or "3,1"), the code comes from
            // the three characters after a search marker in the next row's name.
            string GetCurrencyCode(Import634Row ds, Import634Row nextRow)
            {
                var dsDot = $"{ds.Number}.1";
                var nextDot = nextRow?.Number;
                var dsDash = $"{ds.Number},1";
                var nextDash = nextRow?.Number;
                var code = _currenciesCache.GetCodeByName(ds.CurrencyName);
                if (code.IsNone() && (dsDot == nextDot || dsDash == nextDash) &&
                    !ds.NoCurrency)
                {
                    var nextToken = nextRow.CurrencyName;
                    foreach (var item in _searchTokens)
                    {
                        // Example: a next-row name "... В Т.Ч. 810/XYZ ..." matches the first
                        // marker, and "XYZ" is looked up as a letter code or an ISO number. Fewer
                        // than three characters after the marker make Substring throw.
                        var idx = nextToken.IndexOf(item, StringComparison.InvariantCulture);
                        if (idx >= 0)
                        {
                            var code3 = nextToken.Substring(idx + item.Length, 3);
                            // A marker whose code is not on the date's currency list does not end
                            // the search; the next marker is tried.
                            var currencyCode = currencies.FirstOrDefault(v => v.code == code3 || v.iso_number?.ToString() == code3);
                            if (currencyCode == null)
                                continue;
                            code = currencyCode.code;
                            break;
                        }
                    }
                }

                return code;
            }

            // Colours the second cell of the source row orange and adds a note. hasErrors makes
            // the whole import report Error.
            void MarkErrCell(int rowInd)
            {
                // rowInd is the loop's 1-based rowIndex, used as a row number within the source
                // table range.
                var errCell = table.Range.Rows[rowInd].Cells[2];
                errCell.Interior.Color = XlRgbColor.rgbOrange;
                errCell.SetComment("Валюта не распознана - проверьте написание в соответствии с ОКВ/ККВ");
                hasErrors = true;
            }

            bool hasMetalsExceptGold = source.HasMetalsExceptGold();
            var book = bookMain.GetPortfolio();
            // The question is asked only when silver, platinum or palladium rows exist. Answering
            // No sets ignoreMetals, and the portfolio sheet is then left untouched.
            bool ignoreMetals = hasMetalsExceptGold && !Ask($"Внимание! В ф.634 присутствуют позиции по драгоценным металлам.\rИмпортировать на лист {book.Name} для расчета товарного риска срочную и опционную позиции по драгметаллам из ф.634 или игнорировать и брать из Запроса ЦБ РФ?\rДа - импортировать, Нет - игнорировать");
            // The property is set whenever metals are not ignored, including files that have no
            // metal rows at all.
            if (!ignoreMetals)
                bookMain.SetCustomProperty(Import634MetalsPropertyName, "1");

            // Existing metal rows are offered for removal only if metals are being imported and
            // column A of the portfolio already holds a metal code.
            bool removeMetals = !ignoreMetals && book.HasMetals() && Ask("Удалить существующие позиции по драгоценным металлам на листе Состав портфеля?");
            // True only when non-gold metals exist, they are being imported, and the user answers
            // No. The flag is passed to MetalPosition.Calculate.
            bool importMetalsTotalOnly = hasMetalsExceptGold && !ignoreMetals &&
                                             !Ask("Импортировать только итоговую позицию или раздельно импортировать \"+\" и \"-\" позиции из категорий балансовая, спот, срочная, опционная, по гарантиям?\rДа - итоговую, Нет - раздельные");

            // rowIndex stays one ahead of the zero-based source index. Every branch that continues
            // advances it, so ElementAtOrDefault(rowIndex) gives the following row, or null after
            // the last one.
            int rowIndex = 1;
            foreach (var row in source)
            {
                // Rows with no currency and total rows are skipped, unless they are the own-funds
                // or capital row.
                if (row.NoCurrency || row.IsTotalRow)
                {
                    if (!row.IsOwnFundsRow && !row.IsCapitalRow)
                    {
                        rowIndex++;
                        continue;
                    }
                }

                var next = source.ElementAtOrDefault(rowIndex);

                // The capital row comes from Balance, then Spot, then the first numeric cell after
                // column 3. The loop ends here, and later rows are ignored.
                if (row.IsCapitalRow)
                {
                    capitalRange.Value = FindCapital(row, rowIndex, table.Range, 3);
                    break;
                }

                if (row.IsOwnFundsRow)
                {
                    // When the next row is the "constitutes" row, its figures are preferred, and
                    // the scan starts after column 4.
                    var capital = next?.IsConstitutesRow == true
                        ? FindCapital(next, rowIndex + 1, table.Range, 4)
                        : FindCapital(row, rowIndex, table.Range, 4);
                    // If no figure is found, capital is taken from the row number text through
                    // OwnFundsFromNumber, and the user then confirms or corrects it.
                    if (capital == 0)
                        capital = row.OwnFundsFromNumber();
                    capitalRange.Value = ConfirmCapital(capital);
                    break;
                }

                if (row.NoPositions)
                {
                    rowIndex++;
                    continue;
                }

                // The first metal in _metals order whose name appears in the row's currency name
                // wins, using a case-sensitive substring match.
                var metalName = _metals.FirstOrDefault(m => row.CurrencyName.Contains(m));
                if (metalName != null)
                {
                    metalPositions[metalName].Calculate(row, importMetalsTotalOnly);
                    rowIndex++;
                    continue;
                }

                var currency = GetCurrencyCode(row, next);

                if (currency.IsNone())
                {
                    // Passes the current row number to MarkErrCell, then advances rowIndex for the
                    // next iteration.
                    MarkErrCell(rowIndex++);
                    continue;
                }

                // Rows with no position value are skipped silently and are not marked as errors.
                var val = row.PositionValue;
                if (val.HasValue)
                    consolidated.SetCurrencyValue(currency, val, bankIndex, currenciesRange, curRowIndex);
                rowIndex++;
            }

            // Metal totals are written to the report in every mode. Only the portfolio sheet
            // depends on the user's choice.
            consolidated.AddMetals(metalPositions, currenciesRange, curRowIndex.Value);
            if (!ignoreMetals)
                book.PutMetals(metalPositions, removeMetals, dimensionVal, bankName);
            return !hasErrors ? ImportResult.Success : ImportResult.Error;
        }


        /// <summary>
        /// Uses the sheet function MATCH to find each metal code in column A. Any position above
        /// zero counts as a metal already present.
        /// </summary>
        private static bool HasMetals(this Worksheet portfolio)
        {
            var codesRange = portfolio.Range("A:A");
            var application = portfolio.GetWorkbook().Application;

            return _metalCodes.Select(m => application.RunFunction(func => func.Match(m, codesRange, 0), 0))
                       .Any(pos => pos > 0);
        }

        /// <summary>
        /// Zeros the row two below the Валюты range, from the column after its first column to the
        /// range's last column.
        /// </summary>
        private static void ClearFundingRates(this Worksheet consolidated)
        {
            Range fundingRange = consolidated.Range(CurrenciesRangeName);
            int lastColumn = fundingRange.LastColumn();
            var startCell = consolidated.Cells[fundingRange.Row + 2, fundingRange.Column + 1];
            var endCell = consolidated.Cells[fundingRange.Row + 2, lastColumn];
            consolidated.Range(startCell, endCell).Value = 0;
        }

        /// <summary>
        /// Writes one currency value into the report row. An unknown currency first gets a new
        /// column, through AddCurrency on the single sheet or AddCurrencyMulti on the multi sheet.
        /// </summary>
        private static void SetCurrencyValue(this Worksheet consolidated, string сurrencyCode, decimal? value, int? bankIndex, Range currenciesRange, int? curRowIndex)
        {
            var position = consolidated.GetWorkbook().Application.RunFunction(func => func.Match(сurrencyCode, currenciesRange, 0), 0);

            if (position != 0)
            {
                // MATCH gives a 1-based position inside currenciesRange, which is converted to a
                // sheet column. Example: a range starting at column D (4) with match 3 gives
                // column 6. For a whole-row range the position already equals the column.
                position += currenciesRange.Column - 1;
            }
            else
            {
                position = bankIndex == null ? consolidated.AddCurrency(сurrencyCode) : consolidated.AddCurrencyMulti(сurrencyCode);
            }

            consolidated.Cells[curRowIndex, position].Value = value;
        }

        /// <summary>
        /// True only for a Yes answer; any other dialog result counts as No.
        /// </summary>
        private static bool Ask(string msg)
        {
            return MessageBox.AskYesNo(msg, TitleMessage) == DialogResult.Yes;
        }

        /// <summary>
        /// Gold does not count. Only rows marked as having a currency are checked.
        /// </summary>
        private static bool HasMetalsExceptGold(this IEnumerable<Import634Row> data)
        {
            return data.Any(row => 
                row.HasCurrency && _metals.Where(m => m != GoldName).Any(m => row.CurrencyName.Contains(m)));
        }

        /// <summary>
        /// Writes each metal's TotalThousandRub into its code column on the report row. Metals with
        /// a zero total are skipped, and a code with no header column is skipped without adding
        /// one.
        /// </summary>
        private static void AddMetals(this Worksheet consolidated, 
            Dictionary<string, MetalPosition> metalPositions, 
            Range currenciesRange, 
            int curRowIndex)
        {
            var application = consolidated.GetWorkbook().Application;
            metalPositions.ForEach(v =>
            {
                MetalPosition metal = v.Value;
                if (metal.Total == 0)
                    return;
                var position = application.RunFunction(func => func.Match(metal.Code, currenciesRange, 0), 0);

                if (position != 0)
                    consolidated.Cells[curRowIndex, position + currenciesRange.Column - 1].Value = metal.TotalThousandRub;
            });
        }

        /// <summary>
        /// Импорт металлов в Состав портфеля.
        /// </summary>
        /// <param name="portfolio">Лист состава портфеля.</param>
        /// <param name="removeMetals">Действие, следует ли удалять существующие метали.</param>
        /// <param name="dimensionVal">размерность</param>
        /// <param name="metalPositions">Словарь с позициями металлов.</param>
        private static void PutMetals(this Worksheet portfolio, 
            Dictionary<string, MetalPosition> metalPositions, 
            bool removeMetals, 
            int dimensionVal,
            string bankName = null)
        {
            // Removes the rows written by an earlier import. Any non-empty cell in the
            // ImportFrom634 column counts as a mark, not only true.
            DeleteMarkedRows(portfolio.Range(ImportedFrom634RangeName));
            var lastRow = portfolio.LastPortfolioRow();
            if (removeMetals)
            {
                var metalCodes = metalPositions.Select(kv => kv.Value.Code).ToList();
                // Walks from the bottom up to row 5 so that deleting a row does not shift rows not
                // yet visited. Rows 1–4 are never deleted.
                for (int i = lastRow; i > 4; i--)
                {
                    if (!metalCodes.Contains<object>(portfolio.Cells[i, 1].Value2))
                    {
                        continue;
                    }

                    // In multi-bank mode only this bank's metal rows are removed. Rows of other
                    // banks, and rows with no bank name, stay.
                    if (bankName != null && !(portfolio.Range(BankNameRange)
                            .Cells[i, 1].Value2 is string str && str == bankName))
                        continue;
                    portfolio.Rows[i].Delete();
                }

                lastRow = portfolio.LastPortfolioRow();
            }

            // Gold never goes to the portfolio sheet. Each other metal adds two rows, long and
            // then short, scaled by the multiplier; for example, 5000 with multiplier 1000 gives
            // 5.
            foreach (var item in metalPositions.Where(m => m.Value.Code != GoldCode))
            {
                lastRow = portfolio.PutMetal(item.Value.Code, item.Value.Long / dimensionVal, lastRow, bankName);
                lastRow = portfolio.PutMetal(item.Value.Code, item.Value.Short / dimensionVal, lastRow, bankName);
            }

            // Formulas are refilled only when the sum of metal totals is positive. Removing
            // FilledFormulasLastRow drops the stored last-filled-row marker.
            if (metalPositions.Sum(pos => pos.Value.Total) > 0)
            {
                portfolio.FillFormulas();
                foreach (CustomProperty customProperty in portfolio.CustomProperties)
                {
                    if (customProperty.Name == FilledFormulasPropertyName)
                        customProperty.Delete();
                }
            }

            // Удалить помеченные
            void DeleteMarkedRows(Range targetRange)
            {
                // Collects every marked cell into one union and deletes their rows in a single
                // call, so row numbers do not shift during the scan.
                Range rangeToDelete = null;
                // The last marked row is found upward from the range's last cell.
                for (int i = 1; i <= targetRange.Cells[targetRange.Cells.Count].LastRowIndex(); i++)
                {
                    var cell = targetRange.Cells[i];
                    if (cell.Value == null)
                    {
                        continue;
                    }

                    rangeToDelete = rangeToDelete == null ? cell : targetRange.Application.Union(rangeToDelete, cell);
                }

                rangeToDelete?.EntireRow.Delete();
            }
        }

        
        /// <summary>
        /// Finds the last used row of column A, starting from the sheet's bottom cell.
        /// </summary>
        private static int LastPortfolioRow(this Worksheet portfolio) => portfolio.Cells[portfolio.Rows.Count, "A"].LastRowIndex();

        /// <summary>
        /// Writes a metal code and a position on the row after lastRow, never above row 5, and
        /// returns that row so calls can chain. The row is flagged in ImportFrom634 so that the
        /// next import deletes it first.
        /// </summary>
        private static int PutMetal(this Worksheet portfolio, string metalName, decimal position, int lastRow, string bankName = null)
        {
            lastRow++;
            if (lastRow < 5)
                lastRow = 5;
            var cell = portfolio.Cells[lastRow, NameColumn];
            SetMetalCell(cell, metalName);
            cell.SetComment(TitleMessage);
            SetMetalCell(portfolio.Cells[lastRow, PositionColumn], position);
            portfolio.Range(ImportedFrom634RangeName)[lastRow].Value = true;
            if (bankName != null)
                portfolio.Range(BankNameRange)[lastRow].Value = bankName;
            return lastRow;
        }

        private static void FillFormulas(this Worksheet portfolio)
        {
            // Quantity uses the variant that also attaches a note saying the filled value is an
            // estimate that the user should replace with actual data.
            SupportExcel.FillFormulasEx(portfolio, "", "Quantity", "Quantity", 4, "Ячейка содержит предполагаемое значение, которое может отличаться от фактического. Для получения точных результатов желательно вручную указать фактические данные.");
            SupportExcel.FillFormulas(portfolio, "", "LiquidityAdjustmentPerc", "LiquidityAdjustmentPerc", 4);
            SupportExcel.FillFormulas(portfolio, "", "AdjustedPosition", "AdjustedPosition", 4);
            SupportExcel.FillFormulas(portfolio, "", "RiskNorm", "TimingGroupFraction15", 4);
            SupportExcel.FillFormulas(portfolio, "", "HasPercentRisk", "CouponYield", 4);
        }

        /// <summary>
        /// Inserts a currency column on the single-bank sheet and returns its sheet column.
        /// Example: if the last non-empty header cell in the Валюты row is column 20, then offset
        /// is 20 - 4 - 1 = 15.
        /// </summary>
        private static int AddCurrency(this Worksheet consolidated, string currencyCode)
        {
            var fundingRange = consolidated.Range(CurrenciesRangeName);
            var offset = consolidated.Cells[fundingRange.Row, consolidated.Columns.Count].End(XlDirection.xlToLeft).Column - _metals.Length - 1;
            // The insert shifts the old column 15 to the right, taking its format from the left.
            // Column 14 then sits just before the new column.
            consolidated.Columns[offset].Insert(XlDirection.xlToRight, XlInsertFormatOrigin.xlFormatFromLeftOrAbove);
            var source = consolidated.Range(consolidated.Cells[8, offset - 1],
                consolidated.Cells[fundingRange.Row + 2, offset - 1]);
            var destination = consolidated.Range(consolidated.Cells[8, offset - 1], consolidated.Cells[fundingRange.Row + 2, offset]);
            // AutoFill carries column 14's content, from sheet row 8 down to two rows below
            // Валюты, into the new column.
            source.AutoFill(destination, XlAutoFillType.xlFillDefault);
            // Row 10 of the new column is cleared; rows 8 and the Валюты row get the code, which
            // later MATCH calls look up.
            consolidated.Cells[10, offset].ClearContents();
            consolidated.Cells[8, offset].Value = currencyCode;
            consolidated.Cells[fundingRange.Row, offset].Value = currencyCode;
            consolidated.Cells[fundingRange.Row + 1, offset].Value = 0;
            consolidated.Cells[fundingRange.Row + 2, offset].Value = 0;

            return offset;
        }

        /// <summary>
        /// Balance wins over Spot. Only when both are null does the scan of the remaining columns
        /// run.
        /// </summary>
        private static decimal FindCapital(Import634Row row, int rowNumber, Range sourceRange, int firstCol)
        {
            return
                row.Balance ??
                row.Spot ??
                GetCapital(rowNumber, sourceRange, firstCol);
        }

        private static decimal ConfirmCapital(decimal capital)
        {
            var msgBox = Container.Resolve<IQueryValueMsgBox>();
            msgBox.TextMessage = "Подтвердите СК или введите правильное значение (тыс. руб.):";
            msgBox.Value = capital;
            msgBox.Title = TitleMessage;
            msgBox.ValueTypeName = typeof(decimal).Name;
            // Cancelling the dialog returns 0, and that 0 is written as the capital.
            return msgBox.ShowDialog() == DialogResult.OK ? (decimal)msgBox.Value : 0;
        }

        /// <summary>
        /// Returns the first cell, from column firstCol + 1 to 18, that parses as a decimal, or 0
        /// if none does. Example: firstCol 3 scans columns 4–18.
        /// </summary>
        private static decimal GetCapital(int rowNumber, Range sourceRange, int firstCol)
        {
            for (int col = firstCol + 1; col < ColumnsInSource; col++)
            {
                if (BaseParamsParser.TryParse<decimal>(sourceRange.Cells[rowNumber, col].Value, out decimal val))
                    return val;
            }

            return 0;
        }

        private static DateTime? GetCalcDate(this Workbook book511)
        {
            // The calculation date comes from the дата_рр range on the Group sheet; a value that
            // does not parse as a date gives null.
            if (BaseParamsParser.TryParse<DateTime>(book511.GetWorksheetByCodeName(GroupSheetCodeName).Range(CalcDateRangeName).Value, out DateTime res))
                return res;
            Logger.Warn("Не определена дата расчета");
            return null;
        }

        private static Worksheet GetPortfolio(this Workbook book511) => 
            book511.GetWorksheetByCodeName(PortfolioSheetCodeName);

        /// <summary>
        /// Открытие диалога открытия файла
        /// </summary>
        public static string SelectFile()
        {
            string GetOpenFileDialog()
            {
                var openDlg = new OpenFileDlg
                {
                    Filter = @"Файлы Excel (*.xls*)|*.xls*|Все файлы(*.*)|*.*",
                    Title = @"Выберите файл для импорта",
                    Multiselect = false
                };
                // Only Cancel yields null; any other dialog result returns the chosen name.
                return (openDlg.ShowDialog() == DialogResult.Cancel) ? null : openDlg.FileName;
            }

            var fileName = GetOpenFileDialog();
            if (!fileName.IsNone())
                return fileName;
            // An empty name is treated the same as a cancel.
            Logger.Info("Выбор файла отменен пользователем");
            return null;
        }

        /// <summary>
        /// Получение книги по имени файла
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        /// <returns>Книга.</returns>
        private static (Workbook, bool) GetWorkbook(this Application app, string fileName)
        {
            if (fileName.IsNone())
            {
                Logger.Error("Имя файла не указано");
                return (null, false);
            }

            // A missing file is logged and returns a null workbook, which makes both import paths
            // stop.
            if (!File.Exists(fileName))
            {
                Logger.Error("Файл не найден: " + fileName);
                return (null, false);
            }

            bool openedHere = false;
            var fileInfo = new FileInfo(fileName);
            // An already open workbook is reused when its name matches the file name without its
            // folder.
            var workbook = app.Workbooks.FirstOrDefault(v => v.Name == fileInfo.Name);
            if (workbook == null)
            {
                // If opening reports an error, it is logged, and the flag stays false, so the
                // caller never closes that book.
                workbook = app.OpenWorkbook(fileName, out string error);
                if (error.IsNone())
                    openedHere = true;
                else
                    Logger.Error("Выбранный файл не удалось открыть из-за ошибки: " + error);
            }

            // The flag tells the caller whether it owns the workbook and may close it.
            return (workbook, openedHere);
        }

        /// <summary>
        /// Метод CreateMetalPositions используется для создания и инициализации словаря 
        /// с информацией о драгоценных металлах.
        /// </summary>
        /// <returns> Словарь, содержащий названия металлов и соответствующие им позиции</returns>
        private static Dictionary<string, MetalPosition> CreateMetalPositions() =>
            _metals.Zip(_metalCodes, (name, code) => new MetalPosition { Name = name, Code = code })
                .ToDictionary(key => key.Name);

        /// <summary>
        /// Marks imported portfolio cells with a solid light-blue fill.
        /// </summary>
        private static void SetMetalCell(Range cell, object value)
        {
            cell.Value = value;
            cell.Interior.Pattern = XlPattern.xlPatternSolid;
            cell.Interior.Color = XlRgbColor.rgbPowderBlue;
        }
    }
}
