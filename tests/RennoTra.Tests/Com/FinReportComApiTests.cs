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
        private const string Api = "RennoTra.FinReportComApi";
        private const string Report = "0e6a1c7e-1b0c-4f59-9d44-5a1f3c2b7d10";
        private readonly AddinFixture _addin;

        public FinReportComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            _addin.WriteRecords("Emitent/RSBUReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00", period_name = "2023" },
                new { fininstId = 7902, period_date = "2023-12-31T00:00:00", period_name = "2023" });
            _addin.WriteRecords("Emitent/MSFOReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00", period_name = "2023" });
            _addin.WriteRecords("Emitent/RSBUReport", false, new { fininstId = 7901, period_name = "2023", period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOReport", false, new { fininstId = 7901, period_name = "2023", period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOBankReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOBankReport", false, new { fininstid = 7901, period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOExtendedReportList", false, new { fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOExtendedReport", false, new { fininstid = 7901, period_end = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/msfo-report", true, new { report_id = Report, fininstId = 7901, period_name = "2023" });
            _addin.WriteRecords("custom-reports/rsbu-report", true, new { report_id = Report, fininstId = 7901, period_name = "2023" });
            _addin.WriteRecords("custom-reports/msfo-report-list", false, new { report_id = Report, fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/rsbu-report-list", false, new { report_id = Report, fininstId = 7901, period_date = "2023-12-31T00:00:00" });
            _addin.WriteRecords("custom-reports/rsbu", true, new { id = Report, success = true });
            _addin.WriteRecords("custom-reports/msfo", true, new { id = Report, success = true });
            var cmp = List(Inn1);
            var balanceDate = List(new System.DateTime(2023, 12, 31));

            Assert.Equal($"{Inn1}|7901|2023", Rows(_addin.CallCom(Api, "GetRsbuReports", Inn1), "RequestedCode", "fininstId", "period_name"));
            Assert.Equal($"{Inn1}|7901|2023", Rows(_addin.CallCom(Api, "GetMsfoReports", Inn1), "RequestedCode", "fininstId", "period_name"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetRsbuReport", Inn1, Date), "RequestedCode", "fininstId", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoReport", Inn1, Date), "RequestedCode", "fininstId", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoBankReports", cmp), "RequestedCode", "fininstId", "period_date"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoBankReport", cmp, balanceDate), "RequestedCode", "fininstid", "period_end"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoExtendedReportsList", cmp), "RequestedCode", "fininstId", "period_date"));
            Assert.Equal($"{Inn1}|7901|2023-12-31", Rows(_addin.CallCom(Api, "GetMsfoExtendedReports", cmp, balanceDate), "RequestedCode", "fininstid", "period_end"));
            // A report by its id, or the company's report on a date.
            Assert.Equal($"{Report}|7901|2023", Rows(_addin.CallCom(Api, "GetCustomMsfoReportByCode", Report), "RequestedCode", "fininstId", "period_name"));
            Assert.Equal($"{Inn1}|{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomRsbuReportByCode", null, Inn1, Date), "RequestedCode", "report_id", "fininstId"));
            Assert.Equal($"{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomMsfoReportsList"), "report_id", "fininstId"));
            Assert.Equal($"{Report}|7901", Rows(_addin.CallCom(Api, "GetCustomRsbuReportsList"), "report_id", "fininstId"));
            while (_addin.Requests.TryDequeue(out _)) { }
            foreach (var (method, args) in new (string, object[])[] { ("UploadCustomRsbuReport", new object[] { "<xml/>", 1, "64.19" }),
                ("UploadCustomMsfoReport", new object[] { "<xml/>" }), ("DeleteCustomRsbuReport", new object[] { Report }), ("DeleteCustomMsfoReport", new object[] { Report }) })
                Assert.Equal(1, Count(_addin.CallCom(Api, method, args)));
            Assert.Equal(new[] { "PUT /v2/custom-reports/rsbu -> 200", "PUT /v2/custom-reports/msfo -> 200", $"DELETE /v2/custom-reports/rsbu/{Report} -> 200",
                $"DELETE /v2/custom-reports/msfo/{Report} -> 200" }, _addin.Requests.Where(r => r.Contains("custom-reports")));

            var dir = Path.Combine(Path.GetTempPath(), "rsbu-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Assert.Contains($"В папке {dir} не найдена страница отчета BalanceSheet1 (1)", Error(_addin.CallCom(Api, "ConvertCustomRsbuReport", dir)));
            }
            finally
            {
                Directory.Delete(dir);
            }
        }
    }
}
