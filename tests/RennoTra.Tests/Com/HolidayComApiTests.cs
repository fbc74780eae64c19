/*
 * Seeds a country and its holiday records, clears the countries cache, and checks the holiday COM
 * API by country code in letters or digits and by company. It also checks that a reversed period
 * or an unknown country code gives the expected error text. One company holiday is written under
 * country 0, to be found only through the company.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>HolidayComApi: the holiday calendars of countries and companies for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class HolidayComApiTests
    {
        private const string Api = "RennoTra.HolidayComApi";
        private readonly AddinFixture _addin;

        public HolidayComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Companies(_addin);
            _addin.WriteRecords("Dictionary/Countries", false, new { country_id = 643, code_rus = 643, code_eng = "RUS", code2_eng = "RU", shortname_rus = "Россия" });
            // The cache is cleared after the country is written, so the next lookup reads country
            // 643.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CountriesCache");
            _addin.WriteRecords("Info/Holidays", false,
                new { countryId = 643, fininstId = 0, event_date = "2024-01-01T00:00:00", fullname_rus = "Новый год" },
                new { countryId = 643, fininstId = 0, event_date = "2024-01-01T00:00:00", fullname_rus = "Нерабочий день" },
                new { countryId = 643, fininstId = 0, event_date = "2024-01-06T00:00:00", fullname_rus = "Нерабочий день" },
                new { countryId = 0, fininstId = 7901, event_date = "2024-01-02T00:00:00", fullname_rus = "День компании" });

            // RUS finds country 643; every holiday in the period comes back, including two on
            // 2024-01-01.
            Assert.Equal("2024-01-01|Новый год/2024-01-01|Нерабочий день/2024-01-06|Нерабочий день",
                Rows(_addin.CallCom(Api, "GetCountryHolidays", "RUS", Date.AddDays(-10), Date), "event_date", "fullname_rus"));
            // Banner days only: no plain days off, one row a date.
            Assert.Equal("2024-01-01|Новый год", Rows(_addin.CallCom(Api, "GetCountryHolidays", "643", Date.AddDays(-10), Date, true), "event_date", "fullname_rus"));
            // The company's INN finds the record written under fininstId 7901 with country 0.
            Assert.Equal("2024-01-02|День компании", Rows(_addin.CallCom(Api, "GetCompanyHolidays", Inn1, Date.AddDays(-10), Date), "event_date", "fullname_rus"));

            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetCompanyHolidays", "7901", Date, Date.AddDays(-10))));
            // ZZZ matches no seeded code; with no period given, the country error is what the call
            // returns.
            Assert.EndsWith("Указан неверный код страны", Error(_addin.CallCom(Api, "GetCountryHolidays", "ZZZ")));
        }
    }
}
