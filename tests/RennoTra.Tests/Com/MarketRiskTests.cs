/*
 * Drives the market-risk COM macros against real workbooks in the fixture's Excel. The tests cover
 * a stress test of a two-position portfolio, adding a currency column to the tables of a
 * multi-bank report, growing that report for a group of banks, importing bank form 634 both from
 * an open book and from a file, and importing clear positions from a CB report. Each test builds
 * its book on the Excel thread, setting the sheet code names and defined names the macros are
 * called against, then reads cells back on the same thread. The currency tests clear the
 * currencies cache after seeding so the macros read the new records.
 */
using System;
using System.Linq;
using NetOffice.ExcelApi;
using RennoTra.Common;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>MarketRisk, the macros of the market-risk template.</summary>
    [Collection(AddinFixture.Collection)]
    public class MarketRiskTests
    {
        private const string Api = "RennoTra.MarketRisk";
        private readonly AddinFixture _addin;

        public MarketRiskTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void StressTestOfThePortfolio()
        {
            Seed(_addin);
            // These endpoints get no records, so the stress test reads empty data from them.
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Risk/MarketRiskData", false);
            _addin.WriteRecords("Info/Fields", false);
            // The one active currency is USD, the nominal currency given below for Isin2.
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 840, code = "USD", activity = 1 });
            _addin.WriteRecords("Dictionary/CommodityCodes", false, new { UserCode = "BRENT", EfirCode = "OIL", PercentRiskType = 0, HasCommodityRisk = true });
            // The risk parameters type 7701 as ГО and 7702 as Акция, the column names under which
            // the results show each position.
            _addin.WriteRecords("BridaZo/SelectRiskParamCache", false,
                new { fintoolId = 7701, fintoolIdList = 7701, @params = new[] { new { param_name = "FINTOOLTYPE", param = "ГО" } } },
                new { fintoolId = 7702, fintoolIdList = 7702, @params = new[] { new { param_name = "FINTOOLTYPE", param = "Акция" } } });
            _addin.WriteRecords("Risk/NominalCurrency", true, new { isin = Isin1, currency = "RUB" }, new { isin = Isin2, currency = "USD" });
            // Duration 5 and convexity 30 are the bond figures used in the worked revaluation
            // below.
            _addin.WriteRecords("Archive/BondYields", false, new { isin = Isin1, duration_n = 5, convexity = 30 });

            // Calc varies only pfiTypes. The portfolio is Isin1 at 1000 and Isin2 at 200, and the
            // single scenario has four shocks: 0.02, 0.03, 0.1 and -0.2.
            object Calc(object pfiTypes) => _addin.CallCom(Api, "CalculateStressTest", new object[,] { { Isin1, 1000.0 }, { Isin2, 200.0 } }, null,
                new object[,] { { "Сценарий", 0.02, 0.03, 0.1, -0.2 } }, Date, "511-П", new object[] { "ГО", "Акция" }, pfiTypes,
                new object[] { "ГО" }, new object[] { "КО" }, new object[] { "Акция" }, new object[] { "Деньги" });
            // A null pfiTypes makes the call throw, with the argument's name in the message,
            // instead of returning a result.
            Assert.Equal("Аргумент \"pfiTypes\" не указан", Assert.Throws<Exception>(() => Calc(null)).Message);
            // Акция is a valid PFI type, so this call returns a full result.
            var result = (IStressTestResult)Calc(new object[] { "Акция" });
            // The state bond: 1000 * (-5 * 0.02 + 0.5 * 30 * 0.02^2) = -94; the share in dollars: 200 * (-0.1 - 0.2) = -60; the totals of the positions.
            Assert.Equal(new object[] { "Сценарий", "-94", "-60" }, result.Revaluation.Rows.Item(0).Values("ScenarioName", "ГО", "Акция"));
            // Totals hold the positions per type: 1000 for ГО and 200 for Акция.
            Assert.Equal(new object[] { "Итоги", "1000", "200" }, result.Totals.Rows.Item(0).Values("ScenarioName", "ГО", "Акция"));
            // No row of the portfolio is marked as a PFI's.
            Assert.Equal(new object[] { "Сценарий", "0" }, result.PfiRevaluation.Rows.Item(0).Values("ScenarioName", "Акция"));
        }

        /// <summary>
        /// AddCurrencyInReport works on three named tables of a sheet whose code name marks it as
        /// the multi-bank report.
        /// </summary>
        [Fact]
        public void AddsACurrencyToTheReportOfSeveralBanks()
        {
            // The three tables of the report: a column per currency, then the four precious metals.
            var sheet = _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                var ws = (Worksheet)book.Worksheets[1];
                var data = ws.UnderlyingObject;
                // CodeName is set by reflection on the underlying COM object.
                data.GetType().GetField("CodeName").SetValue(data, "ConsolidatedReportMulti");
                // The three tables start at rows 1, 5 and 9, each with a header row and two bank
                // rows.
                foreach (var (name, row) in new[] { ("FundingRatesRange", 1), ("CapitalOVP", 5), ("Risks", 9) })
                {
                    ws.Range($"A{row}:F{row + 2}").Value = new object[,]
                    {
                        { "Банк", "USD", "ЗОЛОТО", "СЕРЕБРО", "ПЛАТИНА", "ПАЛЛАДИЙ" }, { "Банк1", 10.0, 1.0, 2.0, 3.0, 4.0 }, { "Банк2", null, 1.0, 2.0, 3.0, 4.0 }
                    };
                    // Банк2's USD cell holds a formula on Банк1's row. After the insert, the new
                    // column C must hold it shifted one column, =C…*2, which shows the column was
                    // filled from the one before it.
                    ws.Range($"B{row + 2}").Formula = $"=B{row + 1}*2";
                    ws.ListObjects.Add(NetOffice.ExcelApi.Enums.XlListObjectSourceType.xlSrcRange, ws.Range($"A{row}:F{row + 2}"), null, NetOffice.ExcelApi.Enums.XlYesNoGuess.xlYes);
                    // Each table gets a defined name covering its header and two rows.
                    book.Names.Add(name, $"=Sheet1!$A${row}:$F${row + 2}");
                }
                return ws;
            });
            // No book is passed; the new book is the active one in Excel when the macro runs.
            _addin.CallCom(Api, "AddCurrencyInReport", "EUR");
            // The new currency goes before the metals, its column filled as the one before it.
            foreach (var row in new[] { 1, 5, 9 })
                Assert.Equal($"Банк USD EUR ЗОЛОТО СЕРЕБРО ПЛАТИНА ПАЛЛАДИЙ =C{row + 1}*2", _addin.OnExcelThread(() =>
                    string.Join(" ", Enumerable.Range(1, 7).Select(c => Text(((Worksheet)sheet).Cells[row, c].Value))) + " " + ((Worksheet)sheet).Cells[row + 2, 3].Formula));
        }

        /// <summary>
        /// SetupMultibank grows a one-bank report to every bank listed in the BanksGroup table.
        /// </summary>
        [Fact]
        public void SetsTheReportUpForTheBanksOfTheGroup()
        {
            var report = _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                var ws = (Worksheet)book.Worksheets[1];
                var data = ws.UnderlyingObject;
                data.GetType().GetField("CodeName").SetValue(data, "ConsolidatedReportMulti");
                // The risks of the first bank: a block of 16 rows; its capital and funding rates: a row each.
                ws.Range("B1:F1").Value = new object[] { "Риск", "№", "Банк", "Значение", "Итог" };
                // Sixteen risk rows for bank 1: the number in C and the name in D; Aggregate fills
                // the array row by row.
                ws.Range("C2:D17").Value = Enumerable.Range(0, 16).Aggregate(new object[16, 2], (a, i) => { a[i, 0] = 1.0; a[i, 1] = "Банк1"; return a; });
                ws.ListObjects.Add(NetOffice.ExcelApi.Enums.XlListObjectSourceType.xlSrcRange, ws.Range("B1:F17"), null, NetOffice.ExcelApi.Enums.XlYesNoGuess.xlYes);
                // Capital at row 80 and funding rates at row 90, each a single row of number, name
                // and value.
                ws.Range("A80:C80").Value = new object[] { 1.0, "Банк1", 0.5 };
                ws.Range("A90:C90").Value = new object[] { 1.0, "Банк1", 0.25 };
                foreach (var (name, address) in new[] { ("Risks", "$B$2:$F$17"), ("CapitalOVP", "$A$80:$C$80"), ("FundingRatesRange", "$A$90:$C$90") })
                    book.Names.Add(name, "=Sheet1!" + address);
                // The group sheet lists three banks in a table named BanksGroup.
                var group = (Worksheet)book.Worksheets.Add(After: ws);
                group.Range("A1:B4").Value = new object[,] { { "№", "Наименование" }, { 1.0, "Банк1" }, { 2.0, "Банк2" }, { 3.0, "Банк3" } };
                group.ListObjects.Add(NetOffice.ExcelApi.Enums.XlListObjectSourceType.xlSrcRange, group.Range("A1:B4"), null, NetOffice.ExcelApi.Enums.XlYesNoGuess.xlYes).Name = "BanksGroup";
                return ws;
            });
            _addin.CallCom(Api, "SetupMultibank");
            // Cells reads a range's values on the Excel thread and joins them with spaces, row by
            // row.
            string Cells(string address) => _addin.OnExcelThread(() => string.Join(" ", ((Worksheet)report).Range(address).Cast<Range>().Select(c => Text(c.Value))));
            // A row for each bank under the first one's; the funding rates have moved down with the capital's new rows.
            Assert.Equal("1 Банк1 0.5 2 Банк2 0.5 3 Банк3 0.5", Cells("A80:C82"));
            // Row 90 has moved to 92 because two capital rows were inserted, and it has gained
            // rows for banks 2 and 3 with the same value.
            Assert.Equal("1 Банк1 0.25 2 Банк2 0.25 3 Банк3 0.25", Cells("A92:C94"));
            // A block of risks for each further bank.
            Assert.Equal("2 Банк2 2 Банк2 3 Банк3 3 Банк3", string.Join(" ", new[] { "C18:D18", "C33:D33", "C34:D34", "C49:D49" }.Select(Cells)));
            // The added risk blocks lie inside the table, which now ends at row 66.
            Assert.Equal("$B$1:$F$66", _addin.OnExcelThread(() => ((Worksheet)report).Range("C2").ListObject.Range.Address()));
        }

        /// <summary>
        /// ImportForm634 takes a path; here the form is an unsaved open book of that name.
        /// </summary>
        [Fact]
        public void ImportsForm634()
        {
            // No derivative underlying assets are seeded, so the import reads an empty set from
            // this endpoint.
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", name_rus = "Доллар США", iso_number = 840, activity = 1 }, new { id = 2, code = "EUR", name_rus = "Евро", iso_number = 978, activity = 1 });
            // The cache is cleared after the currencies are written, so the import matches the
            // names Доллар США and Евро.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            // The bank's form, open in Excel: the numbered columns, 13 and 14 its long and short positions, 3 the capital.
            var file = _addin.OnExcelThread(() =>
            {
                var form = _addin.Host.Excel.Workbooks.Add();
                ((Worksheet)form.Worksheets[1]).Range("A1:N4").Value = new object[,]
                {
                    { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14" },
                    { "1", "Доллар США", null, null, null, null, null, null, null, null, null, null, 1000.0, null },
                    { "2", "Евро", null, null, null, null, null, null, null, null, null, null, null, 500.0 },
                    { "3", "Капитал", 123456.0, null, null, null, null, null, null, null, null, null, null, null }
                };
                // The path pairs the data folder with the open book's name; the empty file written
                // next makes that path exist, while the values exist only in the open book.
                return System.IO.Path.Combine(_addin.Server.DataFolder, form.Name);
            });
            System.IO.File.WriteAllText(file, "");
            // The template: its report, portfolio and group sheets by their code names, and their named cells.
            var sheets = _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                var all = SheetsByCodeName(book, "ConsolidatedReport", "PortfolioSheet", "Group");
                // Multiplier 1000, the currencies in B3:H3, and a row of sevens in B5:H5 for the
                // import to overwrite in part.
                all[0].Range("B1").Value = 1000.0;
                all[0].Range("B3:H3").Value = new object[] { "RUB", "USD", "EUR", "GLD", "SLV", "PLT", "PLD" };
                all[0].Range("B5:H5").Value = new object[] { 7.0, 7.0, 7.0, 7.0, 7.0, 7.0, 7.0 };
                all[2].Range("A1").Value = Date;
                // The macro's inputs are defined names, some in Russian, pointing into the three
                // sheets.
                foreach (var (name, address) in new[] { ("Множитель", "ConsolidatedReport!$B$1"), ("Валюты", "ConsolidatedReport!$B$3:$H$3"),
                             ("Капитал_банка", "ConsolidatedReport!$B$7"), ("ImportFrom634", "PortfolioSheet!$Z$1:$Z$100"), ("дата_рр", "Group!$A$1") })
                    book.Names.Add(name, "=" + address);
                return all;
            });
            _addin.CallCom(Api, "ImportForm634", file);
            string Cells(Worksheet ws, string address) => _addin.OnExcelThread(() => string.Join(" ", ws.Range(address).Cast<Range>().Select(c => Text(c.Value))));
            // The funding row cleared from its second column to its last, then the positions in the currencies' columns; the capital; the metals none.
            Assert.Equal("7 1000 -500 0 0 0 0 123456", Cells(sheets[0], "B5:H5") + " " + Cells(sheets[0], "B7"));
            // From row 5 the portfolio has a long and a short row for each of silver, platinum and
            // palladium, all with 0.
            Assert.Equal("SLV 0 SLV 0 PLT 0 PLT 0 PLD 0 PLD 0", Cells(sheets[1], "A5:B10"));
            // The import reports its end through the add-in's messages.
            Assert.Contains(_addin.Messages, m => m.EndsWith("Импорт ф.634 завершён"));

            // The report of several banks: the second bank's row under the currencies' header row; its metals marked with its name.
            var multi = _addin.OnExcelThread(() =>
            {
                // Continues in the same template book, adding a ConsolidatedReportMulti sheet
                // after the third sheet, Group.
                var book = _addin.Host.Excel.ActiveWorkbook;
                var ws = (Worksheet)book.Worksheets.Add(After: book.Worksheets[3]);
                ws.Name = "Multi";
                var data = ws.UnderlyingObject;
                data.GetType().GetField("CodeName").SetValue(data, "ConsolidatedReportMulti");
                ws.Range("A1").Value = 1000.0;
                // The multi report's currency header is in row 10; CapitalOVP, A11:E13, holds the
                // banks' rows.
                ws.Range("B10:D10").Value = new object[] { "RUB", "USD", "EUR" };
                foreach (var (name, address) in new[] { ("Multiplier", "Multi!$A$1"), ("CapitalOVP", "Multi!$A$11:$E$13"), ("BankName", "PortfolioSheet!$Y$1:$Y$100") })
                    book.Names.Add(name, "=" + address);
                return ws;
            });
            // Bank number 2 named Банк2; the call returns 0.
            Assert.Equal(0, _addin.CallCom(Api, "MultiImportForm634", file, 2, "Банк2"));
            // Bank 2's row is the third of CapitalOVP, row 13: USD 1000, EUR -500 and the capital
            // in E.
            Assert.Equal("1000 -500 123456", Cells(multi, "C13:E13"));
            // The metal rows of the first import are replaced.
            Assert.Equal("SLV SLV PLT PLT PLD PLD||Банк2", Cells(sheets[1], "A5:A10") + "|" + Cells(sheets[1], "A11") + "|" + Cells(sheets[1], "Y5"));
        }

        /// <summary>
        /// In this case MultiImportForm634 must open the form file itself, since no open book has
        /// that name.
        /// </summary>
        [Fact]
        public void MultiImportForm634FillsThePortfoliosFormulasForTheMetalsOfTheFileItOpens()
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 1, code = "USD", name_rus = "Доллар США", iso_number = 840, activity = 1 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            // The bank's form as a file, not open in Excel: silver's long position (thousands) in column 13, the capital in 3.
            var file = System.IO.Path.Combine(_addin.Server.DataFolder, "form634metals.xlsx");
            var form = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var page = form.CreateSheet("634");
            var header = page.CreateRow(0);
            // Header cells 1 to 14, the numbered columns the import expects.
            for (var c = 0; c < 14; c++)
                header.CreateCell(c).SetCellValue((c + 1).ToString());
            // Cell indexes are zero-based: silver's 2.0 goes in index 12, column 13, and the
            // capital 5000 in index 2, column 3.
            foreach (var (row, name, column, value) in new[] { (1, "Серебро", 12, 2.0), (2, "Капитал", 2, 5000.0) })
            {
                var r = page.CreateRow(row);
                r.CreateCell(0).SetCellValue(row.ToString());
                r.CreateCell(1).SetCellValue(name);
                r.CreateCell(column).SetCellValue(value);
            }
            using (var fs = System.IO.File.Create(file))
                form.Write(fs);
            // The template: the report of several banks, the portfolio with its quantity formula in row 4, the group's date.
            var sheets = _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                var all = SheetsByCodeName(book, "ConsolidatedReportMulti", "PortfolioSheet", "Group");
                all[0].Range("A1").Value = 1000.0;
                // Row 10 has USD in B and SLV in C, so silver's total lands in C13.
                all[0].Range("B10:C10").Value = new object[] { "USD", "SLV" };
                all[1].Range("A1").Value = "Код";
                // The quantity formula in row 4 is the one to be filled down into the new metal
                // rows.
                all[1].Range("C4").Formula = "=B4*2";
                all[2].Range("A1").Value = Date;
                foreach (var (name, address) in new[] { ("Multiplier", "ConsolidatedReportMulti!$A$1"), ("CapitalOVP", "ConsolidatedReportMulti!$A$11:$E$13"),
                             ("BankName", "PortfolioSheet!$Y$1:$Y$100"), ("ImportFrom634", "PortfolioSheet!$Z$1:$Z$100"), ("Quantity", "PortfolioSheet!$C:$C"), ("дата_рр", "Group!$A$1") })
                    book.Names.Add(name, "=" + address);
                return all;
            });

            Assert.Equal(0, _addin.CallCom(Api, "MultiImportForm634", file, 2, "Банк2"));
            // This Cells reads Formula, so constants show as their text and formulas as written.
            string Cells(Worksheet ws, string address) => _addin.OnExcelThread(() => string.Join(" ", ws.Range(address).Cast<Range>().Select(c => Text(c.Formula))));
            // The capital and silver's total (thousands) in the second bank's row; silver's long and short rows in the portfolio, their quantity formulas filled down.
            Assert.Equal("5000 2", Cells(sheets[0], "E13") + " " + Cells(sheets[0], "C13"));
            // Row 4's =B4*2 becomes =B5*2 and =B6*2 in the new rows, with a long position of 2 and
            // a short of 0.
            Assert.Equal("SLV 2 =B5*2 SLV 0 =B6*2", Cells(sheets[1], "A5:C6"));
        }

        /// <summary>
        /// ImportCBReport sums the clear positions by ISIN from a sheet laid out like the CB
        /// report.
        /// </summary>
        [Fact]
        public void ImportsTheClearPositionsOfTheCBReport()
        {
            // The report's columns are numbered 1..41 under its title; 35 is the clear position, 41 the ISIN.
            var sheet = _addin.OnExcelThread(() =>
            {
                var ws = (Worksheet)_addin.Host.Excel.Workbooks.Add().Worksheets[1];
                ws.Range("A1").Value = "Отчет";
                // Row 2 numbers the columns 1 to 41; the import compares this row with its
                // pattern.
                for (var c = 1; c <= 41; c++)
                    ws.Cells[2, c].Value = c.ToString();
                // Isin1 has two rows, 10 and -4, which sum to 6; Isin2 has one row of 5.
                foreach (var (row, isin, position) in new[] { (3, Isin1, 10.0), (4, Isin1, -4.0), (5, Isin2, 5.0) })
                {
                    ws.Cells[row, 1].Value = row - 2.0;
                    ws.Cells[row, 2].Value = Date;
                    ws.Cells[row, 35].Value = position;
                    ws.Cells[row, 41].Value = isin;
                }
                return ws;
            });
            var result = (ITableResult)_addin.CallCom(Api, "ImportCBReport", sheet);
            // The result's text is a header line, then one tab-separated row per ISIN.
            Assert.Equal($"Isin\tClearPosition\n{Isin1}\t6\n{Isin2}\t5", Text(result));

            // A null sheet gives an error in the result rather than an exception.
            Assert.Equal("Не указан лист с данными для импорта", ((ITableResult)_addin.CallCom(Api, "ImportCBReport", new object[] { null })).Errors.Item(0));
            // Writing ISIN over column 41's number breaks the numbered header, so the sheet no
            // longer matches the pattern.
            _addin.OnExcelThread(() => ((Worksheet)sheet).Range("AO2").Value = "ISIN");
            Assert.Equal("Не найдена таблица для импорта, соответствующая образцу", ((ITableResult)_addin.CallCom(Api, "ImportCBReport", sheet)).Errors.Item(0));
        }

        /// <summary>The template's sheets of a new book, named as their code names (the first is the book's own sheet).</summary>
        private static Worksheet[] SheetsByCodeName(Workbook book, params string[] codes) => codes.Select((code, i) =>
        {
            // The first code reuses the book's first sheet; each later one adds a sheet after the
            // previous, so sheets follow the order of the codes.
            var ws = i == 0 ? (Worksheet)book.Worksheets[1] : (Worksheet)book.Worksheets.Add(After: book.Worksheets[i]);
            // The sheet name equals the code, so defined names such as ConsolidatedReport!$B$1
            // point at it.
            ws.Name = code;
            var data = ws.UnderlyingObject;
            // CodeName is set by reflection on the underlying COM object.
            data.GetType().GetField("CodeName").SetValue(data, code);
            return ws;
        }).ToArray();
    }
}
