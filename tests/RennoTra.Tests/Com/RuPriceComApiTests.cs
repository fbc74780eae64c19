/*
 * Checks the RU Price history call: two securities and two history rows for the first one are
 * written to the data hub, the history over a two-day window is asked for, and a window whose end
 * comes before its start must give an error.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>RuPriceComApi: the RU Price history for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class RuPriceComApiTests
    {
        private const string Api = "RennoTra.RuPriceComApi";
        private readonly AddinFixture _addin;

        public RuPriceComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // Only 7701 gets history rows, and only Isin1 is asked for, so the second security has
            // nothing to return.
            _addin.WriteRecords("RuPrice/Securities", false, new { fintoolid = 7701, isin = Isin1, id_iss = 7801 }, new { fintoolid = 7702, isin = Isin2, id_iss = 7802 });
            _addin.WriteRecords("RuPrice/History", false,
                new { fintoolid = 7701, calcdate = "2024-01-09T00:00:00" }, new { fintoolid = 7701, calcdate = "2024-01-10T00:00:00" });

            // Both history rows fall in the window that ends on Date, and they come back in date
            // order with calcdate shown as a date only.
            Assert.Equal($"{Isin1}|7701|2024-01-09/{Isin1}|7701|2024-01-10",
                Rows(_addin.CallCom(Api, "GetHistory", List(Isin1), Date.AddDays(-2), Date), "RequestedCode", "fintoolid", "calcdate"));
            // Start and end swapped gives the period error instead of rows.
            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetHistory", List(Isin1), Date, Date.AddDays(-2))));
        }
    }
}
