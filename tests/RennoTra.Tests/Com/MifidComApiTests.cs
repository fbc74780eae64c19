/*
 * Checks that the MiFID COM API, called as a macro through the shared add-in fixture, returns the
 * Mifid records for the requested instruments. The same two records feed four endpoints, so every
 * method is checked against one expected string. A bad trade group code must be rejected.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>MifidComApi: the MiFID trade statistics of instruments for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class MifidComApiTests
    {
        private const string Api = "RennoTra.MifidComApi";
        private readonly AddinFixture _addin;

        public MifidComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // The two records go to each of the four endpoints, so the four assertions below can
            // share one expectation.
            foreach (var method in new[] { "TradeStatsAggregated", "TradeFilters", "TradeStatsByDays", "TradeStatStartDates" })
                _addin.WriteRecords("Mifid/" + method, false, new { fintoolId = 7701, code = "x" }, new { fintoolId = 7702, code = "y" });

            // The code column carries the requested code.
            Assert.Equal($"{Isin1}|7701/{Isin2}|7702", Rows(_addin.CallCom(Api, "GetTradeStatsAggregated", List(Isin1, Isin2), Date), "code", "fintoolId"));
            Assert.Equal($"{Isin1}|7701/{Isin2}|7702", Rows(_addin.CallCom(Api, "GetTradeFilters", List(Isin1, Isin2), Date), "code", "fintoolId"));
            // GetTradeStatsByDays takes a date range, here a single day. GetTradeStatStartDates
            // below takes no date at all.
            Assert.Equal($"{Isin1}|7701/{Isin2}|7702", Rows(_addin.CallCom(Api, "GetTradeStatsByDays", List(Isin1, Isin2), Date, Date), "code", "fintoolId"));
            Assert.Equal($"{Isin1}|7701/{Isin2}|7702", Rows(_addin.CallCom(Api, "GetTradeStatStartDates", List(Isin1, Isin2)), "code", "fintoolId"));
            // The fourth argument, after two nulls, is the trade group code. The value "группа" is
            // refused with an error that names the tradeGroupCode argument.
            Assert.Contains("Аргумент \"tradeGroupCode\"", Error(_addin.CallCom(Api, "GetTradeStatsAggregated", List(Isin1), Date, null, null, "группа")));
        }
    }
}
