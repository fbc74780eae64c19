/*
 * Reads the first worksheet of an Excel workbook laid out as a financial statement and turns each
 * period column into one MsfoReport. ImportReports first reads the company identifiers by their
 * labels and finds the label cell of every line item. It then finds the first period header and
 * walks the headers to the right, reading each item from its label's row at that period's column.
 * The identifiers are read once and shared by every report, and each column's multiplier is mapped
 * to a MoneyUnit by GetMoneyUnit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using BridaZo.FinancialReportsConverter.Enums;
using BridaZo.FinancialReportsConverter.Exceptions;
using BridaZo.FinancialReportsConverter.Extensions;
using BridaZo.FinancialReportsConverter.Models;

namespace BridaZo.FinancialReportsConverter {
    public static class MsfoExcelParser {
        /// <summary>
        /// Returns one report per period column, ordered left to right; any unreadable period
        /// header, currency or multiplier throws ParseException and no reports are returned.
        /// </summary>
        public static IEnumerable<MsfoReport> ImportReports (FileInfo report) {
            var reports = new List<MsfoReport> ();

            using (var fs = new FileStream (report.FullName, FileMode.Open, FileAccess.Read)) {
                var wb = WorkbookFactory.Create (fs, ImportOption.TextOnly);
                // Only the first sheet is searched; labels on other sheets are ignored.
                var sheet = wb.GetSheetAt (0);

                var companyDetailsHeaderCell = sheet.FindStringCell ("Информация о компании");

                var innValue = sheet.ParseLabeledValue ("ИНН");
                // An INN that is absent or fails validation becomes null instead of stopping the
                // import.
                var inn = innValue != null && Inn.IsValid (innValue) ? new Inn (innValue) : null;

                // Two label spellings are tried in order, and the first value found is used.
                var ogrnValue = sheet.TryParseLabeledValue ("ОГРН") ?? sheet.TryParseLabeledValue ("ОРГН");
                var ogrn = Ogrn.IsValid (ogrnValue) ? new Ogrn (ogrnValue) : null;

                var okpo = sheet.ParseLabeledValue ("ОКПО") ?? string.Empty;

                var reportDataHeaderCell = sheet.FindStringCell ("Report data");

                var multiplierRowCell = reportDataHeaderCell.FindStringCellInColumnBelow ("Multiplier");
                // Starting at the Multiplier label, the first cell to its right that is numeric
                // and above zero marks the first period column; the nearest non-empty string cell
                // above it in that column is taken as that period's header.
                var allPeriodsCell = multiplierRowCell.FindRighthandCell (cell => cell.CellType == CellType.Numeric && cell.NumericCellValue > 0).FindCellInColumnAbove (cell => cell != null && cell.CellType == CellType.String && !string.IsNullOrEmpty (cell.StringCellValue));

                // Only the row of each label cell is used later, paired with the current period's
                // column index.
                var currencyRow = sheet.FindStringCell ("Currency");
                var cashAndEquivalenceRow = sheet.FindStringCell ("Cash and equivalents");
                var shortTermInvestmentsRow = sheet.FindStringCell ("Short-term investments");
                var inventoriesRow = sheet.FindStringCell ("Inventories");
                var receivablesRow = sheet.FindStringCell ("Receivables");
                var totalCurrentAssetsRow = sheet.FindStringCell ("Total current assets");
                var fixedAssetsRow = sheet.FindStringCell ("Fixed assets");
                var totalAssetsRow = sheet.FindStringCell ("Total assets");
                var accountsPayableRow = sheet.FindStringCell ("Accounts payable");
                var shortTermLoansRow = sheet.FindStringCell ("Short-term loans");
                var shortTermLiabilitiesRow = sheet.FindStringCell ("Total short-term liabilities");
                var longTermLoansRow = sheet.FindStringCell ("Long-term loans");
                var totalLiabilitiesRow = sheet.FindStringCell ("Total liabilities");
                var sharesholderEquityRow = sheet.FindStringCell ("Shareholders' equity");
                var revenueRow = sheet.FindStringCell ("Revenue");
                var interestExpensesRow = sheet.FindStringCell ("Interest expenses");
                var managementExpensesRow = sheet.FindStringCell ("Management expenses");
                var operatingExpensesRow = sheet.FindStringCell ("Operating expenses");
                var taxExpensesRow = sheet.FindStringCell ("Tax expenses");
                var netIncomeRow = sheet.FindStringCell ("Net income");

                var currentPeriod = allPeriodsCell;
                while (currentPeriod != null) {
                    var period = QuarterPeriod.Parse (currentPeriod.StringCellValue);
                    if (period == null)
                        throw new ParseException ($"Could not parse period at cell {currentPeriod.Address}");

                    // This reads the cell in the label's row at the current period's column; a
                    // missing cell gives a null double?, which Convert.ToDecimal turns into 0
                    // rather than failing.
                    decimal Decimal (ICell cell) => Convert.ToDecimal (cell.Row.GetCell (currentPeriod.ColumnIndex)?.NumericCellValue);

                    var currency = currencyRow.Row.GetCell (currentPeriod.ColumnIndex)?.StringCellValue;
                    // An empty currency in any column aborts the whole import, not just that
                    // period.
                    if (string.IsNullOrEmpty (currency))
                        throw new ParseException ($"Could not parse Currency code from row index {currencyRow.RowIndex} and column index {currentPeriod.ColumnIndex}.");

                    var multiplierCell = multiplierRowCell.Row.GetCell (currentPeriod.ColumnIndex);
                    if (multiplierCell == null)
                        throw new ParseException ($"Could not parse Unit of measure from row index {multiplierRowCell.RowIndex} and column index {currentPeriod.ColumnIndex}.");

                    // The multiplier is rounded to an int and then mapped, so a cell holding
                    // 1000000 gives MoneyUnit.Million, while a value such as 1 makes GetMoneyUnit
                    // throw.
                    var r = new MsfoReport (ogrn, inn, period, GetMoneyUnit (Convert.ToInt32 (multiplierCell.NumericCellValue)), currency) {
                        CashEquivalents = Decimal (cashAndEquivalenceRow),
                            ShortTermInvestments = Decimal (shortTermInvestmentsRow),
                            Inventories = Decimal (inventoriesRow),
                            Receivables = Decimal (receivablesRow),
                            TotalCurrentAssets = Decimal (totalCurrentAssetsRow),
                            FixedAssets = Decimal (fixedAssetsRow),
                            TotalAssets = Decimal (totalAssetsRow),
                            AccountsPayable = Decimal (accountsPayableRow),
                            ShortTermLoans = Decimal (shortTermLoansRow),
                            TotalShortTermLiabilities = Decimal (shortTermLiabilitiesRow),
                            LongTermLoans = Decimal (longTermLoansRow),
                            TotalLiabilities = Decimal (totalLiabilitiesRow),
                            SharesholderEquity = Decimal (sharesholderEquityRow),
                            Revenue = Decimal (revenueRow),
                            NetIncome = Decimal (netIncomeRow),
                            InterestExpenses = Decimal (interestExpensesRow),
                            TaxExpenses = Decimal (taxExpensesRow),
                            OperatingExpenses = Decimal (operatingExpensesRow),
                            ManagementExpenses = Decimal (managementExpensesRow),
                    };

                    reports.Add (r);

                    // The next non-empty string cell to the right becomes the next period header;
                    // a null result ends the loop, so there are no gaps between period headers.
                    currentPeriod = currentPeriod.TryFindRighthandStringCell (value => !string.IsNullOrEmpty (value));
                }

                // The list is fully built before the using block disposes the stream, so callers
                // never depend on the closed workbook.
                return reports;
            }
        }

        /// <summary>
        /// Only multipliers of exactly 1000, 1000000 and 1000000000 are accepted; any other value,
        /// including 1, throws ArgumentException.
        /// </summary>
        static MoneyUnit GetMoneyUnit (int multiplier) {
            switch (multiplier) {
            case 1000:
                return MoneyUnit.Thousand;
            case 1000000:
                return MoneyUnit.Million;
            case 1000000000:
                return MoneyUnit.Billion;
            default:
                throw new ArgumentException (nameof (multiplier));
            }
        }
    }
}
