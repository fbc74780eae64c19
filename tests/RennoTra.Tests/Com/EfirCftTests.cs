/*
 * Tests the add-in's exchange of files with the CFT bank system by calling its COM entry points.
 * Each test first builds a workbook on Excel's thread, then calls the exports or repo checks by
 * name. Results are checked in the written files or in the messages the add-in shows, which the
 * shared AddinFixture collects.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using NetOffice.ExcelApi;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>EfirCftApi and EfirCftImportApi: the template's exchange of files with the CFT bank system.</summary>
    [Collection(AddinFixture.Collection)]
    public class EfirCftTests
    {
        private readonly AddinFixture _addin;

        public EfirCftTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void ExportsTheRisksAndThePortfolio()
        {
            // GetTempFileName creates both files empty, so the result export must ask before
            // overwriting, as the assertion on the message checks.
            var (result, portfolio) = (Path.GetTempFileName(), Path.GetTempFileName());
            _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                var sheet = (Worksheet)book.Worksheets[1];
                sheet.Range("A1").Value = 1234567.8;
                sheet.Range("A2").Value = 1500.4;
                book.Names.Add("Процентный_риск", "=Sheet1!$A$1");
                book.Names.Add("Валютный_риск", "=Sheet1!$A$2");
                // Group 1 has names of its own; group 2 has none here.
                sheet.Range("A3").Value = 2600.0;
                book.Names.Add("Процентный_риск_1", "=Sheet1!$A$3");
                // The template's portfolio sheet goes by its code name.
                var data = sheet.UnderlyingObject;
                // The name is set through reflection on the object under the NetOffice wrapper.
                data.GetType().GetField("CodeName").SetValue(data, "PortfolioSheet");
                sheet.Range("A5").Value = Isin1;
                sheet.Range("B5").Value = 1000.0;
                sheet.Range("C5").Value = Date;
                sheet.Range("R5").Value = "RUB";
            });
            // The file exists: the overwrite is confirmed.
            _addin.CallCom("RennoTra.EfirCftApi", "ExportResultCft", result);
            _addin.CallCom("RennoTra.EfirCftApi", "ExportPortfolioCft", portfolio);

            var lines = File.ReadAllLines(result, Encoding.GetEncoding(1251));
            // The third field matches the value in whole thousands: 1234567.8 gives 1235 and
            // 1500.4 gives 2. A name missing from the book gives zeros.
            Assert.Equal(new[] { "PR_0;1234567.8000;1235", "OPR_0;0.0000;0" }, lines.Take(2));
            Assert.Contains("VALRISK;1500.4000;2", lines);
            // The expected lines put group 1 at index 7 and group 2 at index 14. Group 2 has no
            // names, so it is written as zeros.
            Assert.Equal(new[] { "PR_1;2600.0000;3", "PR_2;0.0000;0" }, new[] { lines[7], lines[14] });
            Assert.Contains(_addin.Messages, m => m.Contains($"Файл {result} существует. Перезаписать?"));
            var rows = File.ReadAllLines(portfolio, Encoding.GetEncoding(1251));
            // The file holds a header and the single portfolio row written in row 5.
            Assert.Equal(2, rows.Length);
            Assert.StartsWith($"{Isin1};1000;10/01/2024;;;;;RUB;", rows[1]);
        }

        [Fact]
        public void ChecksTheRepoLimits()
        {
            // Deals: report date, code, dates of the two parts, ISIN, kind, account, quantity.
            var book = _addin.OnExcelThread(() =>
            {
                var b = _addin.Host.Excel.Workbooks.Add();
                var rows = new object[,]
                {
                    { "Отчет", "Сделка", "Часть 1", "Часть 2", "ISIN", "Вид", "Счет", "Количество" },
                    { new DateTime(2024, 1, 9), "D1", new DateTime(2024, 1, 5), new DateTime(2024, 1, 20), Isin1, "Repo", "", 100.0 },
                    // The same deal in a later report counts once.
                    { new DateTime(2024, 1, 10), "D1", new DateTime(2024, 1, 5), new DateTime(2024, 1, 20), Isin1, "Repo", "", 100.0 },
                    { new DateTime(2024, 1, 9), "D2", new DateTime(2024, 1, 5), new DateTime(2024, 1, 20), Isin1, "Repo", "", 50.0 },
                    { new DateTime(2024, 1, 9), "D3", new DateTime(2024, 1, 5), new DateTime(2024, 1, 20), Isin2, "ReverseRepo", "", 1000.0 },
                    // Closed on the date.
                    { new DateTime(2024, 1, 9), "D4", new DateTime(2024, 1, 5), Date, Isin2, "Repo", "", 10.0 },
                };
                ((Worksheet)b.Worksheets[1]).Range("A1:H6").Value = rows;
                // The book reaches the COM call by name, not as an object.
                return b.Name;
            });
            _addin.CallCom("RennoTra.EfirCftImportApi", "CheckRepoLimits", book, Date, new Hashtable { { Isin1, 120.0 }, { Isin2, 5.0 } });
            // D1 is counted once, so Isin1 totals 100 + 50 = 150 against 120. Isin2 has no
            // message: D3 is reverse repo, and D4 closes on the date, leaving nothing above 5.
            Assert.Contains(_addin.Messages, m => m.Contains($"\n{Isin1}: в РЕПО 150, в портфеле 120") && !m.Contains(Isin2));
            // With a limit of 150, the same 150 is not reported, so a total equal to the limit
            // passes.
            _addin.CallCom("RennoTra.EfirCftImportApi", "FullCheckRepoLimits", new object[] { book }, Date, new Hashtable { { Isin1, 150.0 } });
            Assert.Contains(_addin.Messages, m => m.EndsWith(" не превышены"));
        }
    }
}
