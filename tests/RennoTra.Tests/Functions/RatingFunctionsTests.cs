/*
 * Checks the rating and multiplier functions, and holds RatingRecords, the shared records and
 * helpers that the classification and emitent tests also use. The constructor writes companies,
 * instruments, a rating scale, three ratings from two agencies, one aggregation scale ratio and
 * one aggregation list, then a sheet whose calls come from C4. Functions that write tables return
 * their top-left value to the calling cell and put the rest on the sheet, which Cells reads back.
 * Functions that return arrays are read with Rows, and wrong arguments are checked through #VALUE!
 * and the last logged error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDna.Integration;
using ExcelHost;
using Xunit;

namespace RennoTra.Tests.Functions
{
    /// <summary>The ratings and multipliers worksheet functions, called from cell C4 through the host.</summary>
    [Collection(AddinFixture.Collection)]
    public class RatingFunctionsTests
    {
        private static readonly DateTime D = new DateTime(2024, 3, 1);
        private readonly AddinFixture _addin;

        public RatingFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            RatingRecords.Write(addin);
            addin.WriteRecords("Rating/ListScales", false, new { id = 1, shortname_rus = "Нац", aggregation_type = "RU" });
            // There are two company ratings, AKRA-NAT and EXP-NAT, and one instrument rating,
            // AKRA-BOND, all on scale 1. Their ids 11, 12 and 21 are what the hid fields of the
            // rating records point to.
            addin.WriteRecords("Rating/ListRatings", false,
                new { id = 11, rating_id = 111, code_name = "AKRA-NAT", agency_eng = "AKRA", for_company = 1, scale_id = 1, term_type_name = "Долгосрочный" },
                new { id = 12, rating_id = 112, code_name = "EXP-NAT", agency_eng = "Expert RA", for_company = 1, scale_id = 1, term_type_name = "Долгосрочный" },
                new { id = 21, rating_id = 121, code_name = "AKRA-BOND", agency_eng = "AKRA", for_instrument = 1, scale_id = 1, term_type_name = "Долгосрочный" });
            addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 3, name = "Банки" });
            addin.WriteRecords("Rating/AggregationLists", false, new { id = 1, list_name = "Стандартный" });
            addin.NewSheet("C4");
        }

        [Fact]
        public void CompanyRatingsAggGivesTheScalesOfEachCompany()
        {
            _addin.WriteRecords("Rating/CompanyRatingsAgg", false,
                new { code = "6402", company_name = "Газ1", agg_l26 = "A(RU)", agg_n26 = 17 },
                new { code = "6401", company_name = "Банк1", agg_l26 = "AA(RU)", agg_n26 = 20 });

            var result = _addin.Call("CompanyRatingsAgg", _addin.Column("A10", "6401", "6402"), D, null, null, null, null, null, new object[] { "AGG_L26", "AGG_N26" });

            // Rows follow the codes as given, 6401 then 6402, not the order of the records. Each
            // row holds the company name followed by the two requested scale fields.
            Assert.Equal("Банк1|AA(RU)|20/Газ1|A(RU)|17", RatingRecords.Rows(result));
        }

        [Fact]
        public void CompanyRatingsCustomAggWritesTheAggregateOfEachCompany()
        {
            _addin.WriteRecords("Rating/CustomAggCompany", false,
                new { FininstId = "6401", AggregatedRatingLevel = 20, RatingCode = "AKRA-NAT", RatingValue = "AA(RU)", RatingScaleId = "3" },
                new { FininstId = "6402", AggregatedRatingLevel = 17, RatingCode = "EXP-NAT", RatingValue = "ruA", RatingScaleId = "3" });

            // The call returns the FinInstID title, and the two companies fill rows 5 and 6.
            // CRAcode shows AKRA and EXP, the part of each RatingCode before the hyphen, not the
            // agency_eng names.
            Assert.Equal("FinInstID", _addin.Call("CompanyRatingsCustomAgg", _addin.Column("A10", "6401", "6402"), D, null, null, null, null, null, null, null, null,
                new object[] { "FinInstID", "RatingCode", "CRAcode", "AggNm" }, 1.0));
            Assert.Equal("6401|AKRA-NAT|AKRA|AA(RU)/6402|EXP-NAT|EXP|ruA", RatingRecords.Cells(_addin, 5, 6, "C", "D", "E", "F"));
        }

        [Fact]
        public void CompanyRatingsWritesTheCompanysRatingsByDateOrInTheRequestedOrder()
        {
            _addin.WriteRecords("Rating/CompanyRatings", false,
                new { fininstid = 6401, hid = 11, code_name = "AKRA-NAT", value = "AA(RU)", forecast = "Стабильный", change = "Подтвержден", date_award = "2023-05-01" },
                new { fininstid = 6401, hid = 12, code_name = "EXP-NAT", value = "ruAA", forecast = "Позитивный", change = "Повышен", date_award = "2022-01-10" });

            // With "*" every rating is written, oldest award first, under a title row that starts
            // with the returned Name.
            Assert.Equal("Name", _addin.Call("CompanyRatings", "6401", "FININSTID", D, "*"));
            Assert.Equal("EXP-NAT|ruAA|Позитивный|Повышен|2022-01-10/AKRA-NAT|AA(RU)|Стабильный|Подтвержден|2023-05-01",
                RatingRecords.Cells(_addin, 5, 6, "C", "D", "E", "F", "G"));
            // A list of ratings keeps its own order; an unknown rating is the argument's error.
            Assert.Equal("AKRA-NAT", _addin.Call("CompanyRatings", "6401", "FININSTID", D, new object[] { "AKRA-NAT", "12" }, new object[] { "Name", "Last" }, null, false));
            // With false as the last argument no title row is written, so AKRA-NAT takes row 4 and
            // EXP-NAT, found by its id "12", takes row 5. C4 reads empty because the calling
            // cell's value is the returned AKRA-NAT.
            Assert.Equal("|AA(RU)/EXP-NAT|ruAA", RatingRecords.Cells(_addin, 4, 5, "C", "D"));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CompanyRatings", "6401", "FININSTID", D, "NO-SUCH"));
        }

        [Fact]
        public void CompanyRatingsHistoryWritesTheHistoryAndRejectsABadEndDate()
        {
            _addin.WriteRecords("Rating/CompanyRatingsHist", false,
                new { fininstid = 6401, hid = 11, agency = "AKRA", rating = "AKRA-NAT", last = "AA(RU)", forecast = "Стабильный", change = "Повышен", date_award = "2023-05-01" },
                new { fininstid = 6401, hid = 11, agency = "AKRA", rating = "AKRA-NAT", last = "AA-(RU)", forecast = "Стабильный", change = "Присвоен", date_award = "2022-05-01" });

            // The Name and Date columns are always added.
            Assert.Equal("Last", _addin.Call("CompanyRatingsHistory", "6401", "FININSTID", D, new DateTime(2022, 1, 1), "*", "Last"));
            // Only Last was asked for, yet Name and Date follow it in the title row, and the rows
            // run from the newest award to the oldest.
            Assert.Equal("|Name|Date/AA(RU)|AKRA-NAT|2023-05-01/AA-(RU)|AKRA-NAT|2022-05-01", RatingRecords.Cells(_addin, 4, 6, "C", "D", "E"));
            // Text that is not a date in the third argument gives #VALUE!.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CompanyRatingsHistory", "6401", "FININSTID", "not a date"));
        }

        [Fact]
        public void CompanyRatingsTableWritesABlockOfFieldsPerRatingUnderItsTitle()
        {
            _addin.WriteRecords("Rating/CompanyRatingsTable", false,
                new { code = "6401", code_name = "AKRA-NAT", id_rating = 11, company_name = "Банк1", last = "AA(RU)", last_dt = "2023-05-01" },
                new { code = "6402", code_name = "EXP-NAT", id_rating = 12, company_name = "Газ1", last = "ruA", last_dt = "2022-01-10" });

            // Each rating gets a block of two columns, D–E for AKRA-NAT and F–G for EXP-NAT, with
            // its title two rows above the calling cell and the field titles one row above. Column
            // C holds the company name, and a company without a rating leaves that block empty.
            Assert.Equal("Банк1", _addin.Call("CompanyRatingsTable", _addin.Column("A10", "6401", "6402"), D, new object[] { "AKRA-NAT", "EXP-NAT" }, new object[] { "Last", "LastDate" }));
            Assert.Equal("AKRA-NAT|EXP-NAT", RatingRecords.Cells(_addin, 2, 2, "D", "F"));
            Assert.Equal("Имя|Посл|Дата.посл|Посл|Дата.посл/|AA(RU)|2023-05-01||/Газ1|||ruA|2022-01-10",
                RatingRecords.Cells(_addin, 3, 5, "C", "D", "E", "F", "G"));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CompanyRatingsTable", "6401", D, "NO-SUCH"));
        }

        [Fact]
        public void CompanyRatingsTableGroupsTheRatingsAboveTheirTitles()
        {
            _addin.WriteRecords("Rating/CompanyRatingsTable", false,
                new { code = "6401", code_name = "AKRA-NAT", id_rating = 11, last = "AA(RU)", last_dt = "2023-05-01" });
            var fields = new object[] { "Last", "LastDate" };

            // Agencies in descending order, each over the blocks of its ratings.
            Assert.Equal("Банк1", _addin.Call("CompanyRatingsTable", "6401", D, "*", fields, null, null, null, null, null, "A2"));
            // With "A2", the agencies take row 1 above the rating titles in row 2. Only AKRA-NAT
            // has a value for 6401, so the EXP-NAT block in row 4 stays empty.
            Assert.Equal("Expert RA|AKRA/EXP-NAT|AKRA-NAT", RatingRecords.Cells(_addin, 1, 2, "D", "F"));
            Assert.Equal("||AA(RU)|2023-05-01", RatingRecords.Cells(_addin, 4, 4, "D", "E", "F", "G"));
            // A wrong grouping is logged, and the ratings stay ungrouped.
            Assert.Equal("Банк1", _addin.Call("CompanyRatingsTable", "6401", D, "*", fields, null, null, null, null, null, "A3"));
            // The logged error marks the 3 as the point where reading the grouping failed, and the
            // call still returns the company name.
            Assert.Contains("'A'-->3<--''", RatingRecords.LastError());
            // The group row needs a row above the rating titles.
            _addin.NewSheet("C3");
            // From C3, the rating titles and field titles take rows 1 and 2, which leaves no row
            // for the agencies, so the call fails.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CompanyRatingsTable", "6401", D, "*", fields, null, null, null, null, null, "A"));
            Assert.Contains("Нет места для вывода заголовков", RatingRecords.LastError());
        }

        [Fact]
        public void EfirRatingsWritesTheRatingsCatalogueWithScaleNames()
        {
            Assert.Equal("Rating code", _addin.Call("EfirRatings"));
            // Each rating's scale name, Нац, comes from its scale_id 1 through ListScales, and the
            // rows keep the ListRatings order.
            Assert.Equal("AKRA-NAT|111|AKRA|Долгосрочный||Нац/EXP-NAT|112|Expert RA|Долгосрочный||Нац/AKRA-BOND|121|AKRA|Долгосрочный||Нац",
                RatingRecords.Cells(_addin, 5, 7, "C", "D", "E", "F", "G", "H"));
        }

        [Fact]
        public void InstrRatingsHistoryWritesTheHistoryAndNeedsNameAndDate()
        {
            const string isin = RatingRecords.Isin1;
            _addin.WriteRecords("Rating/SecurityRatingsHist", false,
                new { agency = "AKRA", code_name = "AKRA-BOND", id_value = "A+(RU)", date_award = "2023-02-01", role_name = "Выпуск" });

            // Each requested field fills a column from C onward with Role last, and the one record
            // sits in row 5 under the title row.
            Assert.Equal("Name", _addin.Call("InstrRatingsHistory", isin, D, new DateTime(2023, 1, 1), "*", null, null, new object[] { "Name", "Last", "Date", "Role" }));
            Assert.Equal("AKRA-BOND|A+(RU)|2023-02-01|Выпуск", RatingRecords.Cells(_addin, 5, 5, "C", "D", "E", "F"));
            // Compared with the call above, the start date is null and Last is the only field, and
            // the call gives #VALUE!.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("InstrRatingsHistory", isin, D, null, "*", null, null, "Last"));
        }

        [Fact]
        public void InstrumentRatingsAggWritesTheScaleOfEachInstrument()
        {
            _addin.WriteRecords("Rating/SecurityRatingsAgg_V2", true, new
            {
                dt = "2024-03-01", agg_type = "MAX",
                instruments = new[] { new { code = "6501", agg_scales = new[] { new { scale = "AGG_26", value_l = "A+", value_n = 18 } } } },
            });

            _addin.WriteRecords("Rating/CompanyRatingsAgg_v2", true, new
            {
                dt = "2024-03-01", agg_type = "MAX",
                companies = new[] { new { code = "6401", company_name = "Банк1", agg_scales = new[] { new { scale = "AGG_26", value_l = "AA", value_n = 20 } } } },
            });
            // The ISSUER role, id 47, ties 6501 to company 6401, which is how the Issuer block
            // finds Банк1 and its AA. 6502 has neither an organizer nor an aggregate.
            _addin.WriteRecords("Info/OrganizersByFintoolId", false, new { fintoolid = 6501, id_org_role = 47, fininstid = 6401 });

            // A block per entity: the instrument's own rating, then its issuer's (none for the second bond).
            Assert.Equal("B1", _addin.Call("InstrumentRatingsAgg", _addin.Column("A10", RatingRecords.Isin1, RatingRecords.Isin2), D, new object[] { "Fintool", "Issuer" }));
            // Row 4 holds A+ for the instrument and Банк1 with AA for its issuer, and C4 reads
            // empty because it holds the returned B1. Row 5 has only B2's nickname.
            Assert.Equal("|A+|Банк1|AA/B2|||", RatingRecords.Cells(_addin, 4, 5, "C", "D", "E", "F"));
        }

        [Theory]
        [InlineData(true, "6401|AA(RU)")]
        [InlineData(false, "|A+(RU)")]
        public void InstrumentRatingsCustomAggTakesTheBestRoleOnlyWithTheFinalAggregate(bool finalAgg, string expected)
        {
            _addin.WriteRecords("Rating/CustomAggSecurity", false,
                new { FintoolId = "6501", AggregatedRatingLevel = 18, RatingCode = "AKRA-BOND", RatingValue = "A+(RU)" });
            _addin.WriteRecords("Rating/CustomAggSecurityByRole", false,
                new { FintoolId = 6501, FininstId = 6401, AggregatedRatingLevel = 20, RatingCode = "AKRA-NAT", RatingValue = "AA(RU)", RoleCode = "Emitent" });

            // The tenth argument is the final-aggregate flag. With 0.0 as the last argument, the
            // call returns the first field, FinInstID, and D4 holds the Value field.
            var first = _addin.Call("InstrumentRatingsCustomAgg", RatingRecords.Isin1, D, new object[] { "F", "I" }, null, null, null, null, null, null, finalAgg, null, null, null, null, null,
                new object[] { "FinInstID", "Value" }, 0.0);

            // With the flag, the role record of company 6401 is taken, giving 6401 and AA(RU).
            // Without it, the instrument's own aggregate gives no company and A+(RU).
            Assert.Equal(expected, Host.Format(first) + "|" + _addin.Sheet()["D4"]);
        }

        [Fact]
        public void InstrumentRatingsWritesTheBondsRatingsAndNeedsOne()
        {
            _addin.WriteRecords("Rating/SecurityRatings", false,
                new { fintoolid = 6501, hid = 21, code_name = "AKRA-BOND", role = 0, id_value = "A+(RU)", forecast = "Стабильный", date_award = "2023-02-01" });

            Assert.Equal("Name", _addin.Call("InstrumentRatings", RatingRecords.Isin1, D, "*"));
            // Columns C to G hold the rating, its value, its forecast, an empty cell and the award
            // date of the one record.
            Assert.Equal("AKRA-BOND|A+(RU)|Стабильный||2023-02-01", RatingRecords.Cells(_addin, 5, 5, "C", "D", "E", "F", "G"));
            // Left without a rating argument, the call gives #VALUE!.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("InstrumentRatings", RatingRecords.Isin1, D));
        }

        [Fact]
        public void MultipliersGivesTheCompanysValuesForThePeriod()
        {
            _addin.WriteRecords("Emitent/Multipliers", false, new { fininstId = 6401, dt = "2024-01-31" }, new { fininstId = 6401, dt = "2024-02-29" });

            // Each multiplier record of 6401 in the period gives a row, and ShortName_RUS comes
            // from the company cache as Банк1.
            Assert.Equal("2024-01-31|Банк1/2024-02-29|Банк1", RatingRecords.Rows(_addin.Call("Multipliers", "6401", new DateTime(2024, 1, 1), D, false, new object[] { "dt", "ShortName_RUS" })));
        }

        [Fact]
        public void MultipliersTradeStatGivesTheCompanysTradeStatistics()
        {
            _addin.WriteRecords("Emitent/MultipliersTradeStatistics", false, new { fininstId = 6401, fintoolId = 6501, dt = "2024-01-31" });

            Assert.Equal("2024-01-31|6501", RatingRecords.Rows(_addin.Call("MultipliersTradeStat", "6401", new DateTime(2024, 1, 1), D, new object[] { "dt", "fintoolId" })));
        }

        /// <summary>
        /// Each row holds the function, its arguments and a part of the logged message. The same
        /// unknown company gives different messages from different functions.
        /// </summary>
        public static IEnumerable<object[]> ArgumentErrors => new[]
        {
            // An unknown company or instrument.
            new object[] { "CompanyRatingsAgg", new object[] { "6499", D }, "Ни один код компании не найден" },
            new object[] { "CompanyRatingsCustomAgg", new object[] { "6499", D }, "организации не найдены: 6499" },
            new object[] { "CompanyRatingsHistory", new object[] { "6499", "FININSTID", D }, "не найден в категории \"компании\"" },
            new object[] { "InstrRatingsHistory", new object[] { "XX0000000000", D, null, "*" }, "Инструмент с кодом \"XX0000000000\" не найден" },
            new object[] { "InstrumentRatings", new object[] { "XX0000000000", D, "*" }, "Инструмент \"XX0000000000\" не найден" },
            // A scale ratio that the list does not hold.
            new object[] { "CompanyRatingsCustomAgg", new object[] { "6401", D, null, null, null, null, 9.0 }, "Ошибка в аргументе \"Scale Code\"" },
            new object[] { "InstrumentRatingsCustomAgg", new object[] { RatingRecords.Isin1, D, null, null, null, null, 9.0 }, "Ошибка в аргументе \"Scale Code\"" },
            // A period that ends before it starts.
            new object[] { "Multipliers", new object[] { "6401", D, new DateTime(2024, 1, 1), false, "dt" }, "Дата окончания должна быть больше даты начала" },
            new object[] { "MultipliersTradeStat", new object[] { "6401", D, new DateTime(2024, 1, 1), "dt" }, "Дата окончания должна быть больше даты начала" },
        };

        [Theory]
        [MemberData(nameof(ArgumentErrors))]
        public void AWrongArgumentGivesValueError(string function, object[] args, string message)
        {
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call(function, args));
            Assert.Contains(message, RatingRecords.LastError());
        }
    }

    /// <summary>The companies and instruments the ratings, emitent and classification tests share.</summary>
    internal static class RatingRecords
    {
        /// <summary>
        /// Isin1 and Isin2 are the ISINs of fintool ids 6501 and 6502 in the cache written below.
        /// </summary>
        public const string Isin1 = "RU000A10RAT2", Isin2 = "RU000A10RBT0";

        /// <summary>
        /// Writes two companies and two bonds into the caches that the ISINs and company codes
        /// resolve through. Each test class calls it from its constructor, before writing its own
        /// records.
        /// </summary>
        public static void Write(AddinFixture addin)
        {
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 6401, inn = "7707083893", shortname_rus = "Банк1" },
                new { fininstid = 6402, inn = "7736050003", shortname_rus = "Газ1" });
            // Both bonds carry the nicknames B1 and B2 that the instrument tables return.
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 6501, isincode = Isin1, fintooltype = "Облигация", nickname = "B1", status = "В обращении" },
                new { fintoolid = 6502, isincode = Isin2, fintooltype = "Облигация", nickname = "B2", status = "В обращении" });
        }

        /// <summary>The message of the add-in's last logged error.</summary>
        public static string LastError() => RennoTra.Log.LogConsole.AllRecords.LastOrDefault(r => r.LevelName == "Error")?.Message;

        /// <summary>A function's array as rows joined by "/", cells by "|".</summary>
        public static string Rows(object result) => Host.Format(result).Replace("\t", "|").Replace(Environment.NewLine, "/");

        /// <summary>The active sheet's cells of the rows and columns, as Rows gives them.</summary>
        public static string Cells(AddinFixture addin, int firstRow, int lastRow, params string[] columns)
        {
            // A cell not on the sheet, such as the calling cell whose value is the call's result,
            // is formatted from null and reads empty.
            var sheet = addin.Sheet();
            // Rows run from firstRow to lastRow inclusive, so 5 and 6 give two rows.
            return string.Join("/", Enumerable.Range(firstRow, lastRow - firstRow + 1)
                .Select(r => string.Join("|", columns.Select(c => Host.Format(sheet.TryGetValue(c + r, out var v) ? v : null)))));
        }
    }
}
