/*
 * Seeds the fixture's records for each Emitent endpoint, then calls the methods of the emitent COM
 * API and compares chosen columns of each result, rows joined by slashes and fields by bars. The
 * companies from Companies are written first. Most checks cover code lookup, joins between groups
 * and members, and filtering by period. The last two calls check the error text for an empty id
 * list and for a period whose end comes before its start.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>EmitentComApi: companies, their classification, groups, profiles and multipliers for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class EmitentComApiTests
    {
        private const string Api = "RennoTra.EmitentComApi";
        private readonly AddinFixture _addin;

        public EmitentComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // The second classification record has no from_date, which shows as an empty last
            // field in the expected rows.
            _addin.WriteRecords("Emitent/Classification", false, new { fininstid = 7901, code = "K1", from_date = "2023-01-01T00:00:00" }, new { fininstid = 7902, code = "K2" });
            _addin.WriteRecords("Emitent/Companies", false, new { id = 1 });
            _addin.WriteRecords("Emitent/List", false, new { fininstid = 7901, inn = Inn1, shortname_rus = "Компания1" }, new { fininstid = 7902, inn = Inn2, shortname_rus = "Компания2" });
            _addin.WriteRecords("Emitent/ListExt", false, new { fininstid = 7901, inn = Inn1 });
            _addin.WriteRecords("Emitent/Emitent", true, new { fininstid = 7901, inn = Inn1 });
            _addin.WriteRecords("Emitent/CompanyGroupsMembers", false,
                new { group_id = 5, member_inn = Inn1, member_fininstid = 7901, member_short_name = "Компания1", member_ishead = false },
                new { group_id = 5, member_inn = Inn2, member_fininstid = 7902, member_short_name = "Компания2", member_ishead = true });
            _addin.WriteRecords("Emitent/CompanyGroupsByInclusions", false, new { group_id = 5, member_inn = Inn1, member_fininstid = 7901, group_short_name = "Г5" });
            _addin.WriteRecords("Emitent/Profile", false, new { fininstid = 7901 });
            _addin.WriteRecords("Emitent/BankruptList", false, new { fininstid = 7902 }, new { fininstid = 7901 });
            _addin.WriteRecords("Emitent/Multipliers", false, new { fininstid = 7901, dt = "2024-01-01T00:00:00" });
            _addin.WriteRecords("Emitent/MultipliersList", false, new { id = 2, code = "PE", groupname = "Оценка", note = "P/E" }, new { id = 1, code = "EV", groupname = "Оценка", note = "EV" });
            _addin.WriteRecords("Emitent/MultipliersTradeStatistics", false, new { fininstid = 7901 });

            // Dates come back as yyyy-MM-dd, without the time written into the record.
            Assert.Equal("7901|K1|2023-01-01/7902|K2|", Rows(_addin.CallCom(Api, "GetClassification", Date), "fininstid", "code", "from_date"));
            Assert.Equal(1, Count(_addin.CallCom(Api, "GetCompanies")));
            Assert.Equal($"7901|{Inn1}|Компания1/7902|{Inn2}|Компания2", Rows(_addin.CallCom(Api, "GetEmitentList", List(7901, 7902)), "fininstid", "inn", "shortname_rus"));
            Assert.Equal($"7901|{Inn1}", Rows(_addin.CallCom(Api, "GetEmitentListExt"), "fininstid", "inn"));
            Assert.Equal($"7901|{Inn1}", Rows(_addin.CallCom(Api, "GetEmitentByCode", Inn1), "fininstid", "inn"));
            // A code with no matching record gives an empty table, not an error.
            Assert.Equal(0, Count(_addin.CallCom(Api, "GetEmitentByCode", "0000000000")));
            // FindEmitents keeps a row for every requested code: the known INN gets type INN and
            // fininstid 7901, the unknown one an empty type and 0.
            Assert.Equal($"{Inn1}|INN|7901/0000000000||0", Rows(_addin.CallCom(Api, "FindEmitents", List(Inn1, "0000000000")), "RequestedCode", "FoundType", "fininstId"));
            // Booleans show as TRUE and FALSE in the rows.
            Assert.Equal($"5|{Inn1}|FALSE/5|{Inn2}|TRUE", Rows(_addin.CallCom(Api, "GetCompanyGroupsMembers", List(5)), "group_id", "member_inn", "member_ishead"));
            // The group's head from its members, the member's name from the group.
            Assert.Equal($"{Inn1}|5|Г5|{Inn1}|Компания1|7902|{Inn2}", Rows(_addin.CallCom(Api, "GetCompanyGroupsByInclusions", List(Inn1)),
                "RequestedCode", "group_id", "group_short_name", "member_inn", "member_short_name", "head_fininstid", "head_inn"));
            Assert.Equal("7901", Rows(_addin.CallCom(Api, "GetProfile", List(Inn1)), "fininstid"));
            // The result lists 7901 before 7902, although both the request and the records put
            // 7902 first.
            Assert.Equal("7901/7902", Rows(_addin.CallCom(Api, "GetBankruptList", List(Inn2, Inn1)), "fininstid"));
            // The period runs from a year before Date up to Date; the row joins the company's
            // short name to the multiplier's date.
            Assert.Equal($"{Inn1}|Компания1|2024-01-01|7901", Rows(_addin.CallCom(Api, "GetMultipliersByCompanies", List(Inn1), Date.AddYears(-1), Date), "RequestedCode", "ShortName_RUS", "dt", "fininstId"));
            // The model's own columns first, then the service's by group and code.
            Assert.EndsWith("Модель|ShortName_RUS_NRD/Оценка|EV/Оценка|PE", Rows(_addin.CallCom(Api, "GetMultipliersList"), "GroupCode", "Code"));
            // Same request shape as the multipliers: the requested INN, the company's short name
            // and its fininstid.
            Assert.Equal($"{Inn1}|Компания1|7901", Rows(_addin.CallCom(Api, "GetMultipliersTradeStatistics", List(Inn1), Date.AddYears(-1), Date), "RequestedCode", "ShortName_RUS", "fininstId"));

            // An empty id list is refused with an error naming the argument ids.
            Assert.EndsWith("Аргумент \"ids\" не указан", Error(_addin.CallCom(Api, "GetEmitentList", List())));
            // Swapped bounds, Date first and a year earlier second, give the invalid-period error.
            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetMultipliersTradeStatistics", List(Inn1), Date, Date.AddYears(-1))));
        }
    }
}
