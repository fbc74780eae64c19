/*
 * Checks that the rating COM API, called as a macro through the shared add-in fixture, answers
 * from the Rating records written first. Two ratings are set up, 11 (AKRA-NAT) for issuer 7901 and
 * 21 (AKRA-BOND) for instrument 7701, both on scale 1. Scale values, aggregation lists, scale
 * ratios and custom aggregates are built around them. Each method's chosen columns are compared to
 * an expected string, and an unknown scale ratio id must fail. The second test checks the agency
 * code taken from a rating code that has no hyphen.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>RatingComApi: rating actions, aggregated ratings, lists and scales for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class RatingComApiTests
    {
        private const string Api = "RennoTra.RatingComApi";
        private readonly AddinFixture _addin;

        public RatingComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            _addin.WriteRecords("Rating/ListScales", false, new { id = 1, shortname_rus = "Нац", aggregation_type = "RU" });
            // Rating 11 is marked for companies and rating 21 for instruments, which GetRatings
            // turns into Компания and Инструмент.
            _addin.WriteRecords("Rating/ListRatings", false,
                new { id = 11, rating_id = 111, code_name = "AKRA-NAT", agency_eng = "AKRA", for_company = 1, scale_id = 1 },
                new { id = 21, rating_id = 121, code_name = "AKRA-BOND", agency_eng = "AKRA", for_instrument = 1, scale_id = 1 });
            // Scale 1 ranks AA(RU) at level 20 and A(RU) at 17, the level GetRatingLevel returns
            // below.
            _addin.WriteRecords("Rating/ListScaleValues", false,
                new { scale_id = 1, description = "AA(RU)", fullname_rus = "AA(RU)", rating_level = 20 }, new { scale_id = 1, description = "A(RU)", rating_level = 17 });
            _addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 3, name = "Банки" }, new { id = 2, name = "Страховые" });
            _addin.WriteRecords("Rating/AggregationLists", false, new { id = 1, list_name = "Стандартный" }, new { id = 5, list_name = "Пятый" });
            // List 1 holds rating 11 and list 5 holds rating 21, so GetAggregationList(5) gives
            // 21.
            _addin.WriteRecords("Rating/AggregationList", false, new { id = 1, id_rating = 11 }, new { id = 5, id_rating = 21 });
            // Ratio 3 has two lines, numbered 1 and 2 by GetScaleRatio.
            _addin.WriteRecords("Rating/AggregationScaleRatio", false, new { id = 3, scale_from = "AKRA", level = 20 }, new { id = 3, scale_from = "EXP", level = 19 });
            _addin.WriteRecords("Rating/RatingsHistory", false,
                new { fininstid = 7901, code_name = "AKRA-NAT", dt = "2024-01-05T00:00:00", value = "AA(RU)" },
                new { fintoolid = 7701, code_name = "AKRA-BOND", dt = "2024-01-06T00:00:00", value = "A(RU)" });
            _addin.WriteRecords("Rating/CustomAggCompanyByAgency", false, new { FininstId = 7901, RatingId = 111, RatingValue = "AA(RU)", RatingLevel = 20, RatingDate = "2023-05-01T00:00:00" });
            // FininstId and RatingScaleId are written as text. They still match issuer 7901 and
            // ratio 3.
            _addin.WriteRecords("Rating/CustomAggCompany", false, new { FininstId = "7901", AggregatedRatingLevel = 20, RatingCode = "AKRA-NAT", RatingValue = "AA(RU)", RatingScaleId = "3" });
            _addin.WriteRecords("Rating/CustomAggSecurityByAgency", false, new { FintoolId = 7701, RatingId = 121, RatingValue = "A(RU)", RatingLevel = 17, RatingDate = "2023-02-01T00:00:00" });
            _addin.WriteRecords("Rating/CustomAggSecurity", false, new { FintoolId = "7701", AggregatedRatingLevel = 17, RatingCode = "AKRA-BOND", RatingValue = "A(RU)" });
            _addin.WriteRecords("Rating/CustomAggSecurityByRole", false, new { FintoolId = 7701, FininstId = 7901, AggregatedRatingLevel = 20, RatingCode = "AKRA-NAT", RatingValue = "AA(RU)", RoleCode = "Emitent" });
            _addin.WriteRecords("Rating/SecurityRatings", false, new { fintoolid = 7701, hid = 21, code_name = "AKRA-BOND", role = 0, id_value = "A(RU)", date_award = "2023-02-01" });
            _addin.WriteRecords("Rating/CompanyRatings", false, new { fininstid = 7901, hid = 11, code_name = "AKRA-NAT", value = "AA(RU)", date_award = "2023-05-01" });
            _addin.WriteRecords("Rating/CompanyRatingsTable", false, new { code = "7901", code_name = "AKRA-NAT", id_rating = 11, last = "AA(RU)", last_dt = "2023-05-01" });
            _addin.WriteRecords("Rating/CompanyRatingsHist", false,
                new { fininstid = 7901, hid = 11, agency = "AKRA", rating = "AKRA-NAT", last = "AA(RU)", date_award = "2023-05-01" });

            // Both history rows fall in the ten-day window. The company row leaves fintoolid empty
            // and the instrument row leaves fininstid empty.
            Assert.Equal("2024-01-05|7901||AKRA-NAT/2024-01-06||7701|AKRA-BOND", Rows(_addin.CallCom(Api, "RatingActions", Date.AddDays(-10), Date), "dt", "fininstid", "fintoolid", "code_name"));
            // AA(RU) under rating 11 maps through scale 1 to level 20.
            Assert.Equal(20, _addin.CallCom(Api, "GetRatingLevel", 11, "AA(RU)", Date));
            // The agencies' ratings, then the company's aggregated rating.
            Assert.Equal($"{Inn1}|7901||AA(RU)|20|111/{Inn1}|7901|TRUE|AA(RU)|20|",
                Rows(_addin.CallCom(Api, "GetCompanyAggRatingsByAgency", List(Inn1), Date), "RequestedCode", "FininstId", "CompanyAggRating", "Value", "AggLvl", "RatingId"));
            Assert.Equal($"{Isin1}|7701|A(RU)|17|AKRA-BOND", Rows(_addin.CallCom(Api, "GetSecurityAggRatingsByAgency", List(Isin1), Date), "RequestedCode", "FinToolID", "ValueR", "LevelR", "RatingCode"));
            // CRAcode AKRA is the part of AKRA-NAT before the hyphen.
            Assert.Equal($"{Inn1}|7901|AA(RU)|AKRA-NAT|AKRA", Rows(_addin.CallCom(Api, "RatingAggCompany", List(Inn1), Date), "RequestedCode", "FinInstID", "ValueR", "RatingCode", "CRAcode"));
            Assert.Equal($"{Isin1}|7701|A(RU)|AKRA-BOND", Rows(_addin.CallCom(Api, "RatingAggSecurity", List(Isin1), Date), "RequestedCode", "FinToolID", "ValueR", "RatingCode"));
            Assert.Equal($"{Isin1}|7901|I|AA(RU)", Rows(_addin.CallCom(Api, "RatingAggRoleForSecurity", List(Isin1), Date), "RequestedCode", "FinInstID", "RoleCode", "ValueR"));
            // "*" asks for all ratings. Agency AKRA comes from the rating list, and the fields are
            // renamed Name, Last, Time and Agency.
            Assert.Equal("AKRA-BOND|A(RU)|2023-02-01|AKRA", Rows(_addin.CallCom(Api, "GetSecurityRatings", Isin1, Date, List("*")), "Name", "Last", "Time", "Agency"));
            Assert.Equal("Компания|AKRA-NAT|Нац/Инструмент|AKRA-BOND|Нац", Rows(_addin.CallCom(Api, "GetRatings"), "RObjectType", "code_name", "ScaleShortName_Rus"));
            Assert.Equal("AKRA-NAT|AA(RU)|2023-05-01", Rows(_addin.CallCom(Api, "GetCompanyRatings", Inn1, Date), "code_name", "value", "date_award"));
            // The table is asked by the issuer id 7901 itself, not by an INN.
            Assert.Equal("7901|11|AA(RU)|2023-05-01", Rows(_addin.CallCom(Api, "GetCompanyRatingsTable", List("7901"), Date), "RequestedCode", "id_rating", "last", "last_dt"));
            Assert.Equal("1|Стандартный/5|Пятый", Rows(_addin.CallCom(Api, "GetAggregationLists"), "id", "list_name"));
            Assert.Equal("21", Rows(_addin.CallCom(Api, "GetAggregationList", 5, Date), "id_rating"));
            Assert.Equal("3|Банки/2|Страховые", Rows(_addin.CallCom(Api, "GetScaleRatios"), "id", "name"));
            Assert.Equal("1|3/2|3", Rows(_addin.CallCom(Api, "GetScaleRatio", 3, Date), "line_number", "ratio_list"));
            Assert.Equal("1|Нац|RU", Rows(_addin.CallCom(Api, "GetScales"), "id", "shortname_rus", "aggregation_type"));
            Assert.Equal("AA(RU)|20/A(RU)|17", Rows(_addin.CallCom(Api, "GetScaleValues", Date), "description", "rating_level"));
            // The history runs over two years back to Date and carries the agency and rating name
            // of each award.
            Assert.Equal($"{Inn1}|7901|AKRA|AKRA-NAT|AA(RU)|2023-05-01", Rows(_addin.CallCom(Api, "GetCompanyRatingsHistory", List(Inn1), Date.AddYears(-2), Date),
                "RequestedCode", "fininstid", "Agency", "Name", "Last", "Date"));

            // Ratio id 99, the seventh argument, is not among the written ratios 3 and 2, so the
            // call fails.
            Assert.Contains("некорреткный идентификатор соотношения шкал", Error(_addin.CallCom(Api, "RatingAggCompany", List(Inn1), Date, null, null, 0, 0, 99)));
        }

        [Fact]
        public void RatingAggCompanyGivesTheWholeCodeWithoutAHyphenAsTheAgency()
        {
            Companies(_addin);
            // Only the aggregated record is written, and its code EXPERT has no hyphen, so the
            // whole code is expected as CRAcode.
            _addin.WriteRecords("Rating/CustomAggCompany", false, new { FininstId = "7902", AggregatedRatingLevel = 17, RatingCode = "EXPERT", RatingValue = "A(RU)", RatingScaleId = "3" });

            Assert.Equal($"{Inn2}|7902|EXPERT|EXPERT", Rows(_addin.CallCom(Api, "RatingAggCompany", List(Inn2), Date), "RequestedCode", "FinInstID", "RatingCode", "CRAcode"));
        }
    }
}
