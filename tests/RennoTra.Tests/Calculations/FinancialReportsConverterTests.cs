/*
 * Builds small MSFO-style workbooks with NPOI, saves each to a temporary file and reads it back
 * through MsfoExcelParser.ImportReports, which yields one report per period column. Both tests lay
 * out the same sheet: a heading, the INN (and in the second test an OGRN), the period labels, the
 * multiplier, the currency, then one row per entry of Labels with a number in each period column.
 * The first test also passes a report to MsfoXmlWriter and searches the windows-1251 text it
 * writes.
 */
using System.IO;
using System.Linq;
using System.Text;
using BridaZo.FinancialReportsConverter;
using BridaZo.FinancialReportsConverter.Enums;
using NPOI.XSSF.UserModel;
using Xunit;

namespace RennoTra.Tests.Calculations
{
    public class FinancialReportsConverterTests
    {
        /// <summary>
        /// Row captions in sheet order; each row's value is its index plus one, so Revenue, the
        /// 14th caption, carries 14 and Net income, the 19th, carries 19, the values the asserts
        /// expect.
        /// </summary>
        static readonly string[] Labels =
        {
            "Cash and equivalents", "Short-term investments", "Inventories", "Receivables", "Total current assets",
            "Fixed assets", "Total assets", "Accounts payable", "Short-term loans", "Total short-term liabilities",
            "Long-term loans", "Total liabilities", "Shareholders' equity", "Revenue", "Interest expenses",
            "Management expenses", "Operating expenses", "Tax expenses", "Net income"
        };

        [Fact]
        public void MsfoWorkbookGivesOneReportPerQuarterColumnAndWritesItsXml()
        {
            var file = Path.GetTempFileName() + ".xlsx";
            var wb = new XSSFWorkbook();
            var sheet = wb.CreateSheet("Report");
            void Row(int r, params object[] cells)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < cells.Length; c++)
                {
                    if (cells[c] is string s) row.CreateCell(c).SetCellValue(s);
                    else row.CreateCell(c).SetCellValue(System.Convert.ToDouble(cells[c]));
                }
            }
            Row(0, "Информация о компании");
            Row(1, "ИНН", "7707083893");
            // Each column after the caption is one period: "1Q23" and "2Q23" are read as quarters
            // 1 and 2 of 2023.
            Row(2, "Report data", "1Q23", "2Q23");
            // The multipliers map to MoneyUnit.Million and MoneyUnit.Thousand; the XML then writes
            // the million back as MONEY_UNIT 1000000.
            Row(3, "Multiplier", 1000000, 1000);
            Row(4, "Currency", "RUB", "USD");
            for (var i = 0; i < Labels.Length; i++)
                Row(5 + i, Labels[i], i + 1, 10 * (i + 1));
            using (var fs = File.Create(file)) wb.Write(fs);

            var reports = MsfoExcelParser.ImportReports(new FileInfo(file)).ToList();

            Assert.Equal(2, reports.Count);
            var (q1, q2) = (reports[0], reports[1]);
            Assert.Equal((2023, 1, MoneyUnit.Million, "RUB", 14m, 19m), (q1.PeriodYear, q1.PeriodQuarter, q1.MoneyUnit, q1.Currency, q1.Revenue.Value, q1.NetIncome.Value));
            Assert.Equal((2023, 2, MoneyUnit.Thousand, "USD", 140m), (q2.PeriodYear, q2.PeriodQuarter, q2.MoneyUnit, q2.Currency, q2.Revenue.Value));
            Assert.Equal("7707083893", q1.Inn.ToString());
            // The sheet has no OGRN row, so the report has none and the XML below leaves the OGRN
            // element out.
            Assert.Null(q1.Ogrn);

            var stream = new MemoryStream();
            new MsfoXmlWriter().WriteXml(q1, stream);
            // The writer's bytes are windows-1251 text, so they are decoded with that code page
            // before searching.
            var xml = Encoding.GetEncoding("windows-1251").GetString(stream.ToArray());
            Assert.Contains("<INN>7707083893</INN>", xml);
            Assert.Contains("<MONEY_UNIT>1000000</MONEY_UNIT>", xml);
            Assert.Contains("<REVENUE>14</REVENUE>", xml);
            Assert.DoesNotContain("<OGRN>", xml);
        }

        [Fact]
        public void MsfoWorkbookKeepsAnInnAndOgrnWhoseRemainderTenGivesCheckDigitZero()
        {
            // An .xls file: under Mono an .xlsx no longer saves once MsfoXmlWriter has registered the code-page provider.
            var file = Path.GetTempFileName() + ".xls";
            var wb = new NPOI.HSSF.UserModel.HSSFWorkbook();
            var sheet = wb.CreateSheet("Report");
            void Row(int r, params object[] cells)
            {
                var row = sheet.CreateRow(r);
                for (var c = 0; c < cells.Length; c++)
                {
                    if (cells[c] is string s) row.CreateCell(c).SetCellValue(s);
                    else row.CreateCell(c).SetCellValue(System.Convert.ToDouble(cells[c]));
                }
            }
            // INN: 7*2 + 7*4 + 0*10 + 7*3 + 0*5 + 8*9 + 3*4 + 8*6 + 3*8 = 219 = 11 * 19 + 10, so the check digit is 10 mod 10 = 0.
            // OGRN: 102770013213 = 11 * 9342728473 + 10, so the check digit is 0.
            Row(0, "Информация о компании");
            Row(1, "ИНН", "7707083830");
            Row(2, "ОГРН", "1027700132130");
            Row(3, "Report data", "1Q23");
            Row(4, "Multiplier", 1000);
            Row(5, "Currency", "RUB");
            for (var i = 0; i < Labels.Length; i++)
                Row(6 + i, Labels[i], i + 1);
            using (var fs = File.Create(file)) wb.Write(fs);

            var report = MsfoExcelParser.ImportReports(new FileInfo(file)).Single();

            // The null-conditional call turns a missing Inn into a failed equality rather than a
            // NullReferenceException.
            Assert.Equal("7707083830", report.Inn?.ToString());
            Assert.Equal("1027700132130", report.Ogrn?.ToString());
        }
    }
}
