/*
 * Seeds each Forecast endpoint and checks that the forecast COM API returns the seeded rows in the
 * expected columns. It also checks that analysts without a name are left out, that each requested
 * target-price code keeps a row, and that an unknown market maker id is refused. Seed runs first,
 * before the records are written.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>ForecastComApi: the analysts, forecasts and target prices for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class ForecastComApiTests
    {
        private const string Api = "RennoTra.ForecastComApi";
        private readonly AddinFixture _addin;

        public ForecastComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // The second analyst has an empty name, the case the filter must drop.
            _addin.WriteRecords("Forecast/Analysts", false, new { name_rus = "Аналитик" }, new { name_rus = "" });
            _addin.WriteRecords("Forecast/Emitents", false, new { fininstid = 7901, shortname_rus = "Компания1" }, new { fininstid = 7902, shortname_rus = "Компания2" });
            _addin.WriteRecords("Forecast/MarketMakers", false, new { id = 5, name = "ММ5" }, new { id = 6, name = "ММ6" });
            _addin.WriteRecords("Forecast/PriceConsensus", false, new { fintoolid = 7701 });
            _addin.WriteRecords("Forecast/Securities", false, new { fintoolid = 7701, name = "ComBond1", isin = Isin1 }, new { fintoolid = 7702, name = "ComBond2", isin = Isin2 });
            _addin.WriteRecords("Forecast/TargetPrices", false, new { fintoolid = 7701 }, new { fintoolid = 7702 });

            // Analysts without a name are left out.
            Assert.Equal("Аналитик", Rows(_addin.CallCom(Api, "GetAnalysts"), "name_rus"));
            Assert.Equal("7901|Компания1/7902|Компания2", Rows(_addin.CallCom(Api, "GetEmitents"), "fininstid", "shortname_rus"));
            Assert.Equal("5/6", Rows(_addin.CallCom(Api, "GetMarketMakers"), "id"));
            Assert.Equal("7701", Rows(_addin.CallCom(Api, "GetPriceConsensus"), "fintoolid"));
            Assert.Equal("7701|ComBond1/7702|ComBond2", Rows(_addin.CallCom(Api, "GetSecurities"), "fintoolid", "name"));
            // The unknown code XX still gets a row, with an empty fintoolid.
            Assert.Equal("7702|7702/XX|", Rows(_addin.CallCom(Api, "GetTargetPrices", List("7702", "XX")), "RequestedCode", "fintoolid"));
            // Market maker 9 matches neither seeded id, 5 or 6, so the call returns an error that
            // names it.
            Assert.EndsWith("Указаны невалидные значения маркетмейкеров: 9", Error(_addin.CallCom(Api, "GetTargetPrices", List("7701"), List(9))));
        }
    }
}
