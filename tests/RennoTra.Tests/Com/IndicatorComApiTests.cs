/*
 * Seeds an index list, constituents and risk-free curves, clears the indexes cache, and checks the
 * indicator COM API. The checks cover the list of indexes, the indexes that hold a security with
 * their activity, constituents by weight with their names, and the points of one curve. The last
 * call checks the numDecimals range.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>IndicatorComApi: the indexes, their constituents and risk-free rates for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class IndicatorComApiTests
    {
        private const string Api = "RennoTra.IndicatorComApi";
        private readonly AddinFixture _addin;

        public IndicatorComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // Written with 9002 first; GetIndexes lists 9001 first.
            _addin.WriteRecords("Indicator/List", false,
                new { fintoolid = 9002, isincode = "RU000AIDX029", nickname = "ИНД2", enickname = "IDX2", country = "RU", status = "A" },
                new { fintoolid = 9001, isincode = "RU000AIDX011", nickname = "ИНД1", enickname = "IDX1", country = "RU", status = "T" });
            // Constituents are asked by the index or by the security.
            _addin.WriteRecords("Indicator/Constituents", false,
                new { index_fintoolid = 9001, fintoolid = 7701, weight = 5.5, fintoolIds = new[] { 9001, 7701 } },
                new { index_fintoolid = 9001, fintoolid = 7702, weight = 7.5, fintoolIds = new[] { 9001, 7702 } },
                new { index_fintoolid = 9002, fintoolid = 7701, weight = 1.0, fintoolIds = new[] { 9002, 7701 } });
            _addin.WriteRecords("Indicator/RiskFree", false, new { Date, CurveCode = "MOEX.RUB.ZCYC", Term = 1, CurveRate = 8.5 },
                new { Date, CurveCode = "MOEX.RUB.ZCYC", Term = 2, CurveRate = 9.25 }, new { Date, CurveCode = "UST.USD.DYCR", Term = 1, CurveRate = 4.5 });
            // The cache is cleared after the list is written, so the calls below see both indexes.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "IndexesCache");

            // The list comes back ordered by fintoolid, not in the order the records were written.
            Assert.Equal("9001|ИНД1/9002|ИНД2", Rows(_addin.CallCom(Api, "GetIndexes"), "fintoolid", "nickname"));
            // An index whose status is not T is inactive.
            Assert.Equal("ИНД1|TRUE|9001|5.5|7701", Rows(_addin.CallCom(Api, "GetIndexesBySecurity", Isin1, Date, Date), "nickname", "IsActive", "index_fintoolid", "weight", "fintoolid"));
            // The extra false argument brings in the inactive index 9002 as well, shown as FALSE;
            // the call without it returned only 9001.
            Assert.Equal("9001|TRUE/9002|FALSE", Rows(_addin.CallCom(Api, "GetIndexesBySecurity", Isin1, Date, Date, false), "index_fintoolid", "IsActive"));
            // Heaviest first, with the securities' names from the instruments cache.
            Assert.Equal("RU000AIDX011|ИНД1|7702|ComBond2|7.5/RU000AIDX011|ИНД1|7701|ComBond1|5.5",
                Rows(_addin.CallCom(Api, "GetIndexConstituents", List("RU000AIDX011"), Date, Date), "RequestedCode", "nickname_index", "fintoolid", "shortname_fintool", "weight"));
            // RU000AIDX029 is index 9002, whose status is A, so by default its constituents are
            // left out; the next call passes false and gets its one constituent.
            Assert.Equal(0, Count(_addin.CallCom(Api, "GetIndexConstituents", List("RU000AIDX029"), Date, Date)));
            Assert.Equal("9002|7701", Rows(_addin.CallCom(Api, "GetIndexConstituents", List("RU000AIDX029"), Date, Date, false), "index_fintoolid", "fintoolid"));
            // Only the curve asked for comes back; the USD curve's point is left out.
            Assert.Equal("MOEX.RUB.ZCYC|1|8.5/MOEX.RUB.ZCYC|2|9.25", Rows(_addin.CallCom(Api, "GetRiskFree", Date, "MOEX.RUB.ZCYC"), "CurveCode", "Term", "CurveRate"));
            // numDecimals must lie between 0 and 6, so 7 is refused.
            Assert.EndsWith("Аргумент numDecimals должен принимать значение от 0 до 6", Error(_addin.CallCom(Api, "GetRiskFree", Date, "MOEX.RUB.ZCYC", 7)));
        }
    }
}
