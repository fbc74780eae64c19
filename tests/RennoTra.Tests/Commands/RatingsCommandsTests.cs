using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Forms;
using RennoTra.Models;
using Xunit;
using static RennoTra.Tests.Commands.UnloadingsCommandsTests;

namespace RennoTra.Tests.Commands
{
    /// <summary>The ribbon's ratings and credit risk commands (Commands/RatingsCreditRisk), run from their menu entries with data from the DataHub stand-in.</summary>
    [Collection(AddinFixture.Collection)]
    public class RatingsCommandsTests
    {
        /// <summary>
        /// Shared by every test class in AddinFixture.Collection, so xUnit runs those tests one at
        /// a time against the same add-in.
        /// </summary>
        private readonly AddinFixture _addin;

        public RatingsCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            // Runs before every test in this class, because xUnit constructs the class anew for
            // each test.
            UnloadingsCommandsTests.Start(addin);
        }

        /// <summary>
        /// Forwards to Commands.Run and leaves its last argument at Commands.Run's default. The
        /// lastCell values the tests pass follow their record counts: A3 where two records are
        /// expected, A4 where three are.
        /// </summary>
        private Dictionary<string, object> Run<TForm>(string command, Action<TForm> fill, string lastCell) where TForm : Form
            => Commands.Run(_addin, command, fill, lastCell);

        [Fact]
        public void AggregationScaleRatiosListsTheRatiosWithoutAForm()
        {
            _addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 1, name = "RU-BIG3" }, new { id = 2, name = "BIG3-RU" });

            // Calls Commands.Run directly rather than Run so it can pass false as the last
            // argument; Form stands in for a form type and the fill action is null.
            var sheet = Commands.Run<Form>(_addin, "AggregationScaleRatios", null, "B3", false);

            // Names come out in the order the records were written: id 1 first, then id 2.
            Assert.Equal("RU-BIG3|BIG3-RU", Column(sheet, "name"));
        }

        [Fact]
        public void AggregationScaleListsListsTheLinesOfEveryRatioNumberedFromOne()
        {
            _addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 1, name = "RU-BIG3" }, new { id = 2, name = "BIG3-RU" });
            // Ratio 1 gets two lines and ratio 2 gets one, so the line numbering must restart for
            // the second ratio.
            _addin.WriteRecords("Rating/AggregationScaleRatio", false,
                new { id = 1, ru_level = 1, big3_level = 2, final_level = 1 }, new { id = 1, ru_level = 2, big3_level = 3, final_level = 2 }, new { id = 2, ru_level = 5, big3_level = 5, final_level = 5 });

            var sheet = Run<UniversalNonmodalForm>("AggregationScaleLists", null, "A4");

            // Numbered within each ratio: ratio 1's lines are 1 and 2, and ratio 2's single line
            // starts again at 1.
            Assert.Equal("1|2|1", Column(sheet, "Номер строки"));
            Assert.Equal("1|2|5", Column(sheet, "Уровень рейтинга по шкале RU"));
            // The final levels happen to equal the RU levels here, while the BIG3 levels (2, 3, 5)
            // differ.
            Assert.Equal("1|2|5", Column(sheet, "Результирующий уровень рейтинга"));
        }

        [Theory]
        [InlineData("CompanyRatingLists", "ACRA")]
        [InlineData("InstrumentRatingLists", "EXPERT")]
        public void RatingListsListTheRatingsOfTheirObjects(string command, string rating)
        {
            // Both theory cases read the same list 5, which holds one rating for companies and one
            // for instruments.
            _addin.WriteRecords("Rating/AggregationLists", false, new { id = 5, list_name = "Стандартный" });
            _addin.WriteRecords("Rating/AggregationList", false,
                new { id = 5, id_rating = 11, id_scale = 1, code_name = "ACRA", aggregation_type = "RU" }, new { id = 5, id_rating = 12, id_scale = 2, code_name = "EXPERT", aggregation_type = "RU" });
            // The for_company and for_instrument flags decide which command shows a rating: ACRA
            // is for companies only, EXPERT for instruments only.
            _addin.WriteRecords("Rating/ListRatings", false, new { id = 11, code_name = "ACRA", for_company = 1, for_instrument = 0 }, new { id = 12, code_name = "EXPERT", for_company = 0, for_instrument = 1 });

            // B2 as the last cell matches the single rating each command is expected to list.
            var sheet = Run<UniversalNonmodalForm>(command, null, "B2");

            Assert.Equal(rating, Column(sheet, "Кодовое наименование рейтинга"));
            // The list name reaches each row through the shared id 5 of the list and its entries.
            Assert.Equal("Стандартный", Column(sheet, "Наименование списка рейтингов"));
        }

        [Fact]
        public void MultipliersListsTheMultipliersOfTheCompaniesByDate()
        {
            Companies(_addin);
            _addin.WriteRecords("Emitent/MultipliersList", false, new { id = 1, code = "PE", shortname = "P/E" });
            // Both the records and the requested codes put Бета (102) first.
            _addin.WriteRecords("Emitent/Multipliers", false,
                new { fininstId = 102, dt = "2024-01-11T00:00:00", fininstIds = 102 }, new { fininstId = 101, dt = "2024-01-10T00:00:00", fininstIds = 101 });

            // The codes are entered Бета first; the assertions below show the rows still come out
            // Альфа first.
            var sheet = Run<MultipliersSettingsForm>("Multipliers", f => Commands.Codes(_addin, f, "7700000023", "7700000016"), "A3");

            Assert.Equal("Альфа|Бета", Column(sheet, "Краткое наименование"));
            // Each date follows its company: 2024-01-10 belongs to 101 (Альфа), 2024-01-11 to 102
            // (Бета).
            Assert.Equal("2024-01-10|2024-01-11", Column(sheet, "dt"));
        }

        [Fact]
        public void MultipliersTradeStatListsTheStatisticsOfThePeriod()
        {
            Companies(_addin);
            // Both statistics dates fall inside the January 2024 period the form is given below,
            // so both records are expected.
            _addin.WriteRecords("Emitent/MultipliersTradeStatistics", false,
                new { fininstId = 101, fintoolId = 501, dt = "2024-01-10T00:00:00", fininstIds = 101 }, new { fininstId = 102, fintoolId = 502, dt = "2024-01-11T00:00:00", fininstIds = 102 });

            var sheet = Run<ObjectsPeriodFieldsSettingsForm>("MultipliersTradeStat", f =>
            {
                Commands.Codes(_addin, f, "7700000016", "7700000023");
                // The period spans the whole of January 2024, covering the dates on 10 and 11
                // January.
                Commands.Period(f, new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
            }, "A3");

            // Each instrument id follows its company: 501 goes with 101 (Альфа), 502 with 102
            // (Бета).
            Assert.Equal("501|502", Column(sheet, "fintoolId"));
            Assert.Equal("Альфа|Бета", Column(sheet, "Краткое наименование"));
        }

        [Fact]
        public void MsfoReportsListListsTheReportsOfTheCompanies()
        {
            Companies(_addin);
            _addin.WriteRecords("Emitent/MSFOReportList", false,
                new { fininstId = 101, inn = "7700000016", period_date = "2023-12-31T00:00:00", period_name = "2023" }, new { fininstId = 102, inn = "7700000023", period_date = "2022-12-31T00:00:00", period_name = "2022" });

            // The codes are entered Бета first, while the rows below put 7700000016 first.
            var sheet = Run<MsfoReportsListSettingsForm>("MsfoReportsList", f => Commands.Codes(_addin, f, "7700000023", "7700000016"), "A3");

            Assert.Equal("7700000016|7700000023", Column(sheet, "inn"));
            // Each period stays paired with its INN: 2023 with 7700000016 and 2022 with
            // 7700000023.
            Assert.Equal("2023|2022", Column(sheet, "period_name"));
        }

        [Fact]
        public void EmitentMsfoReportsWritesTheReportsOfEveryListedPeriod()
        {
            Companies(_addin);
            // These list entries give each company one period date, which matches the balanceDate
            // of that company's report below.
            _addin.WriteRecords("Emitent/MSFOReportList", false,
                new { fininstId = 101, period_date = "2023-12-31T00:00:00" }, new { fininstId = 102, period_date = "2022-12-31T00:00:00" });
            _addin.WriteRecords("Emitent/MSFOReport", false,
                new { fininstId = 101, shortname_rus = "Альфа", period_name = "2023", period_begin = "2023-01-01T00:00:00", balanceDate = "2023-12-31T00:00:00" },
                new { fininstId = 102, shortname_rus = "Бета", period_name = "2022", period_begin = "2022-01-01T00:00:00", balanceDate = "2022-12-31T00:00:00" });

            // The form's report type is left as it is, so the command reads the Emitent/MSFOReport
            // records.
            var sheet = Run<MsfoReportSettingsForm>("EmitentMSFOReports", f => Commands.Codes(_addin, f, "7700000016", "7700000023"), "A3");

            Assert.Equal("Альфа|Бета", Column(sheet, "shortname_rus"));
            Assert.Equal("2023|2022", Column(sheet, "period_name"));
        }

        [Theory]
        [InlineData(MSFOReportType.Extended, "MSFOExtendedReport")]
        [InlineData(MSFOReportType.Bank, "MSFOBankReport")]
        public void EmitentMsfoReportsOfAChosenTypeComeFromItsListAndReports(MSFOReportType type, string report)
        {
            Companies(_addin);
            // The endpoint names come from the theory's report name, such as
            // Emitent/MSFOExtendedReportList and Emitent/MSFOExtendedReport for the extended type.
            _addin.WriteRecords($"Emitent/{report}List", false, new { fininstId = 101, period_date = "2023-12-31T00:00:00" }, new { fininstId = 102, period_date = "2022-12-31T00:00:00" });
            // These records use lower-case fininstid and list Бета first, unlike the default
            // report's records.
            _addin.WriteRecords($"Emitent/{report}", false,
                new { fininstid = 102, shortname_rus = "Бета", period_begin = "2022-01-01T00:00:00", balanceDate = "2022-12-31T00:00:00" },
                new { fininstid = 101, shortname_rus = "Альфа", period_begin = "2023-01-01T00:00:00", balanceDate = "2023-12-31T00:00:00" });

            var sheet = Run<MsfoReportSettingsForm>("EmitentMSFOReports", f =>
            {
                Commands.Codes(_addin, f, "7700000023", "7700000016");
                ((ComboBox)f.Controls.Find("ReportType", true).Single()).SelectedItem = type;
            }, "A3");

            // The periods of the type's own list; by company name, whatever order the codes are in.
            Assert.Equal("Альфа|Бета", Column(sheet, "shortname_rus"));
            // Each period_begin follows its company: 2023-01-01 for Альфа and 2022-01-01 for Бета.
            Assert.Equal("2023-01-01|2022-01-01", Column(sheet, "period_begin"));
        }

        [Fact]
        public void EmitentRsbuReportLaysTheReportsOfTheCheckedQuartersOutVertically()
        {
            Companies(_addin);
            // Written with no records; the command requests this endpoint as well.
            _addin.WriteRecords("custom-reports/rsbu-report-list", false);
            _addin.WriteRecords("Emitent/RSBUReportList", false,
                new { fininstId = 101, period_date = "2023-12-31T00:00:00", period_name = "2023" }, new { fininstId = 102, period_date = "2023-12-31T00:00:00", period_name = "2023" });
            _addin.WriteRecords("Emitent/RSBUReport", false,
                new { fininstId = 101, inn = "7700000016", period_name = "2023", balanceDate = "2023-12-31T00:00:00" },
                new { fininstId = 102, inn = "7700000023", period_name = "2023", balanceDate = "2023-12-31T00:00:00" });

            var sheet = Run<RsbuReportSettingsForm>("EmitentRsbuReport", f =>
            {
                Commands.Codes(_addin, f, "7700000016", "7700000023");
                var quarters = (ListView)f.Controls.Find("lvQuarters", true)[0];
                // The quarters are filled in after the codes are entered, so the test waits up to
                // 30 seconds for at least one to appear.
                Assert.True(_addin.Host.WaitUntil(() => quarters.Items.Count > 0, TimeSpan.FromSeconds(30)));
                quarters.Items[0].Checked = true;
            }, "C9");

            // In the vertical layout row 1 starts with the "Поле" header, followed by one column
            // per report headed "INN - period".
            Assert.Equal("7700000016 - 2023|7700000023 - 2023", Commands.Row(sheet, 1).Substring("Поле|".Length));
            // Row 5 is the inn field, with one value under each report's column.
            Assert.Equal("inn|7700000016|7700000023", Commands.Row(sheet, 5));
        }

        /// <summary>A company added after a quarter is checked reloads the quarters, and the checked one stays checked.</summary>
        [Fact]
        public void EmitentRsbuReportKeepsTheCheckedQuarterWhenACompanyIsAdded()
        {
            Companies(_addin);
            _addin.WriteRecords("custom-reports/rsbu-report-list", false);
            // Only company 102 has a 2021 report, so adding it adds a second quarter to the list.
            _addin.WriteRecords("Emitent/RSBUReportList", false,
                new { fininstId = 101, period_date = "2022-12-31T00:00:00", period_name = "2022" }, new { fininstId = 102, period_date = "2022-12-31T00:00:00", period_name = "2022" },
                new { fininstId = 102, period_date = "2021-12-31T00:00:00", period_name = "2021" });
            _addin.WriteRecords("Emitent/RSBUReport", false,
                new { fininstId = 101, inn = "7700000016", period_name = "2022", balanceDate = "2022-12-31T00:00:00" },
                new { fininstId = 102, inn = "7700000023", period_name = "2022", balanceDate = "2022-12-31T00:00:00" });

            var sheet = Run<RsbuReportSettingsForm>("EmitentRsbuReport", f =>
            {
                // Looked up before any code is entered so the same control can be watched across
                // the reload.
                var quarters = (ListView)f.Controls.Find("lvQuarters", true)[0];
                Commands.Codes(_addin, f, "7700000016");
                Assert.True(_addin.Host.WaitUntil(() => quarters.Items.Count > 0, TimeSpan.FromSeconds(30)));
                // With only Альфа entered, the first quarter is 2022, the only one it has.
                quarters.Items[0].Checked = true;
                Commands.Codes(_addin, f, "7700000016", "7700000023");
                // Waiting for exactly two quarters confirms the list was reloaded for both
                // companies before the form is submitted.
                Assert.True(_addin.Host.WaitUntil(() => quarters.Items.Count == 2, TimeSpan.FromSeconds(30)));
            }, "C9");

            // Both reports are for 2022, the quarter checked before the reload; company 102's 2021
            // report does not appear.
            Assert.Equal("7700000016 - 2022|7700000023 - 2022", Commands.Row(sheet, 1).Substring("Поле|".Length));
        }

        [Fact]
        public void EmitentRsbuReportLaysTheReportsOutHorizontallyByInnWithTheirLineValues()
        {
            Companies(_addin);
            _addin.WriteRecords("custom-reports/rsbu-report-list", false);
            _addin.WriteRecords("Emitent/RSBUReportList", false,
                new { fininstId = 101, period_date = "2023-12-31T00:00:00" }, new { fininstId = 102, period_date = "2023-12-31T00:00:00" });
            // The report line with code 1110 holds 7 for Бета and 5 for Альфа, and Бета is written
            // first.
            _addin.WriteRecords("Emitent/RSBUReport", false,
                new { fininstId = 102, inn = "7700000023", balanceDate = "2023-12-31T00:00:00", Rows = new[] { new { Code = "1110", Value = 7 } } },
                new { fininstId = 101, inn = "7700000016", balanceDate = "2023-12-31T00:00:00", Rows = new[] { new { Code = "1110", Value = 5 } } });

            var sheet = Run<RsbuReportSettingsForm>("EmitentRsbuReport", f =>
            {
                Commands.Codes(_addin, f, "7700000023", "7700000016");
                var quarters = (ListView)f.Controls.Find("lvQuarters", true)[0];
                Assert.True(_addin.Host.WaitUntil(() => quarters.Items.Count > 0, TimeSpan.FromSeconds(30)));
                quarters.Items[0].Checked = true;
                ((RadioButton)f.Controls.Find("rbHorizontal", true)[0]).Checked = true;
                // Every field of the 2012 forms, the report lines among them.
                ((TabControl)f.Controls.Find("tabControl1", true)[0]).SelectedIndex = 3;
                Click(f.Controls.Find("columnsControl1", true)[0], "btnAddAll");
            }, "A3");

            // Rows come out Альфа's INN first, although both the codes and the records put Бета
            // first.
            Assert.Equal("7700000016|7700000023", Column(sheet, "inn"));
            Assert.Equal("5|7", Column(sheet, "Нематериальные активы (2012)"));
        }
    
        [Fact]
        public void CompanyAggregatedRatingsListsTheRatingsOfTheCompaniesByAgency()
        {
            Companies(_addin);
            _addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 1, name = "RU-BIG3" }, new { id = 2, name = "BIG3-RU" });
            _addin.WriteRecords("Rating/ListScales", false, new { id = 1, name = "Нац" });
            _addin.WriteRecords("Rating/AggregationLists", false, new { id = 1, list_name = "Стандартный" });
            _addin.WriteRecords("Rating/AggregationList", false, new { id = 1, id_rating = 11, id_scale = 1, code_name = "ACRA", aggregation_type = "RU" });
            _addin.WriteRecords("Rating/ListRatings", false, new { id = 11, rating_id = 11, scale_id = 1, code_name = "ACRA", for_company = 1, for_instrument = 0, aggregation_type = "RU" });
            // Both ratings come from agency rating 11 (ACRA), and Бета's record is written first.
            _addin.WriteRecords("Rating/CustomAggCompanyByAgency", false,
                new { FininstId = 102, RatingId = 11, RatingValue = "A(RU)", fininstIds = 102 }, new { FininstId = 101, RatingId = 11, RatingValue = "AA(RU)", fininstIds = 101 });

            var sheet = Run<CompanyAggregatedRatingsForm>("CompanyAggregatedRatings", f => Commands.Codes(_addin, f, "7700000016", "7700000023"), "A3");

            // In the order of the requested companies.
            Assert.Equal("Альфа|Бета", Column(sheet, "Наименование компании"));
            // AA(RU) belongs to Альфа (101) and A(RU) to Бета (102), so the values follow the
            // companies' order.
            Assert.Equal("AA(RU)|A(RU)", Column(sheet, "Значение рейтинга"));
        }
    }
}
