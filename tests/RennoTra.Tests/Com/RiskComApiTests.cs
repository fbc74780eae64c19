/*
 * Checks the risk COM API end to end: the test writes records to the data hub sources through the
 * shared add-in fixture, then calls the API by name and compares each answer with the records it
 * came from. It covers four groups of calls. The first parses a credit-risk portfolio from a
 * temporary CSV and computes its risk. The second is the per-instrument and per-company lookups.
 * The third is a VaR/ES calculation on a position placed in worksheet cells. The last group checks
 * the error texts for an unknown instrument and for a range of the wrong width.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>RiskComApi: credit risk of a portfolio, risk parameters, liquidity, capital adequacy for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class RiskComApiTests
    {
        /// <summary>
        /// The name every CallCom in this class uses to reach the API object.
        /// </summary>
        private const string Api = "RennoTra.RiskComApi";
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit hands in the one fixture shared by the whole collection, so these tests share one
        /// add-in and workbook and do not run in parallel with each other.
        /// </summary>
        public RiskComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // The lookups below expect Inn1 and Isin1 to resolve to the ids 7901 and 7701 used in
            // the records written next.
            Companies(_addin);
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 840, code = "USD", activity = 1 });
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("BridaZo/SelectRiskParamCache", false,
                new { fintoolId = 7701, fintoolIdList = 7701, @params = new[] { new { param_name = "GUARANTEEDAMOUNTPCT", param = "40" } } });
            _addin.WriteRecords("Risk/CorpInvestClass", false, new { fininstid = 7901, is_invest_class = true });
            _addin.WriteRecords("Risk/2/LiquidityAdjustment", true, new { ID = 7701, Formula_ID = 2, Face_value = 1000, Mean_Omega = 0.25 });
            _addin.WriteRecords("Risk/RuleHLA", false, new { fintoolId = 7701, value = 1.5 });
            _addin.WriteRecords("Risk/capital-adequacy-finalized", false, new { FintoolId = 7701, risk_weight = 100 });
            _addin.WriteRecords("Risk/fiduciary-boundaries", true, new { fiduciaryBoundaries = new[] { new { FintoolId = 7701 } } });
            _addin.WriteRecords("Risk/MarketRiskData", false, new { id = Isin1, fintooltype = "Облигация" });
            var csv = Path.GetTempFileName();
            // Semicolon-separated with a header row; E has a sum that is not a number, and D has a
            // zero sum.
            File.WriteAllText(csv, "code;sum\nA;100\nB;200\nC;300\nD;0\nE;x\n");
            try
            {
                // Rows with no number in the sum are left out; the zero sum stays in the table.
                var portfolio = _addin.CallCom(Api, "ParseCreditRiskPortfolio", csv, true, null);
                // Expected strings list rows split by a slash and fields split by a bar, in the
                // order of the field names given.
                Assert.Equal("A|100/B|200/C|300/D|0", Rows(portfolio, "Id", "Sum"));
                // 3 positions of one group, mean defaults 3 * 0.5: the Poisson quantile 0.6 is 2 defaults; 0.65 * 300 * 2 = 390.
                Assert.Equal(390.0, _addin.CallCom(Api, "CalculateCreditRisk", portfolio, 0.6, 0.5));
                // The extended call returns the same value plus its group breakdown: 2 defaults,
                // the largest position 300 and the group sum 600 = 100 + 200 + 300.
                var risk = _addin.CallCom(Api, "CalculateCreditRiskEx", portfolio, 0.6, 0.5);
                Assert.Equal((390.0, "2|300|600"), (_addin.Com(risk, "RiskValue"), Rows(_addin.Com(risk, "Groups"), "DefaultsQty", "Max", "Sum")));
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary file never outlives the
                // test.
                File.Delete(csv);
            }
            Assert.Equal($"{Inn1}|7901", Rows(_addin.CallCom(Api, "CorpInvestClass", List(Inn1), Date), "RequestedCode", "fininstid"));
            Assert.Equal($"{Isin1}|7701|GUARANTEEDAMOUNTPCT|40", Rows(_addin.CallCom(Api, "GetRiskParams", List(Isin1), Date), "RequestedCode", "FintoolId", "Name", "Value"));
            // The instrument's own code in place of the id sent.
            Assert.Equal($"{Isin1}|2|1000|0.25", Rows(_addin.CallCom(Api, "GetLiquidityAdjustment", Isin1, Date), "ID", "Formula_ID", "Face_value", "Mean_Omega"));
            Assert.Equal($"{Isin1}|7701", Rows(_addin.CallCom(Api, "GetRuleHla", List(Isin1), Date), "RequestedCode", "fintoolId"));
            Assert.Equal($"{Isin1}|7701", Rows(_addin.CallCom(Api, "GetCapitalAdequacyFinalized", List(Isin1), Date), "RequestedCode", "FintoolId"));
            Assert.Equal($"{Isin1}|7701", Rows(_addin.CallCom(Api, "GetFiduciaryBoundaries", List(Isin1), Date), "RequestedCode", "FintoolId"));

            // A position in a currency risk factor whose log return alternates +-ln(1.01) every working day: the EMA sigma is ln(1.01),
            // VaR = z(0.95) * sigma * 1000, ES = VaR * pdf(z) / (0.05 * z); the next day's move (90.9 -> 90) revalues it by +1000 * ln(1.01).
            var day = new DateTime(2024, 3, 15);
            // About 300 calendar days ending near the valuation day, with weekends removed, give a
            // history of a little over 200 working days.
            var days = Enumerable.Range(0, 300).Select(i => day.AddMonths(-7).AddDays(i)).Where(d => d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday).ToList();
            _addin.WriteRecords("Info/Holidays", false, days.Select(d => (object)new { event_date = d }).ToArray());
            _addin.WriteRecords("Risk/VarData", true, new { id = "7801", CUR = "USD", RF = 3, TypeRF = 1 });
            _addin.WriteRecords("Info/Instruments", false, new { id = 9100, name = "USD/RUB_TOM", exch = 33 });
            // Even indices hold 90.0 and odd ones 90.9, and 90.9 / 90.0 = 1.01, so every step
            // between working days has the same size, ln(1.01) ≈ 0.0099503.
            _addin.WriteRecords("Archive/History", false, days.Select((d, i) => (object)new { time = d, last = i % 2 == 0 ? 90.0 : 90.9 }).ToArray());
            // Worksheet objects are only touched on the Excel thread; the range A1:B1 holds one
            // position (code, amount 1000) and is passed as is to the API.
            var positions = _addin.OnExcelThread(() => { var r = _addin.Host.Excel.Range("A1:B1"); r.Value = new object[,] { { Isin1, 1000.0 } }; return (object)r; });
            try
            {
                // Worked numbers: VaR = 1.6449 * 0.0099503 * 1000 ≈ 16.3668, ES ≈ 16.3668 * 0.1031
                // / (0.05 * 1.6449) ≈ 20.5247, revaluation = 1000 * ln(1.01) ≈ 9.9503. The values
                // arrive as strings, are parsed with the invariant culture and are rounded to 4
                // places before comparing.
                Assert.Equal("16.3668|20.5247|9.9503", string.Join("|", ((RennoTra.Common.ITableResult)_addin.CallCom(Api, "CalculateVarEs", positions, day, 0.95, 1)).Rows.Item(0)
                    .Values("ValueAtRisk", "ExpectedShortfall", "Revaluation").Select(v => Math.Round(double.Parse((string)v, System.Globalization.CultureInfo.InvariantCulture), 4))));
            }
            finally
            {
                // Clears the cells so the next tests on the shared workbook start with empty
                // cells.
                _addin.OnExcelThread(() => ((NetOffice.ExcelApi.Range)positions).ClearContents());
            }

            // A code that matches no instrument gives an error text instead of a table.
            Assert.Contains("Указанный инструмент не найден", Error(_addin.CallCom(Api, "GetLiquidityAdjustment", "RU0000000000", Date)));
            var range = _addin.OnExcelThread(() => (object)_addin.Host.Excel.Range("A1:C1"));
            // The position range must have exactly two columns; A1:C1 has three, and the message
            // gives that count.
            Assert.Contains("В указанном диапазоне 3 колонок, должно быть 2", Error(_addin.CallCom(Api, "CalculateVarEs", range, Date, 0.99, 1)));
        }
    }
}
