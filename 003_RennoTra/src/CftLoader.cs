using Common;
using RennoTra.ElrolorApiSupport;
using RennoTra.Log;
using RennoTra.UI;
using NetOffice.ExcelApi;
using NetOffice.ExcelApi.Enums;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RennoTra
{
    /// <summary>
    /// Загрузка портфеля шаблона 511 из файлов ЦФТ и проверка сделок РЕПО из отчетов ЦФТ по портфелю
    /// </summary>
    internal static class CftLoader
    {
        private static readonly IAddInLogger Logger = Container.Resolve<IAddInLogger>();

        private const string ConsolidatedReportCodeName = "ConsolidatedReport";
        private const string ErrorsSheetName = "Ошибки загрузки ЦФТ";
        private const string ExpirationCaption = "Дата экспирации";
        private const string RepoLimitsTitle = "Проверка лимитов РЕПО";

        /// <summary>
        /// Лист файла ЦФТ: дата на листе и строки данных, в первой колонке - код инструмента
        /// </summary>
        private class CftPage
        {
            public string FileName { get; set; }
            public string SheetName { get; set; }
            public DateTime? Date { get; set; }
            public List<object[]> Rows { get; set; }
        }

        /// <summary>
        /// Each selected file may hold the portfolio page, the PFI page or both, laid out as the
        /// same-named pages of the template. All pages must carry the latest date; their rows then
        /// replace the template's rows from the first data row on.
        /// </summary>
        public static void LoadCftFiles(string portfolioSheetName, int portfolioFirstRow, string pfiSheetName, int pfiFirstRow,
            string dateCell, string dateFormat, string expirationFormat, string outDateAddress, bool putUnknownInstruments, bool showMessages)
        {
            using (var app = ExcelAppExtensions.GetExcel())
            {
                // The dialog returns false when the user cancels.
                if (!(app.GetOpenFilename(RS.CftReportFileTypes, 1, RS.ImportCftPortfolio_Caption, null, true) is Array files))
                    return;

                var book = app.ActiveWorkbook;
                app.StatusBar = RS.LoadCftData;
                try
                {
                    var pages = files.Cast<object>().SelectMany(file => ReadWorkbook(app, file.ToString(), workbook => new[]
                        {
                            ReadPage(workbook, portfolioSheetName, portfolioFirstRow, dateCell, dateFormat),
                            ReadPage(workbook, pfiSheetName, pfiFirstRow, dateCell, dateFormat)
                        }.Where(page => page != null).ToList())).ToList();
                    if (!pages.Any())
                    {
                        Inform($"В выбранных файлах нет листов «{portfolioSheetName}» и «{pfiSheetName}»", showMessages, true);
                        return;
                    }

                    var date = pages.Max(page => page.Date);
                    if (date == null || pages.Any(page => page.Date != date))
                    {
                        pages.ForEach(page => Logger.Warn($"Файл {page.FileName}, лист {page.SheetName}: дата {page.Date:d}"));
                        Inform(RS.ImportCft_DifferentDates, showMessages, true);
                        return;
                    }

                    var errors = new List<object[]>();
                    using (new DisableAutoCalc(() => book.Application))
                    using (new EventsDisabler(() => book.Application))
                    {
                        // A portfolio code is known as a security, a currency or a precious metal; a
                        // PFI code is known when its base asset is found.
                        WriteRows(book, portfolioSheetName, portfolioFirstRow, pages, null, putUnknownInstruments, errors,
                            code => Data.IsInstrumentCode(code) || Data.IsCurrencyCode(code, date) || !Data.GetPreciousMetalCode(code).IsNone());
                        WriteRows(book, pfiSheetName, pfiFirstRow, pages, expirationFormat, putUnknownInstruments, errors,
                            code => !Support511.GetBaseAssetCode(code, date).IsNone());

                        var dateRange = book.GetWorksheetByCodeName(ConsolidatedReportCodeName)?.GetRange(outDateAddress);
                        if (dateRange == null)
                            Logger.Error($"Не найдена ячейка {outDateAddress} для даты расчетов на Сводном отчете");
                        else
                            dateRange.Value = date;

                        if (errors.Any())
                            WriteErrors(book, errors);
                    }

                    Inform(errors.Any() ? string.Format(RS.ImportCft_CompleteWithError, ErrorsSheetName) : RS.ImportCft_Complete, showMessages, errors.Any());
                }
                finally
                {
                    app.StatusBar = false;
                }
            }
        }

        /// <summary>
        /// Проверяет, что количество бумаг, переданных по открытым на дату сделкам прямого РЕПО, не
        /// превышает их количество в портфеле
        /// </summary>
        public static void CheckRepoLimits(string filename, DateTime date, object portfolio) =>
            CheckRepoLimits(new[] { filename }, date, portfolio);

        /// <summary>
        /// The first sheet of each file holds one header row and then one deal a row, its columns in
        /// the order of the RepoPosition properties. A deal found in several reports is counted once.
        /// </summary>
        public static void CheckRepoLimits(string[] filenames, DateTime date, object portfolio)
        {
            var holdings = ReadPortfolio(portfolio);
            List<RepoPosition> positions;
            using (var app = ExcelAppExtensions.GetExcel())
            {
                positions = filenames.SelectMany(file => ReadWorkbook(app, file, workbook =>
                    ((workbook.Worksheets().First().UsedRange.Value as object[,])?.ToModel<RepoPosition>(true) ?? new List<RepoPosition>())
                        .Where(position => !position.Code.IsNone()).ToList())).ToList();
            }

            var exceeded = positions
                .GroupBy(position => position.Code).Select(deal => deal.OrderBy(position => position.ReportDate).First())
                .Where(position => position.RepoType == RepoType.Repo && position.Part1Date <= date && date < position.Part2Date && !position.Isin.IsNone())
                .GroupBy(position => position.Isin.Trim(), StringComparer.OrdinalIgnoreCase)
                .Select(isin => (Isin: isin.Key, Quantity: isin.Sum(position => position.Quantity), Limit: holdings.TryGetValue(isin.Key, out var limit) ? limit : 0))
                .Where(isin => isin.Quantity > isin.Limit)
                .Select(isin => $"{isin.Isin}: в РЕПО {isin.Quantity}, в портфеле {isin.Limit}")
                .ToList();

            if (exceeded.Any())
            {
                Logger.Warn($"Превышены лимиты по сделкам РЕПО на {date:d}: {string.Join("; ", exceeded)}");
                MessageBox.ShowWarning($"Превышены лимиты по сделкам РЕПО на {date:d}:\n{string.Join("\n", exceeded)}", RepoLimitsTitle);
            }
            else
                MessageBox.ShowInfo($"Лимиты по сделкам РЕПО на {date:d} не превышены", RepoLimitsTitle);
        }

        /// <summary>
        /// A .NET dictionary is read as it is; a Scripting.Dictionary of the macro gives its keys
        /// through Keys() and its values through its indexer.
        /// </summary>
        private static Dictionary<string, decimal> ReadPortfolio(object portfolio)
        {
            dynamic source = portfolio;
            var keys = portfolio is IDictionary dictionary ? dictionary.Keys.Cast<object>().ToArray() : (object[])source.Keys();
            return keys.ToDictionary(key => key.ToString().Trim(), key => ((object)source[key]).Parse(0m), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A workbook already open is read in place; one opened here is closed unsaved.
        /// </summary>
        private static List<T> ReadWorkbook<T>(Application app, string fileName, Func<Workbook, List<T>> read)
        {
            var workbook = app.Workbooks.FirstOrDefault(v => v.Name == Path.GetFileName(fileName));
            var openedHere = workbook == null;
            if (openedHere && (workbook = app.OpenWorkbook(fileName, out var error)) == null)
                throw new Exception($"Не удалось открыть файл {fileName}: {error}");

            try
            {
                return read(workbook);
            }
            finally
            {
                if (openedHere)
                    workbook.Close(false);
            }
        }

        private static CftPage ReadPage(Workbook workbook, string sheetName, int firstRow, string dateCell, string dateFormat)
        {
            var sheet = workbook.GetWorksheetByName(sheetName);
            if (sheet == null)
                return null;

            var usedRange = sheet.UsedRange;
            return new CftPage
            {
                FileName = workbook.Name,
                SheetName = sheetName,
                Date = ParseDate(sheet.Range(dateCell).Value, dateFormat),
                Rows = ReadRows(sheet, firstRow, usedRange.Column + usedRange.Columns.Count - 1)
            };
        }

        /// <summary>
        /// Rows from the first data row to the last filled cell of column A; rows without a code are
        /// skipped.
        /// </summary>
        private static List<object[]> ReadRows(Worksheet sheet, int firstRow, int columns)
        {
            var lastRow = sheet.LastRowInColumn("A");
            if (lastRow < firstRow)
                return new List<object[]>();

            var values = sheet.Range(sheet.Cells[firstRow, 1], sheet.Cells[lastRow, columns]).Value;
            // A single cell comes back as a value, not as an array.
            if (!(values is object[,] array))
                return new List<object[]> { new[] { values } };

            return Enumerable.Range(array.GetLowerBound(0), array.GetLength(0))
                .Select(row => Enumerable.Range(array.GetLowerBound(1), array.GetLength(1)).Select(column => array[row, column]).ToArray())
                .Where(row => !(row[0]?.ToString()).IsNone())
                .ToList();
        }

        /// <summary>
        /// Replaces the template's rows with the pages' rows: known instruments first, then the
        /// unknown ones if asked to; every unknown instrument is listed as an error.
        /// </summary>
        private static void WriteRows(Workbook book, string sheetName, int firstRow, List<CftPage> pages, string expirationFormat,
            bool putUnknownInstruments, List<object[]> errors, Func<string, bool> isKnown)
        {
            var sheetPages = pages.Where(page => page.SheetName == sheetName).ToList();
            if (!sheetPages.Any())
                return;

            var sheet = book.GetWorksheetByName(sheetName);
            if (sheet == null)
            {
                errors.Add(new object[] { book.Name, sheetName, null, "Лист не найден в шаблоне" });
                return;
            }

            var rows = sheetPages.SelectMany(page => page.Rows.Select(row => (page.FileName, Row: row, Known: isKnown(row[0].ToString().Trim())))).ToList();
            rows.Where(row => !row.Known).ForEach(row => errors.Add(new object[] { row.FileName, sheetName, row.Row[0], "Инструмент не найден" }));
            var written = rows.Where(row => row.Known).Concat(putUnknownInstruments ? rows.Where(row => !row.Known) : Enumerable.Empty<(string, object[] Row, bool)>())
                .Select(row => row.Row).ToList();

            var width = sheetPages.SelectMany(page => page.Rows).Select(row => row.Length).DefaultIfEmpty(1).Max();
            sheet.Range(sheet.Cells[firstRow, 1], sheet.Cells[Math.Max(firstRow, sheet.LastRowInColumn("A")), width]).ClearContents();
            if (!written.Any())
                return;

            // The expiration dates of the PFI page are text in the given format.
            var expiration = expirationFormat.IsNone() ? null : sheet.UsedRange.Find(ExpirationCaption, null, XlFindLookIn.xlValues, XlLookAt.xlWhole);
            var values = new object[written.Count, width];
            for (var row = 0; row < written.Count; row++)
                for (var column = 0; column < written[row].Length; column++)
                    values[row, column] = expiration != null && expiration.Row < firstRow && expiration.Column == column + 1
                        ? ParseDate(written[row][column], expirationFormat) ?? written[row][column]
                        : written[row][column];
            sheet.Cells[firstRow, 1].Resize(written.Count, width).Value = values;
        }

        private static void WriteErrors(Workbook book, List<object[]> errors)
        {
            var sheet = book.GetWorksheetByName(ErrorsSheetName) ?? book.AddWorksheetWithName(ErrorsSheetName);
            sheet.Cells.ClearContents();
            var values = new object[errors.Count + 1, 4];
            new object[] { "Файл", "Лист", "Код инструмента", "Ошибка" }.ForEach((caption, column) => values[0, column] = caption);
            for (var row = 0; row < errors.Count; row++)
                for (var column = 0; column < 4; column++)
                    values[row + 1, column] = errors[row][column];
            sheet.Cells[1, 1].Resize(errors.Count + 1, 4).Value = values;
        }

        /// <summary>
        /// A date cell may hold a date, a date serial or text in the given format.
        /// </summary>
        private static DateTime? ParseDate(object value, string format)
        {
            if (value is DateTime date)
                return date;
            if (value is double serial)
                return DateTime.FromOADate(serial);
            return DateTime.TryParseExact(value?.ToString().Trim(), format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed)
                ? parsed
                : (DateTime?)null;
        }

        private static void Inform(string message, bool showMessages, bool isWarning)
        {
            if (isWarning)
                Logger.Warn(message);
            else
                Logger.Info(message);

            if (!showMessages)
                return;
            if (isWarning)
                MessageBox.ShowWarning(message, RS.ImportCftPortfolio_Caption);
            else
                MessageBox.ShowInfo(message, RS.ImportCftPortfolio_Caption);
        }
    }
}
