using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>CountryComApi: the countries and currencies dictionaries for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class CountryComApiTests
    {
        private const string Api = "RennoTra.CountryComApi";
        private readonly AddinFixture _addin;

        public CountryComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("Dictionary/Countries", false,
                new { country_id = 643, code_rus = 643, code_eng = "RUS", code2_eng = "RU", shortname_rus = "Россия", currency_code = "RUB" },
                new { country_id = 398, code_rus = 398, code_eng = "KAZ", code2_eng = "KZ", shortname_rus = "Казахстан", currency_code = "KZT" });
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", iso_number = 840, activity = 1 }, new { id = 2, code = "XAU", iso_number = 959, activity = 1, not_okv = 1 },
                new { id = 3, code = "DEM", iso_number = 276, activity = 1, end_date = "2001-12-31T00:00:00" });
            // An update of the caches that an earlier call started in the background may still save the service's earlier
            // list after they are cleared: they are cleared until the currencies read are the new ones.
            Assert.True(_addin.WaitUntil(() =>
            {
                foreach (var cache in new[] { "CountriesCache", "CurrenciesCache", "Memory" })
                    _addin.Host.CallCom("RennoTra.AddinSystem", "ClearCache", cache);
                return Rows(_addin.Host.CallCom(Api, "GetCurrencies", List("USD", "XAU", "DEM"), Date), "code") == "USD/XAU";
            }, 10));

            Assert.Equal("643|Россия|RUB/398|Казахстан|KZT", Rows(_addin.CallCom(Api, "GetCountries", List("RUS", "KZ")), "country_id", "shortname_rus", "currency_code"));
            // A currency that ended before the date is left out; without KKV the currencies outside the OKV are left out.
            Assert.Equal("USD/XAU", Rows(_addin.CallCom(Api, "GetCurrencies", List("USD", "XAU", "DEM"), Date), "code"));
            Assert.Equal("USD", Rows(_addin.CallCom(Api, "GetCurrencies", List("USD", "XAU", "DEM"), Date, false), "code"));
            Assert.Contains("Аргумент \"date\"", Error(_addin.CallCom(Api, "GetCurrencies", List("USD"), "завтра")));
        }
    }
}
