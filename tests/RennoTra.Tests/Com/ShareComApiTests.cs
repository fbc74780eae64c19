/*
 * Checks the dividend yield call: two years for one instrument are written, the answer must list
 * them by year for the requested code, and a null code list must give a missing-argument error.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>ShareComApi: the MOEX dividend yields for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class ShareComApiTests
    {
        private const string Api = "RennoTra.ShareComApi";
        private readonly AddinFixture _addin;

        public ShareComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // The years are written newest first, so the ordering check below is not met by
            // chance.
            _addin.WriteRecords("Moex/DividendYield", false, new { fintoolId = 7701, year = 2023 }, new { fintoolId = 7701, year = 2022 });

            // The years in order.
            Assert.Equal($"{Isin1}|7701|2022/{Isin1}|7701|2023", Rows(_addin.CallCom(Api, "MoexDividendYield", List(Isin1)), "RequestedCode", "fintoolId", "year"));
            // A single null argument stands for the code list and gives the missing "codes" error.
            Assert.Contains("Аргумент \"codes\" не указан", Error(_addin.CallCom(Api, "MoexDividendYield", new object[] { null })));
        }
    }
}
