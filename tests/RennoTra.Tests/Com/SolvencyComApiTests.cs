/*
 * Checks the solvency COM API: counterparties, licenses, aggregated ratings of companies and
 * securities (by role, by agency and the V2 variants), rating scales and aggregation lists are
 * written to the data hub and read back. Most calls get a known INN and an unknown ten-zero code,
 * and the unknown code still gets its own row. The V2 calls are also checked for errors on an
 * unknown aggregation list or scale-ratio id.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>SolvencyComApi: counterparties, licenses and aggregated ratings for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class SolvencyComApiTests
    {
        private const string Api = "RennoTra.SolvencyComApi";
        private readonly AddinFixture _addin;

        public SolvencyComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // Two rows for one company, type 2 written first; the answer keeps the type-1 row
            // ("А").
            _addin.WriteRecords("Solvency/Counterparty", false,
                new { source_id = 7901, fininstid = 7901, licinfo_type = 2, licinfo_no = "Б" }, new { source_id = 7901, fininstid = 7901, licinfo_type = 1, licinfo_no = "А" });
            // L1 appears with types 2 and 1 and is kept once with type 1; L2 has no start date and
            // is still listed.
            _addin.WriteRecords("Solvency/Licenses", false, new { source_id = 7901, license_number = "L1", license_type = 2, from_date = "2020-01-01T00:00:00" },
                new { source_id = 7901, license_number = "L1", license_type = 1, from_date = "2021-01-01T00:00:00" }, new { source_id = 7901, license_number = "L2", license_type = 3 });
            _addin.WriteRecords("Solvency/RatingAggCompany", false, new { FininstId = 7901, AggregatedRatingLevel = 20, RatingValue = "AA(RU)" });
            _addin.WriteRecords("Solvency/RatingAggSecurity", false, new { FintoolId = 7701, AggregatedRatingLevel = 17, RatingValue = "A(RU)" });
            _addin.WriteRecords("Solvency/RatingAggSecurityByRole", false, new { FintoolId = 7701, FininstId = 7901, RoleCode = "Emitent", RatingValue = "AA(RU)" });
            _addin.WriteRecords("Solvency/RatingScales", false, new { id = 1, shortname_rus = "Нац" });
            _addin.WriteRecords("Solvency/RatingScaleValues", false, new { scale_id = 1, description = "AA(RU)", value = 20, rating_level = 20 });
            _addin.WriteRecords("Solvency/AggregationLists", false, new { id = 1, list_name = "Стандартный" }, new { id = 5, list_name = "Пятый" });
            _addin.WriteRecords("Rating/ListScales", false, new { id = 1, shortname_rus = "Нац", aggregation_type = "RU" });
            _addin.WriteRecords("Rating/ListRatings", false,
                new { id = 11, rating_id = 111, code_name = "AKRA-NAT", agency_eng = "AKRA", for_company = 1, scale_id = 1 },
                new { id = 21, rating_id = 121, code_name = "AKRA-BOND", agency_eng = "AKRA", for_instrument = 1, scale_id = 1 });
            _addin.WriteRecords("Rating/AggregationScaleRatios", false, new { id = 3, name = "Банки" }, new { id = 2, name = "Страховые" });
            _addin.WriteRecords("Solvency/RatingAggCompanyByAgency", false, new { FininstId = 7901, RatingId = 111, ValueR = "AA(RU)" });
            _addin.WriteRecords("Solvency/RatingAggSecurityByAgency", false, new { FintoolId = 7701, RatingId = 121, ValueR = "A(RU)" });
            _addin.WriteRecords("Solvency/2/RatingAggCompany", false, new { FininstId = 7901, AggregatedRatingLevel = 20, RatingValue = "AA(RU)" });
            _addin.WriteRecords("Solvency/2/RatingAggSecurity", false, new { FintoolId = 7701, AggregatedRatingLevel = 17, RatingValue = "A(RU)" });
            _addin.WriteRecords("Solvency/2/RatingAggSecurityByRole", false, new { FintoolId = 7701, FininstId = 7901, RoleCode = "Emitent", RatingValue = "AA(RU)" });
            _addin.WriteRecords("Solvency/2/RatingAggCompanyByAgency", false, new { FininstId = 7901, RatingId = 111, ValueR = "AA(RU)" });
            _addin.WriteRecords("Solvency/2/RatingAggSecurityByAgency", false, new { FintoolId = 7701, RatingId = 121, ValueR = "A(RU)" });
            // The ten-zero code matches no seeded company, so each answer keeps an empty row for
            // it.
            var cmp = List(Inn1, "0000000000"); var sec = List(Isin1);

            // One row a counterparty (the lowest license type), one a license number (the lowest type); a code with no type is named.
            Assert.Equal($"{Inn1}|INN|1|А|/0000000000||||Не указан тип кода", Rows(_addin.CallCom(Api, "GetCounterparty", cmp), "RequestedCode", "RequestedType", "licinfo_type", "licinfo_no", "RequestedCodeError"));
            // Rows for the known INN, then a row with empty fields for the unknown code.
            Assert.Equal($"{Inn1}|L1|1/{Inn1}|L2|3/0000000000||", Rows(_addin.CallCom(Api, "GetLicenses", cmp, Date), "RequestedCode", "license_number", "license_type"));
            Assert.Equal($"{Inn1}|7901|AA(RU)", Rows(_addin.CallCom(Api, "GetRatingAggCompany", List(Inn1), false, Date), "RequestedCode", "FininstId", "RatingValue"));
            Assert.Equal($"{Isin1}|7701|A(RU)", Rows(_addin.CallCom(Api, "GetRatingAggSecurity", sec, false, Date), "RequestedCode", "FintoolId", "RatingValue"));
            Assert.Equal($"{Isin1}|7901|Emitent", Rows(_addin.CallCom(Api, "GetRatingAggSecurityByRole", sec, false, Date), "RequestedCode", "FininstId", "RoleCode"));
            Assert.Equal("1|Нац", Rows(_addin.CallCom(Api, "GetRatingScales", Date), "id", "shortname_rus"));
            Assert.Equal("AA(RU)|20", Rows(_addin.CallCom(Api, "GetRatingScaleValues", Date), "description", "value"));
            // Both lists come back in id order, including list 5, which the error checks below
            // rely on.
            Assert.Equal("1|Стандартный/5|Пятый", Rows(_addin.CallCom(Api, "GetAggregationLists"), "id", "list_name"));
            // The rating's code from the ratings list by its id.
            Assert.Equal($"{Inn1}|7901|AKRA-NAT/0000000000||", Rows(_addin.CallCom(Api, "GetCompanyAggRatingsByAgency", cmp, Date), "RequestedCode", "FininstId", "RatingCode"));
            Assert.Equal($"{Isin1}|7701|AKRA-BOND", Rows(_addin.CallCom(Api, "GetSecurityAggRatingsByAgency", sec, Date), "RequestedCode", "FintoolId", "RatingCode"));
            // Unlike the V1 answer, the V2 answer gives FininstId 0 for the unknown code, not an
            // empty field.
            Assert.Equal($"{Inn1}|7901|AA(RU)/0000000000|0|", Rows(_addin.CallCom(Api, "GetRatingAggCompanyV2", cmp, Date), "RequestedCode", "FininstId", "RatingValue"));
            Assert.Equal($"{Isin1}|7701|A(RU)", Rows(_addin.CallCom(Api, "GetRatingAggSecurityV2", sec, Date), "RequestedCode", "FintoolId", "RatingValue"));
            // Same lookup as V1 but read from the Solvency/2 sources.
            Assert.Equal($"{Isin1}|7901|Emitent", Rows(_addin.CallCom(Api, "GetRatingAggSecurityByRoleV2", sec, Date), "RequestedCode", "FininstId", "RoleCode"));
            Assert.Equal($"{Inn1}|7901|AKRA-NAT/0000000000||", Rows(_addin.CallCom(Api, "GetCompanyAggRatingsByAgencyV2", cmp, Date), "RequestedCode", "FininstId", "RatingCode"));
            Assert.Equal($"{Isin1}|7701|AKRA-BOND", Rows(_addin.CallCom(Api, "GetSecurityAggRatingsByAgencyV2", sec, Date), "RequestedCode", "FintoolId", "RatingCode"));

            // List 5 exists, but scale ratio 9 is neither 3 nor 2, so the error names 9.
            Assert.Contains("некорректный идентификатор соотношения шкал (9)", Error(_addin.CallCom(Api, "GetRatingAggCompanyV2", cmp, Date, 5, 9)));
            // List 4 is neither 1 nor 5, so the error names it.
            Assert.Contains("некорректный идентификатор списка рейтингов (4)", Error(_addin.CallCom(Api, "GetRatingAggSecurityV2", sec, Date, 4)));
        }
    }
}
