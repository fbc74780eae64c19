/*
 * Checks the scoring COM API: the test writes one or more records to each scoring, KMV, owner,
 * custom-report and non-financial source, then calls each API method and compares the fields it
 * picked. Most calls take the single-INN list or the id 7901 with Date. The custom scoring calls
 * share one calculation id written to three sources. The single non-financial record feeds several
 * methods, each of which reads one part of it. The last check is the error for an empty filter.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>ScoringComApi: scorings, KMV default probabilities, owners and non-financial indicators of companies for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class ScoringComApiTests
    {
        private const string Api = "RennoTra.ScoringComApi";
        /// <summary>
        /// The scoring-calculate answer, the scoring-ext rows and the status rows all carry this
        /// id, so a calculation that is started and one that is queried match.
        /// </summary>
        private const string Calc = "5b0e8f0a-7c2d-4e61-9a3b-2f4d6c8e1a90";
        private readonly AddinFixture _addin;

        public ScoringComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // The stored code is "x", but both scoring answers below show 7901 in the code column,
            // so the answer does not pass this field through unchanged.
            _addin.WriteRecords("Emitent/Scoring", false, new { fininstId = 7901, code = "x" });
            // Two forecast horizons and one transformed horizon give the answers "1/3" and "1"
            // below.
            _addin.WriteRecords("Emitent/ScoringExt", false, new { fininstid = 7901, code = Inn1, forecasts = new[] { new { horizon = 1 }, new { horizon = 3 } }, transformed = new[] { new { horizon = 1 } } });
            _addin.WriteRecords("Emitent/PitCoefficient", true, new { pit_coefficient = 1.25 });
            _addin.WriteRecords("Emitent/KMVEmitentDates", false, new { fininstid = 7901, date = "2024-01-09T00:00:00" });
            // Written as bare numbers and read back as a long array.
            _addin.WriteRecords("Emitent/KMVEmitents", false, 7901L, 7902L);
            _addin.WriteRecords("Emitent/KMVPD", false, new { fininstid = 7901, date = "2024-01-10T00:00:00" });
            _addin.WriteRecords("Emitent/PDMultipliers", false, new { horizon = 12 });
            // Written newest first; the history answer lists them oldest first.
            _addin.WriteRecords("Emitent/ScoringHistory", false, new { fininstId = 7901, last_reported_date = "2023-12-31T00:00:00" }, new { fininstId = 7901, last_reported_date = "2022-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/ScoringCoeffWeights", false, new { coefNameEng = "c1", source = 0 });
            _addin.WriteRecords("Emitent/ScoringStats", false, new { sector = "s1", source = 0 });
            _addin.WriteRecords("Emitent/ScoringExtStats", false, new { horizon = 1, sector = "s1", source = 0 });
            _addin.WriteRecords("Emitent/ScoringScale", false, new { scaleType = "Global" });
            _addin.WriteRecords("Emitent/ScoringSectorWeights", false, new { sector = "s1", source = 0 });
            _addin.WriteRecords("Emitent/ScoringSlopes", true, new { slope = 0.75 });
            // The two entries share one name, and both come back ("c1/c1").
            _addin.WriteRecords("Emitent/ScoringTransformants", true, new { transformants = new[] { new { coefNameEng = "c1" }, new { coefNameEng = "c1" } } });
            _addin.WriteRecords("Emitent/ScoringExtHistory", false, new { fininstId = 7901, inn = Inn1, sector = "s1", last_reported_date = "2023-12-31T00:00:00", values = new { } });
            _addin.WriteRecords("Emitent/ScoringExtFields", false, new { name = "f1", description = "Поле" });
            // Two empty owner entries give two owner rows; the empty graph gives one row for the
            // company alone.
            _addin.WriteRecords("Scoring/company-main-owners", false, new { company_inn = Inn1, company_shortname = "Компания1", mainowners = new[] { new { }, new { } }, maingraph = new object[0] });
            _addin.WriteRecords("Scoring/corrected-pd", false, new { company_inn = Inn1, company_shortname = "Компания1" });
            _addin.WriteRecords("Scoring/rating-contribution", false, new { company_inn = Inn1, subsections = new[] { new { }, new { } } });
            _addin.WriteRecords("custom-reports/scoring-calculate", true, new { calculationId = Calc });
            _addin.WriteRecords("custom-reports/scoring", false, new { fininstid = 7901, grade_probabilities = new[] { new { grade = "A", probability = 0.4 } }, grade_probabilities_ru = new[] { new { grade = "A", probability = 0.4 } } });
            _addin.WriteRecords("custom-reports/scoring-ext", false, new { calculationId = Calc, fininstid = 7901 });
            _addin.WriteRecords("custom-reports/calculation-status", false, new { calculationId = Calc, status = 2 });
            // A single record feeds the lists, risk factors, court cases, grade stats and factor
            // calls below, and each call reads a different part of it.
            _addin.WriteRecords("Scoring/non-financial-indicators", true, new
            {
                nonFinancialData = new { lists = new[] { "Список1" }, riskFactors = new[] { "Фактор1", "Фактор2" },
                    defendant = new[] { new { year = "2023", value = "2" } }, plaintiff = new[] { new { year = "2023", value = "5" } } },
                likelihood = new { A = 0.1, B = 0.2 }, prior = new { A = 0.3, B = 0.4 }, posterior = new { A = 0.5, B = 0.6 },
                likelihoodFactors = new { strategic = new[] { 1.0, 2.0 }, systemic = new[] { 1.0, 2.0 }, monopoly = new[] { 1.0, 2.0 }, hasContracts = new[] { 1.0, 2.0 },
                    contractsSum = new[] { 1.0, 2.0 }, age = new[] { 1.0, 2.0 }, defendantEquity = new[] { 1.0, 2.0 }, plaintiffEquity = new[] { 1.0, 2.0 } },
                indices = new { consolidatedIndicator = new { description = "Сводный", value = "10" }, indexOfDueDiligence = new { indexDesc = "ИДО", index = "20" },
                    failureScore = new { failureScoreDesc = "ИФР", failureScoreValue = "30" }, paymentIndex = new { paymentIndexDesc = "ИПД", paymentIndexValue = "40" } },
                factors = new { defendantEquity = 0.1, plaintiffDefendant = 0.2, hasContracts = true, contractsSumLn = 3.5, age = 12.0, isStrategic = false, isSystemic = true, isMonopoly = false }
            });
            var cmp = List(Inn1);

            Assert.Equal("7901|7901", Rows(_addin.CallCom(Api, "GetScoringByIds", List(7901), Date), "fininstId", "code"));
            Assert.Equal("7901|7901", Rows(_addin.CallCom(Api, "GetScoringByCodes", cmp, Date), "fininstId", "code"));
            // RequestedType names the kind of code sent: fininstid for an id and INN for an INN
            // (next line).
            Assert.Equal($"7901|fininstid|7901", Rows(_addin.CallCom(Api, "GetScoringExtByIds", List(7901), Date), "RequestedCode", "RequestedType", "fininstid"));
            Assert.Equal($"{Inn1}|INN|7901", Rows(_addin.CallCom(Api, "GetScoringExtByCodes", cmp, Date), "RequestedCode", "RequestedType", "fininstid"));
            Assert.Equal("1/3", Rows(_addin.CallCom(Api, "GetScoringForecastsExtByCode", Inn1, Date, 0), "horizon"));
            Assert.Equal("1", Rows(_addin.CallCom(Api, "GetScoringTransformedExtByCode", Inn1, Date, 0), "horizon"));
            Assert.Equal(1.25, _addin.CallCom(Api, "PitCoefficient", Date));
            // The ids come back in the order they were written.
            Assert.Equal(new long[] { 7901, 7902 }, _addin.CallCom(Api, "KmvEmitents"));
            // Each row names the item of the request it answers.
            foreach (var (method, args, fields, rows) in new (string, object[], string[], string)[] {
                ("KmvEmitentDates", new object[] { List(7901) }, new[] { "fininstid", "date" }, "7901|2024-01-09"),
                ("KmvPd", new object[] { List(7901), Date }, new[] { "fininstid", "date" }, "7901|2024-01-10"),
                ("GetPDMultipliers", new object[0], new[] { "horizon" }, "12"),
                ("GetScoringCoeffWeights", new object[] { 0 }, new[] { "coefNameEng", "source" }, "c1|0"),
                ("GetScoringStats", new object[] { "s1" }, new[] { "sector", "source" }, "s1|0"),
                ("GetScoringExtStats", new object[] { 1, "s1" }, new[] { "horizon", "sector" }, "1|s1"),
                ("GetScoringScale", new object[] { 0 }, new[] { "scaleType" }, "Global"),
                ("GetScoringSectorWeights", new object[] { 0 }, new[] { "sector", "source" }, "s1|0"),
                ("GetScoringTransformants", new object[] { "c1", Date }, new[] { "coefNameEng" }, "c1/c1"),
                ("GetCustomScoringExt", new object[] { Calc, cmp, Date, 0 }, new[] { "calculationId", "fininstid" }, Calc + "|7901"),
                ("CalculateCustomScoring", new object[] { cmp, 0 }, new[] { "calculationId" }, Calc),
                ("GetCalculationStatus", new object[] { "status = 2" }, new[] { "calculationId", "status" }, Calc + "|2") })
                Assert.Equal(rows, Rows(_addin.CallCom(Api, method, args), fields));
            // A single number, not a table.
            Assert.Equal(0.75, _addin.CallCom(Api, "GetScoringSlopes", 0));
            // The company's code on each row, by report date.
            Assert.Equal("7901|2022-12-31/7901|2023-12-31", Rows(_addin.CallCom(Api, "GetScoringHistory", List(7901), Date), "code", "last_reported_date"));
            // Here the code column holds the INN from the record, not the id.
            Assert.Equal($"{Inn1}|7901|s1|2023-12-31", Rows(_addin.CallCom(Api, "GetScoringExtHistory", cmp, Date), "code", "fininstId", "sector", "last_reported_date"));
            Assert.Equal("f1|Поле", Rows(_addin.CallCom(Api, "GetScoringExtFields"), "name", "description"));
            // A row an owner, or the company alone when it has none (the graph).
            Assert.Equal($"{Inn1}|7901|Компания1/{Inn1}|7901|Компания1", Rows(_addin.CallCom(Api, "GetCompanyOwners", cmp), "RequestedCode", "FininstId", "company_shortname"));
            Assert.Equal($"{Inn1}|7901", Rows(_addin.CallCom(Api, "GetCompanyOwnersGraph", cmp), "RequestedCode", "FininstId"));
            Assert.Equal($"{Inn1}|7901|Компания1", Rows(_addin.CallCom(Api, "GetCorrectedPD", cmp), "RequestedCode", "FininstId", "company_shortname"));
            Assert.Equal($"{Inn1}|7901/{Inn1}|7901", Rows(_addin.CallCom(Api, "GetRatingContribution", cmp), "RequestedCode", "FininstId"));
            // The nested grade array comes back as one text cell: a tab-separated table with its
            // own header that repeats fininstId, with rows split by newlines.
            Assert.Equal("7901|fininstId\tgrade\tprobability\n7901\tA\t0.4", Rows(_addin.CallCom(Api, "GetCustomScoring", Calc, cmp, Date, 0), "fininstid", "grade_probabilities"));
            Assert.Equal($"7901|Список1|{Inn1}", Rows(_addin.CallCom(Api, "GetCompanyLists", Inn1), "FininstId", "ListName", "RequestedCode"));
            Assert.Equal("Фактор1/Фактор2", Rows(_addin.CallCom(Api, "GetCompanyRiskFactors", Inn1), "RiskFactor"));
            // The defendant and plaintiff counts for the same year meet on one row.
            Assert.Equal("2023|2|5", Rows(_addin.CallCom(Api, "GetCompanyCourtCases", Inn1), "Year", "Defendant", "Plaintiff"));
            // One row for each key of likelihood/prior/posterior; the Age column takes the age
            // factors in order, 1 for A and 2 for B.
            Assert.Equal("A|0.1|0.3|0.5|1/B|0.2|0.4|0.6|2", Rows(_addin.CallCom(Api, "GetGradeStats", Inn1), "Grade", "Likelihood", "Prior", "Posterior", "Age"));
            // Only rows 0, 6 and 11 of the factor table are compared; booleans show as True/False
            // with an empty description.
            Assert.Equal("ConsolidatedIndicator|10|Сводный/HasContracts|True|/IsMonopoly|False|",
                string.Join("/", Rows(_addin.CallCom(Api, "GetNonFinancialFactors", Inn1), "Name", "Value", "Description").Split('/').Where((r, k) => k == 0 || k == 6 || k == 11)));

            // An empty filter string counts as a missing argument.
            Assert.EndsWith("Аргумент \"filter\" не указан", Error(_addin.CallCom(Api, "GetCalculationStatus", "")));
        }
    }
}
