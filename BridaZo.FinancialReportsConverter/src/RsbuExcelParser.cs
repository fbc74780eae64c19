/*
 * Reads a Russian accounting report split across four single-sheet Excel workbooks, two balance
 * pages and two financial-results pages, and turns it into a SparkAccountingReport. Each workbook
 * is opened with NPOI, only its first sheet is read, and labels and table headers are found by
 * their Russian text. ImportReport parses the balance pages first, which supply the company
 * details, the reporting period and form 1, then adds the financial-results pages as form 2 to
 * that same period. ReadTable does the table work for all four pages: it locates the header
 * columns, then looks up each code down the code column and reads one number per period column.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;
using BridaZo.FinancialReportsConverter.Enums;
using BridaZo.FinancialReportsConverter.Exceptions;
using BridaZo.FinancialReportsConverter.Extensions;
using BridaZo.SparkReader.Models;

namespace BridaZo.FinancialReportsConverter
{
    public static class RsbuExcelParser
    {
        /// <summary>
        /// Classifies a workbook by header text on its first sheet. Checks run in order and the
        /// first match wins.
        /// </summary>
        public static FileType GetRsbuFileType(FileInfo file)
        {
            using (var fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                var xssfWorkbook = WorkbookFactory.Create(fs, ImportOption.TextOnly);
                var sheet = xssfWorkbook.GetSheetAt(0);

                // The balance title is tried before the page-2 form marker, so a second page that
                // also carries that title is classified as BalanceSheet1.
                if (sheet.TryFindStringCell("Бухгалтерский баланс") != null)
                    return FileType.BalanceSheet1;

                if (sheet.TryFindStringCell("Форма 0710001 с.2") != null)
                    return FileType.BalanceSheet2;

                if (sheet.TryFindStringCell("Отчет о финансовых результатах") != null)
                    return FileType.FinancialResults2Sheet1;

                if (sheet.TryFindStringCell("Форма 0710002 с.2") != null)
                    return FileType.FinancialResults2Sheet2;

                return FileType.Unknown;
            }
        }

        /// <summary>
        /// Needs all four files; a missing label or header column in any of them throws
        /// CellNotFoundException or UnexpectedValueException, and no partial report is returned.
        /// </summary>
        public static SparkAccountingReport ImportReport(FileInfo firstBalanceSheet,
                                                         FileInfo secondBalanceSheet,
                                                         FileInfo firstFinancialResultSheet,
                                                         FileInfo secondFinancialResultSheet)
        {
            var (reportBase, period) = ParseBalance(firstBalanceSheet, secondBalanceSheet);

            // The financial-results pages' own company details are discarded, so INN, OKPO and
            // name come only from the balance sheet and are never compared with them.
            var (form, _) = ParseFinancialResult(firstFinancialResultSheet, secondFinancialResultSheet);

            // The period ends up holding form 1, with both balance pages, followed by form 2.
            period.Forms.Add(form);

            return new SparkAccountingReport
                   {
                       INN          = reportBase.INN,
                       OGRN         = reportBase.OGRN,
                       OKPO         = reportBase.OKPO,
                       EGRPOIncluded = reportBase.EGRPOIncluded,
                       ShortName    = reportBase.ShortName,
                       SparkID      = reportBase.SparkID,
                       Period       = period
                   };
        }

        private static (Form, ReportBase) ParseFinancialResult(FileInfo firstFinancialResultSheet,
                                                                    FileInfo secondFinancialResultSheet)
        {
            var (firstForm, reportBase) = ParseFirstFinancialResultSheet(firstFinancialResultSheet);
            var values        = ParseSecondFinancialResultSheet(secondFinancialResultSheet);

            // The first page's values come first in the list, then the second page's, each in the
            // order of its code list.
            firstForm.Values.AddRange(values);

            return (firstForm, reportBase);
        }

        private static (ReportBase, AccReportPeriod) ParseBalance(FileInfo firstBalanceSheet, FileInfo secondBalanceSheet)
        {
            var (reportBase, period) = ParseFirstBalanceSheet(firstBalanceSheet);

            var values       = ParseSecondBalanceSheet(secondBalanceSheet);

            // First() is the form 1 built by ParseFirstBalanceSheet, its only form at this point;
            // the second page's values are appended to it rather than forming a separate form.
            period.Forms.First().Values.AddRange(values);

            return (reportBase, period);
        }

        private static (ReportBase, AccReportPeriod) ParseFirstBalanceSheet(FileInfo firstSheet)
        {
            using (var fs = new FileStream(firstSheet.FullName, FileMode.Open, FileAccess.Read))
            {
                var xssfWorkbook = WorkbookFactory.Create(fs, ImportOption.TextOnly);
                var sheet = xssfWorkbook.GetSheetAt(0);

                // A missing lowercase 'на ... г.' line under the title stops the import with
                // CellNotFoundException.
                var periodCell
                    = sheet.FindStringCell("Бухгалтерский баланс")
                           .FindStringCellBelow(header => header.StartsWith("на ") && header.EndsWith(" г."));

                if (periodCell == null)
                {
                    throw new CellNotFoundException("Could not find period cell.");
                }

                var periodString = periodCell.StringCellValue;

                // The reporting period is built from this date: DateEnd is the date itself and
                // DateBegin is its StartOfYear, both written as yyyy-MM-dd.
                var dateEnd = ParseDateEnd(sheet);

                // INN and organisation name must be non-empty strings, while a missing OKPO
                // becomes an empty string.
                var innString = sheet.ParseLabeledValue("ИНН", value => !string.IsNullOrEmpty(value));
                var okpo      = sheet.ParseLabeledValue("по ОКПО") ?? string.Empty;

                var orgName = sheet.ParseLabeledValue("Организация", value => !string.IsNullOrEmpty(value));

                var unitOfMeasure = ParseUnitOfMeasure(sheet);

                // Balance columns are headed 'На ... г.' with a capital letter, and the
                // case-sensitive StartsWith keeps them apart from the lowercase period line.
                var values = sheet.ReadTable(RsbuCodes.BalanceFirstSheetCodes,
                                             header => header.StartsWith("На ") && header.EndsWith(" г."));

                // ToList reads the lazy table while the workbook is still open and fixes the
                // values in the form.
                var form = new Form
                           {
                               ID     = "1",
                               Power  = unitOfMeasure,
                               Values = values.ToList()
                           };

                // OGRN, SparkID and EGRPOIncluded are left empty because the sheet gives only INN,
                // OKPO and name.
                var reportBase = new ReportBase
                                 {
                                     INN           = innString,
                                     OGRN          = "",
                                     OKPO          = okpo,
                                     ShortName     = orgName,
                                     SparkID       = "",
                                     EGRPOIncluded = ""
                                 };


                var accReportPeriod
                    = new AccReportPeriod
                      {
                          DateBegin  = $"{dateEnd.StartOfYear():yyyy-MM-dd}",
                          DateEnd    = $"{dateEnd:yyyy-MM-dd}",
                          PeriodName = dateEnd.ToRsbuPeriod(),
                          Forms      = new List<Form> { form }
                      };

                return (reportBase, accReportPeriod);
            }
        }

        /// <summary>
        /// Reads the first three non-empty string cells to the right of the date label as day,
        /// month and year, each searched from the one before; cells "31", "12" and a year string
        /// give the 31st of December of that year. Non-numeric text makes int.Parse throw
        /// FormatException, and an impossible date such as day 31 in month 2 makes the DateTime
        /// constructor throw.
        /// </summary>
        private static DateTime ParseDateEnd(ISheet sheet)
        {
            var dateLabel = sheet
                            .FindStringCell(value => value == "Дата (число, месяц, год)");

            if (dateLabel == null)
            {
                throw new CellNotFoundException("Could not find date label cell.");
            }

            var day = dateLabel.TryFindRighthandStringCell(value => !string.IsNullOrEmpty(value));

            if (day == null)
            {
                throw new CellNotFoundException("Could not find day value cell.");
            }

            var dayValue = day.StringCellValue;

            var month = day.TryFindRighthandStringCell(value => !string.IsNullOrEmpty(value));

            if (month == null)
            {
                throw new CellNotFoundException("Could not find month value cell.");
            }

            var monthValue = month.StringCellValue;

            var year = month.TryFindRighthandStringCell(value => !string.IsNullOrEmpty(value));

            if (year == null)
            {
                throw new CellNotFoundException("Could not find year value cell.");
            }

            return new DateTime(int.Parse(year.StringCellValue),
                                int.Parse(monthValue),
                                int.Parse(dayValue));
        }

        /// <summary>
        /// Only text containing 'тыс. руб' is accepted, returned as the multiplier 1000 that
        /// becomes Form.Power; any other unit throws UnexpectedValueException.
        /// </summary>
        private static int ParseUnitOfMeasure(ISheet sheet)
        {
            var unitOfMeasureLabel = sheet
                                     .FindStringCell(value => value == "Единица измерения:");

            if (unitOfMeasureLabel == null)
            {
                throw new CellNotFoundException("Could not find unit of measure cell.");
            }

            var unitOfMeasureCell = unitOfMeasureLabel
                                    .TryFindRighthandStringCell(value => !string.IsNullOrEmpty(value));

            if (unitOfMeasureCell == null)
            {
                throw new CellNotFoundException("Could not find unit of measure value cell.");
            }

            var unitOfMeasureValue = unitOfMeasureCell.StringCellValue;

            if (unitOfMeasureValue.Contains(@"тыс. руб"))
            {
                return 1000;
            }

            throw new UnexpectedValueException($"Unexpected unit of measure {unitOfMeasureValue}.");
        }

        private static IEnumerable<Value> ParseSecondBalanceSheet(FileInfo secondSheet)
        {
            using (var fs = new FileStream(secondSheet.FullName, FileMode.Open, FileAccess.Read))
            {
                // Unlike the first page's, this and the later pages' opens read the whole workbook; All also undoes
                // the TextOnly that NPOI keeps for every later open, which would leave a styled .xlsx unreadable.
                var xssfWorkbook = WorkbookFactory.Create(fs, ImportOption.All);
                var sheet = xssfWorkbook.GetSheetAt(0);
                // The sequence is lazy, so the table is read only when ParseBalance appends it,
                // after this using block has closed the stream.
                return sheet.ReadTable(RsbuCodes.BalanceSecondSheetCodes, IsOnDateHeader);
            }
        }

        /// <summary>
        /// Requires the financial-results title and otherwise reads like the first balance page,
        /// except that it reads no date and gives no period of its own, and its columns are headed
        /// 'За ... г.'.
        /// </summary>
        private static (Form, ReportBase) ParseFirstFinancialResultSheet(FileInfo firstFinancialResultSheet)
        {
            using (var fs = new FileStream(firstFinancialResultSheet.FullName, FileMode.Open, FileAccess.Read))
            {
                var xssfWorkbook = WorkbookFactory.Create(fs, ImportOption.All);
                var sheet = xssfWorkbook.GetSheetAt(0);

                if (sheet.TryFindStringCell("Отчет о финансовых результатах") == null)
                {
                    throw new CellNotFoundException("Could not find Form 2 report header.");
                }

                var innString = sheet.ParseLabeledValue("ИНН", value => !string.IsNullOrEmpty(value));
                var okpo      = sheet.ParseLabeledValue("по ОКПО") ?? string.Empty;

                var orgName = sheet.ParseLabeledValue("Организация", value => !string.IsNullOrEmpty(value));

                var unitOfMeasure = ParseUnitOfMeasure(sheet);

                var values = sheet.ReadTable(RsbuCodes.FinancialResultFirstSheetCodes,
                                             header => header.StartsWith("За ") && header.EndsWith(" г."));
                var form = new Form
                           {
                               ID     = "2",
                               Power  = unitOfMeasure,
                               Values = values.ToList()
                           };

                var reportBase = new ReportBase
                                 {
                                     INN           = innString,
                                     ShortName     = orgName,
                                     OKPO          = okpo,
                                     SparkID       = null,
                                     OGRN          = "",
                                     EGRPOIncluded = ""
                                 };

                return (form, reportBase);
            }
        }

        private static IEnumerable<Value> ParseSecondFinancialResultSheet(FileInfo secondFinancialResultSheet)
        {
            using (var fs = new FileStream(secondFinancialResultSheet.FullName, FileMode.Open, FileAccess.Read))
            {
                var xssfWorkbook = WorkbookFactory.Create(fs, ImportOption.All);
                var sheet = xssfWorkbook.GetSheetAt(0);
                // Lazy like the second balance page; it is read when ParseFinancialResult appends
                // it.
                return sheet.ReadTable(RsbuCodes.FinancialResultSecondSheetCodes,
                                       header => header.StartsWith("За ") && header.EndsWith(" г."));
            }
        }

        /// <summary>
        /// Same test as the column filter in ParseFirstBalanceSheet, and case-sensitive, so a
        /// lowercase 'на ... г.' does not pass.
        /// </summary>
        private static bool IsOnDateHeader(string value)
        {
            return value.StartsWith("На ") && value.EndsWith(" г.");
        }

        /// <summary>
        /// Finds the 'Наименование показателя' cell, then a 'Код' cell in the same row to its
        /// right, then the first matching period header right of that as the current period, the
        /// next as the previous period, and an optional third as the one before. These lookups run
        /// at once and throw if any of the first four is absent, while the per-code work waits
        /// until the result is enumerated.
        /// </summary>
        private static IEnumerable<Value> ReadTable(this ISheet sheet,
                                                    IEnumerable<string> codes,
                                                    Func<string, bool> isPeriodColumn)
        {
            var nameColumn = sheet.TryFindStringCell("Наименование показателя");

            if (nameColumn == null)
            {
                throw new CellNotFoundException("Could not find column 'Наименование показателя'.");
            }

            var header = nameColumn.Row;

            var codeColumn
                = header
                   .TryFindCell("Код", nameColumn.ColumnIndex + 1);

            if (codeColumn == null)
            {
                throw new CellNotFoundException("Could not find Code column.");
            }

            var thisPeriodColumn = codeColumn.TryFindRighthandStringCell(isPeriodColumn);

            if (thisPeriodColumn == null)
            {
                throw new CellNotFoundException($"Could not find current period cell to the right of cell {codeColumn.Address}.");
            }

            var previousPeriodColumn = thisPeriodColumn.TryFindRighthandStringCell(isPeriodColumn);

            if (previousPeriodColumn == null)
            {
                throw new CellNotFoundException("Could not find previous period column.");
            }

            // The third column is optional, so a page with only two period columns yields two
            // values per code.
            var beforePreviousPeriodColumn = previousPeriodColumn.TryFindRighthandStringCell(isPeriodColumn);

            // For one code, yields one value per period column, or nothing when the code is not
            // found from the current search position; codes missing from a page are skipped
            // without error.
            IEnumerable<Value> ValuesFor(string code)
            {
                var codeBelow = codeColumn.TryFindStringCellInColumnBelow(code);

                if (codeBelow == null)
                {
                    yield break;
                }

                Value ValueFor(RsbuPeriod period, int columnIndex)
                {
                    // Only a numeric cell exactly in the period's column counts. An empty or text
                    // cell leaves value null, and Convert.ToDecimal of null gives 0, so a blank
                    // amount is read as 0 rather than missing.
                    var value = codeBelow.TryFindRighthandCell(cell => cell.CellType == CellType.Numeric && cell.ColumnIndex == columnIndex);

                    // The row's label is a non-empty string cell to the left of the code; line
                    // breaks in it become spaces, so 'Итого\nактивов' turns into 'Итого активов'.
                    var nameCell = codeBelow.FindLefthandStringCell(stringValue => !string.IsNullOrEmpty(stringValue));

                    if (nameCell == null)
                    {
                        throw new CellNotFoundException($"Could not find current period cell to the right of cell {codeColumn.Address}.");
                    }

                    return new Value
                           {
                               Code   = code,
                               Name   = nameCell.StringCellValue.Replace("\r\n", " ").Replace("\n", " ").Replace("\r", " "),
                               Column = (int)period,
                               Val    = Convert.ToDecimal(value?.NumericCellValue)
                           };
                }

                yield return ValueFor(RsbuPeriod.Current, thisPeriodColumn.ColumnIndex);

                if (previousPeriodColumn != null)
                {
                    yield return ValueFor(RsbuPeriod.Previous, previousPeriodColumn.ColumnIndex);
                }

                if (beforePreviousPeriodColumn != null)
                {
                    yield return ValueFor(RsbuPeriod.BeforePrevious,
                                          beforePreviousPeriodColumn.ColumnIndex);
                }

                // Moving codeColumn down to the matched cell makes the next code's search start
                // here, so codes must be listed in sheet order. This line runs only once the
                // consumer has taken every value for the code, which SelectMany does.
                codeColumn = codeBelow;
            }

            // codeColumn is shared by every enumeration of this sequence, so a second pass does
            // not start again from the header; enumerate it once.
            return codes.SelectMany(code => ValuesFor(code));
        }
    }
}
