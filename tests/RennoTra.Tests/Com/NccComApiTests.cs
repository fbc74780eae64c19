/*
 * Checks that the NCC COM API, called as a macro through the shared add-in fixture, answers from
 * the risk records of six Moex endpoints. Every endpoint holds the same three rows, two for
 * fintool 7701 and one for 7702. The assertions therefore show how each method selects rows: by
 * fintool id, by ISIN over a range, with no arguments, or with the date left out. A reversed range
 * and a currency with no known fintool id are covered as well.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>NccComApi: the NCC risk parameters for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class NccComApiTests
    {
        private const string Api = "RennoTra.NccComApi";
        private readonly AddinFixture _addin;

        public NccComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // Same three rows on each endpoint: 7701 with 101.5 and 0.1, 7701 with 102.5 and 0.2,
            // and 7702 with 99.5 and 0.3.
            foreach (var method in new[] { "NccMarketRiskCurrency", "NccMarketRiskFond", "NccIndicativeRiskCurrency", "NccIndicativeRiskFond", "NccIndicativeRiskFutures", "NccPercentRiskFond" })
                _addin.WriteRecords("Moex/" + method, false, new { fintoolId = 7701, settl_price = 101.5, risk_fall_rate = 0.1 },
                    new { fintoolId = 7701, settl_price = 102.5, risk_fall_rate = 0.2 }, new { fintoolId = 7702, settl_price = 99.5, risk_fall_rate = 0.3 });
            // Empty holiday list, so no holiday moves the last working day used when the date is
            // left out.
            _addin.WriteRecords("Info/Holidays", false);

            // By fintool id, both 7701 rows come back in written order, and the 7702 row is left
            // out.
            Assert.Equal("7701|0.1/7701|0.2", Rows(_addin.CallCom(Api, "GetMarketRiskCurrency", 7701, Date), "fintoolid", "risk_fall_rate"));
            Assert.Equal("7701|101.5/7701|102.5", Rows(_addin.CallCom(Api, "GetMarketRiskFond", 7701, Date), "fintoolid", "settl_price"));
            Assert.Equal("7702|0.3", Rows(_addin.CallCom(Api, "GetIndicativeRiskCurrency", 7702, Date), "fintoolid", "risk_fall_rate"));
            // Without a date: the last working day.
            Assert.Equal("7702|0.3", Rows(_addin.CallCom(Api, "GetIndicativeRiskFond", 7702), "fintoolid", "risk_fall_rate"));
            // With no argument every row is returned, 7701 twice then 7702.
            Assert.Equal("7701/7701/7702", Rows(_addin.CallCom(Api, "GetIndicativeRiskFutures"), "fintoolid"));
            // The ISIN is resolved to 7701 and read over a five-day range.
            Assert.Equal("7701|0.1/7701|0.2", Rows(_addin.CallCom(Api, "GetPercentRiskFond", Isin1, Date.AddDays(-5), Date), "fintoolid", "risk_fall_rate"));
            // The currencies' instrument ids come from the resource CurrencyFintoolId, which names none: no rows.
            Assert.Equal(0, Count(_addin.CallCom(Api, "GetPercentRiskCurrency", "USD", Date.AddDays(-5), Date)));
            // Same range reversed, which must fail with the invalid-interval message.
            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetPercentRiskFond", Isin1, Date, Date.AddDays(-5))));
        }
    }
}
