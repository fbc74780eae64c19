/*
 * Checks the financial-report COM API through the shared add-in fixture. Each test writes canned
 * service answers with WriteRecords, calls an API method by name with CallCom, and compares the
 * answer as the string Rows builds: columns joined by "|" and rows by "/", as the expected strings
 * show. The first test covers the list and report getters, the uploads and deletes (also checked
 * against the fixture's request log) and conversion of an empty folder. The other two build .xlsx
 * files in the temp folder with Workbook, check the XML the conversions return, and remove those
 * files in finally blocks.
 */
using System.IO;
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>FinReportComApi: RSBU and IFRS reports of companies and the user's own reports for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class FinReportComApiTests
    {
        /// <summary>
        /// Name under which CallCom reaches the API; every call in this class goes through it.
        /// </summary>
        private const string Api = "RennoTra.FinReportComApi";
        /// <summary>
        /// Report id written into every custom-report record and expected back as RequestedCode or
        /// report_id, and in the delete URLs.
        /// </summary>
        private const string Report = "0e6a1c7e-1b0c-4f59-9d44-5a1f3c2b7d10";
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds a new instance per test and hands it the one fixture of the collection.
        /// </summary>
        public FinReportComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // The assertions below expect Inn1 to come back with fininstId 7901, so the company
            // data of ComData is seeded before the report records.
            Companies(_addin);
            // Two list rows, for 7901 and 7902, yet GetRsbuReports for Inn1 expects one row, so a
            // row of another company must not be returned.
            _addin.WriteRecords("Emitent/RSBUReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00", period_name = "2023" },
                new { fininstId = 7902, period_date = "2023-12-31T00:00:00", period_name = "2023" });
            _addin.WriteRecords("Emitent/MSFOReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00", period_name = "2023" });
            _addin.WriteRecords("Emitent/RSBUReport", false, new { fininstId = 7901, period_name = "2023", period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOReport", false, new { fininstId = 7901, period_name = "2023", period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOBankReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            // Bank and extended reports use the key fininstid in lower case, and their assertions
            // read that same column name, so the two must stay in step.
            _addin.WriteRecords("Emitent/MSFOBankReport", false, new { fininstid = 7901, period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOExtendedReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOExtendedReport", false, new { fininstid = 7901, period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/msfo-report", true, new { report_id = Report, fininstId = 7901, period_name = "2023" });
            _addin.WriteRecords("custom-reports/rsbu-report", true, new { report_id = Report, fininstId = 7901, period_name = "2023" });
            _addin.WriteRecords("custom-reports/msfo-report-list", false, new { report_id = Report, fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/rsbu-report-list", false, new { report_id = Report, fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/rsbu", true, new { report_id = Report, fininstId = 7901, status = 1 });
            _addin.WriteRecords("custom-reports/msfo", true, new { report_id = Report, fininstId = 7901, status = 1 });
            // The bank and extended methods take their company and balance date wrapped by List,
            // unlike the methods given Inn1 and Date directly.
            var cmp = List(Inn1);
            var balanceDate = List(new System.DateTime(2023, 12, 31));

            Assert.Equal($"{Inn1}|7901|2023", Rows(_addin.CallCom(Api, "GetRsbuReports", Inn1), "RequestedCode", "fininstId", "period_name"));
            Assert.Equal($"{Inn1}|7901|2023", Rows(_addin.CallCom(Api, "GetMsfoReports", Inn1), "RequestedCode", "fininstId", "period_name"));
            // The record's period_end "2023-12-31T00:00:00" is expected back as 2023-12-31.
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetRsbuReport", Inn1, Date), "RequestedCode", "fininstId", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoReport", Inn1, Date), "RequestedCode", "fininstId", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoBankReports", cmp), "RequestedCode", "fininstId", "period_date"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoBankReport", cmp, balanceDate), "RequestedCode", "fininstid", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoExtendedReportsList", cmp), "RequestedCode", "fininstId", "period_date"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoExtendedReports", cmp, balanceDate), "RequestedCode", "fininstid", "period_end"));
            // A report by its id, or the company's report on a date.
            Assert.Equal($"{Report}|7901|2023", Rows(_addin.CallCom(Api, "GetCustomMsfoReportByCode", Report), "RequestedCode", "fininstId", "period_name"));
            // Null report id with Inn1 and Date is the company-and-date form, so RequestedCode
            // here is the INN rather than the report id.
            Assert.Equal($"{Inn1}|{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomRsbuReportByCode", null, Inn1, Date), "RequestedCode", "report_id", "fininstId"));
            // The list calls take no argument, so the check has no RequestedCode column.
            Assert.Equal($"{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomMsfoReportsList"), "report_id", "fininstId"));
            Assert.Equal($"{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomRsbuReportsList"), "report_id", "fininstId"));
            // Drains the request log, so the check below sees only the uploads and deletes that
            // follow.
            while (_addin.Requests.TryDequeue(out _)) { }
            // Every call answers with the report_id and status 1 of the custom-reports/rsbu or
            // msfo record; only the RSBU upload takes the extra arguments 1 and "64.19".
            foreach (var (method, args) in new (string, object[])[] { ("UploadCustomRsbuReport", new object[] { "<xml/>", 1, "64.19" }),
                ("UploadCustomMsfoReport", new object[] { "<xml/>" }), ("DeleteCustomRsbuReport", new object[] { Report }), ("DeleteCustomMsfoReport", new object[] { Report }) })
                Assert.Equal(Report + "|1", Rows(_addin.CallCom(Api, method, args), "report_id", "status"));
            // The requests must appear in the loop's order, each with status 200; entries without
            // custom-reports are filtered out.
            Assert.Equal(new[] { "PUT /v2/custom-reports/rsbu -> 200", "PUT /v2/custom-reports/msfo -> 200", $"DELETE /v2/custom-reports/rsbu/{Report} -> 200",
                $"DELETE /v2/custom-reports/msfo/{Report} -> 200" }, _addin.Requests.Where(r => r.Contains("custom-reports")));

            // Random folder name, so runs never share a folder.
            var dir = Path.Combine(Path.GetTempPath(), "rsbu-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // An empty folder has no pages at all, so the conversion fails, naming the folder
                // and the first page it looks for, BalanceSheet1.
                Assert.Contains($"В папке {dir} не найдена страница отчета BalanceSheet1 (1)", Error(_addin.CallCom(Api, "ConvertCustomRsbuReport", dir)));
            }
            finally
            {
                // Non-recursive delete is enough because nothing is written into the folder.
                Directory.Delete(dir);
            }
        }

        [Fact]
        public void ConvertCustomMsfoReportGivesOneXmlPerQuarterColumn()
        {
            var file = Path.Combine(Path.GetTempPath(), "msfo-" + System.Guid.NewGuid().ToString("N") + ".xlsx");
            // Nineteen labels; Revenue has index 13, so its cells hold 14 and 140.
            var labels = new[] { "Cash and equivalents", "Short-term investments", "Inventories", "Receivables", "Total current assets", "Fixed assets", "Total assets",
                "Accounts payable", "Short-term loans", "Total short-term liabilities", "Long-term loans", "Total liabilities", "Shareholders' equity", "Revenue",
                "Interest expenses", "Management expenses", "Operating expenses", "Tax expenses", "Net income" };
            // A company block with INN and OGRN, the quarter header row, the multiplier and
            // currency rows, then one row per label with i + 1 in the 4Q23 column and 10 * (i + 1)
            // in the 1Q24 column.
            Workbook(file, new[] { new object[] { "Информация о компании" }, new object[] { "ИНН", "7707083893" }, new object[] { "ОГРН", "1027700132195" },
                new object[] { "Report data", "4Q23", "1Q24" }, new object[] { "Multiplier", 1000, 1000000 }, new object[] { "Currency", "RUB", "USD" } }
                .Concat(labels.Select((label, i) => new object[] { label, i + 1, 10 * (i + 1) })).ToArray());
            try
            {
                var result = _addin.CallCom(Api, "ConvertCustomMsfoReport", file);

                // One row per quarter column: 4Q23 gives quarter 4 of 2023 and 1Q24 quarter 1 of
                // 2024, both with the INN and OGRN of the header.
                Assert.Equal("7707083893|1027700132195|4|2023/7707083893|1027700132195|1|2024", Rows(result, "Inn", "Ogrn", "PeriodQuarter", "PeriodYear"));
                // The Xml column is only reachable through the table interface.
                var table = (RennoTra.Common.ITableResult)result;
                // The first REVENUE and MONEY_UNIT elements of each row: revenue stays 14 and 140
                // as written, and each column's multiplier, 1000 or 1000000, goes into MONEY_UNIT
                // instead.
                Assert.Equal("<REVENUE>14</REVENUE>|<MONEY_UNIT>1000</MONEY_UNIT>|<REVENUE>140</REVENUE>|<MONEY_UNIT>1000000</MONEY_UNIT>", string.Join("|",
                    new[] { 0, 1 }.SelectMany(i => new[] { "REVENUE", "MONEY_UNIT" }.Select(tag =>
                        System.Text.RegularExpressions.Regex.Match((string)table.Rows.Item(i).Item("Xml"), $"<{tag}>[^<]*</{tag}>").Value))));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ConvertCustomRsbuReportJoinsTheFourPagesOfTheFolder()
        {
            // Unique temp folder; it is deleted recursively in finally because it gets files.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "rsbu-" + System.Guid.NewGuid().ToString("N"))).FullName;
            // Rows: 0 title, 1 date text, 2 split date, 3 INN, 4 organisation, 5 unit, 6 header, 7
            // one line with value and value / 2. With company false only rows 0, 6 and 7 remain,
            // as on a second page. Integer division: 100 gives 50.
            object[][] Page(string title, string column, string code, int value, bool company) => new[] { new object[] { title },
                new object[] { "на 31 декабря 2023 г." }, new object[] { "Дата (число, месяц, год)", "31", "12", "2023" }, new object[] { "ИНН", Inn1 },
                new object[] { "Организация", "Компания1" }, new object[] { "Единица измерения:", "в тыс. рублей" },
                new object[] { "Наименование показателя", "Код", column + " 2023 г.", column + " 2022 г." }, new object[] { "Показатель " + code, code, value, value / 2 } }
                .Where((row, i) => company || i == 0 || i > 5).ToArray();
            // Balance sheet, its second page, income statement and its second page, one line each:
            // 1110, 1310, 2110 and 2510.
            Workbook(Path.Combine(dir, "1.xlsx"), Page("Бухгалтерский баланс", "На 31 декабря", "1110", 100, true));
            Workbook(Path.Combine(dir, "2.xlsx"), Page("Форма 0710001 с.2", "На 31 декабря", "1310", 200, false));
            Workbook(Path.Combine(dir, "3.xlsx"), Page("Отчет о финансовых результатах", "За", "2110", 300, true));
            Workbook(Path.Combine(dir, "4.xlsx"), Page("Форма 0710002 с.2", "За", "2510", 400, false));
            try
            {
                // Turns every Code="..." element of the first row's Xml into code=value, in
                // document order.
                string Codes(RennoTra.Common.ITableResult result) => string.Join(" ", System.Text.RegularExpressions.Regex
                    .Matches((string)result.Rows.Item(0).Item("Xml"), "Code=\"(\\d+)\"[^>]*>([^<]*)<").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1] + "=" + m.Groups[2]));
                var table = (RennoTra.Common.ITableResult)_addin.CallCom(Api, "ConvertCustomRsbuReport", dir);

                // The INN comes from the company rows of the first pages.
                Assert.Equal(Inn1, Rows(table, "Inn"));
                // Each code twice, the current year and then the previous year: 100 then 50 for
                // 1110, and so on, in the order balance, its page 2, income, its page 2.
                Assert.Equal("1110=100 1110=50 1310=200 1310=100 2110=300 2110=150 2510=400 2510=200", Codes(table));
                // The second income page is told by its header, also when its file name sorts before the first page's.
                File.Move(Path.Combine(dir, "3.xlsx"), Path.Combine(dir, "5.xlsx"));
                // After renaming 3.xlsx to 5.xlsx the income statement sorts last, yet the output
                // must not change.
                Assert.Equal("1110=100 1110=50 1310=200 1310=100 2110=300 2110=150 2510=400 2510=200",
                    Codes((RennoTra.Common.ITableResult)_addin.CallCom(Api, "ConvertCustomRsbuReport", dir)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>An .xlsx of one sheet with the rows given: strings as text cells, other values as numbers.</summary>
        private static void Workbook(string file, object[][] rows)
        {
            // NPOI's XSSF workbook writes the .xlsx format the conversions read.
            var wb = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var sheet = wb.CreateSheet("Report");
            for (var r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] is string text) row.CreateCell(c).SetCellValue(text);
                    else row.CreateCell(c).SetCellValue(System.Convert.ToDouble(rows[r][c]));
            }
            // File.Create overwrites any file there, and the using block closes the stream, so the
            // file is complete before the add-in opens it.
            using (var fs = File.Create(file))
                wb.Write(fs);
        }
    }
}
