/*
 * Writes records for each affiliate route and checks what every AffiliateComApi method returns for
 * a macro. Companies(_addin) runs first, and the affiliate records written after it use 7901 and
 * 7902 as fininst ids together with Inn1 and Inn2 from ControllerData. Every assert names the
 * columns it compares, so the expected strings join those columns with | and rows with /. Extra
 * columns in a result do not affect the check.
 */
using Xunit;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>AffiliateComApi: affiliates and company groups for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class AffiliateComApiTests
    {
        private const string Api = "RennoTra.AffiliateComApi";
        private readonly AddinFixture _addin;

        public AffiliateComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            // The 7902 row lets List show that only the requested id's affiliates come back.
            _addin.WriteRecords("Affiliate/List", false, new { id = 7901, affiliates_id = 2, affiliates_type_id = 1 },
                new { id = 7901, affiliates_id = 1, affiliates_type_id = 3 }, new { id = 7902, affiliates_id = 9, affiliates_type_id = 9 });
            _addin.WriteRecords("Affiliate/Reports", false, new { fininstId = 7901 }, new { fininstId = 7901 }, new { fininstId = 7902 });
            _addin.WriteRecords("Affiliate/Types", false, new { affiliates_type_id = 1 }, new { affiliates_type_id = 2 }, new { affiliates_type_id = 3 });
            _addin.WriteRecords("Affiliate/CompanyGroupChains", false,
                new { member_inn = Inn1, group_id = 0, group_shortname = "Нет" },
                new { member_inn = Inn1, group_id = 5, group_shortname = "Г5", chain_links = new[] {
                    new { parent_inn = Inn2, child_inn = Inn1, parent_fininstid = 7902, child_fininstid = 0, chainlink_num = 2 },
                    new { parent_inn = Inn2, child_inn = Inn1, parent_fininstid = 7902, child_fininstid = 7901, chainlink_num = 1 } } });
            _addin.WriteRecords("Affiliate/CompanyGroupMembers", false,
                new { member_inn = Inn1, member_fininstid = 7901, group_id = 5, group_short_name = "Г5", member_ishead = false });
            _addin.WriteRecords("Affiliate/CompanyGroups", false,
                new { member_inn = Inn1, member_fininstid = 7901, group_id = 5, member_ishead = false },
                new { member_inn = Inn2, member_fininstid = 7902, group_id = 5, member_ishead = true });
            _addin.WriteRecords("Affiliate/CompanyGroupRelations", false,
                new { parent = new { inn = Inn2, fininstId = 7902 }, child = new { inn = Inn1, fininstId = 7901 } });

            // 7901's two affiliates come back as 1|3 then 2|1, which is the reverse of their
            // written order.
            Assert.Equal("1|3/2|1", Rows(_addin.CallCom(Api, "List", "7901"), "affiliates_id", "affiliates_type_id"));
            // Reports keeps both duplicate 7901 rows and drops the 7902 row.
            Assert.Equal("7901/7901", Rows(_addin.CallCom(Api, "Reports", "7901"), "fininstId"));
            Assert.Equal("1/2/3", Rows(_addin.CallCom(Api, "Types"), "affiliates_type_id"));
            // Links in their order; a zero fininstid is blank; the group 0 row is left out.
            Assert.Equal($"{Inn1}|5|Г5|1|7902|7901|{Inn1}/{Inn1}|5|Г5|2|7902||{Inn1}",
                Rows(_addin.CallCom(Api, "GetCompanyGroupChains", List(Inn1)),
                    "RequestedCode", "group_id", "group_shortname", "chainlink_num", "parent_fininstid", "child_fininstid", "member_inn"));
            // GetCompanyGroupMembers takes fininst ids and echoes the requested one as
            // RequestedCode.
            Assert.Equal($"7901|{Inn1}|5|Г5", Rows(_addin.CallCom(Api, "GetCompanyGroupMembers", List("7901")),
                "RequestedCode", "member_inn", "group_id", "group_short_name"));
            // GetCompanyGroups takes group ids, and member_ishead comes back as the text FALSE or
            // TRUE.
            Assert.Equal($"{Inn1}|FALSE/{Inn2}|TRUE", Rows(_addin.CallCom(Api, "GetCompanyGroups", List(5)), "member_inn", "member_ishead"));
            // The nested parent and child objects are flattened into parent_ and child_ prefixed
            // columns.
            Assert.Equal($"{Inn2}|7902|{Inn1}|7901", Rows(_addin.CallCom(Api, "GetCompanyGroupRelations"),
                "parent_inn", "parent_fininstId", "child_inn", "child_fininstId"));

            // A non-numeric group id yields an error result with the wrong-format message rather
            // than an exception.
            Assert.Contains("Аргумент \"groupIds\" имеет неправильный формат", Error(_addin.CallCom(Api, "GetCompanyGroups", List("пять"))));
        }
    }
}
