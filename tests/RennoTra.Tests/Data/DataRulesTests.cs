using System;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Common;
using RennoTra.Models;
using RennoTra.Providers;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Data
{
    /// <summary>The rules the data jobs rest on: cache lookups by code, column definitions, paging, DataHub failures.</summary>
    [Collection(AddinFixture.Collection)]
    public class DataRulesTests
    {
        private const string Sys = "RennoTra.AddinSystem";
        private readonly AddinFixture _addin;

        public DataRulesTests(AddinFixture addin) => _addin = addin;

        /// <summary>
        /// A cache finds a code by the id field its type names, or by every id field when it names none; a code already in
        /// memory and codes asked from the DataHub come back together, and a valid code that nothing holds is not found.
        /// </summary>
        [Theory]
        [InlineData("FintoolCache", "fintoolid", "9901,fintoolid|4B02-02-99002-A,regcode|RU000ADRL012,isincode|RU000ADRL038,isincode",
            "9901/9902/9901/Не найден в категории \"Глобальные инструменты\"")]
        [InlineData("FintoolCache", "fintoolid", "4B02-01-99001-A|9902|RU000ADRL038", "9901/9902/Не найден в категории \"Глобальные инструменты\"")]
        [InlineData("CompaniesCache", "fininstid", "9801,fininstid|1027700088206,ogrn|7700008826,inn|1027700088305,ogrn",
            "9801/9802/9802/Не найден в категории \"Компании\"")]
        [InlineData("CompaniesCache", "fininstid", "1027700088107|7700008826|1027700088305", "9801/9802/Не найден в категории \"Компании\"")]
        public void CachesFindCodesByTheirIdKind(string cache, string id, string codes, string expected)
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9901, isincode = "RU000ADRL012", regcode = "4B02-01-99001-A", nickname = "Drl1", fintooltype = "Облигация", status = "В обращении" },
                new { fintoolid = 9902, isincode = "RU000ADRL020", regcode = "4B02-02-99002-A", nickname = "Drl2", fintooltype = "Облигация", status = "В обращении" });
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 9801, inn = "7700008819", ogrn = "1027700088107", shortname_rus = "Д1" },
                new { fininstid = 9802, inn = "7700008826", ogrn = "1027700088206", shortname_rus = "Д2" });
            _addin.CallCom(Sys, "ClearCache", cache);
            var list = codes.Split('|');
            _addin.CallCom(Sys, "TestCache", cache, list[0]);

            var found = (ITableResult)_addin.CallCom(Sys, "TestCache", cache, (object)list.Cast<object>().ToArray());

            Assert.Equal(expected, string.Join("/", Enumerable.Range(0, found.Rows.Count).Select(found.Rows.Item)
                .Select(r => Text(r.Item("IsValid")) == "TRUE" ? Text(r.Item(id)) : Text(r.Item("RequestedCodeError")))));
        }

        /// <summary>
        /// Column definitions come from the resource named as their type: unordered ones take the written order, and with
        /// no default column the first ten are the default ones; a type with no resource has none.
        /// </summary>
        [Theory]
        [InlineData(typeof(PfiParamsFields), "IsinBase,ExpirationDate,Nominal,RatePeriod,CurrencyCode,LotSize,Price,Point,CurrencyRate,InstrumentType")]
        [InlineData(typeof(RatingField), "code_name,rating_id,agency_eng,term_type_name,scale_type_name,ScaleShortName_Rus,for_company,for_instrument")]
        public void ColumnDefinitionsComeFromTheResourceOfTheTypesName(Type type, string defaults)
        {
            var provider = EfirContainer.Resolve<IResourceFieldsProvider>();

            var columns = provider.GetFields(type).Cast<BaseColumns>().ToList();

            Assert.Equal(Enumerable.Range(0, columns.Count).Select(i => (int?)i), columns.Select(c => c.Order));
            Assert.Equal(defaults, string.Join(",", columns.Where(c => c.IsDefault).Select(c => c.Code)));
            Assert.Equal("Could not get resource String", Assert.Throws<ApplicationException>(() => provider.GetFields(typeof(string))).Message);
        }

        /// <summary>
        /// A paged request asks page after page until one comes back empty, stops after a first page shorter than its size,
        /// and fails as a whole when one page fails (a record the client cannot read, on the third page).
        /// </summary>
        [Theory]
        [InlineData(2, false, 4, "9701,9702,9703,9704,9705")]
        [InlineData(10, false, 1, "9701,9702,9703,9704,9705")]
        [InlineData(2, true, 3, "")]
        public async Task PagesAreFetchedUntilAnEmptyPage(int pageSize, bool unreadable, int requests, string ids)
        {
            var records = Enumerable.Range(9701, 5).Select(i => (object)new { fintoolId = i, eventType = "CPN" });
            _addin.WriteRecords("Info/CalendarV2", false, records.Concat(unreadable ? new object[] { new { fintoolId = "x" } } : new object[0]).ToArray());
            int Asked() => _addin.Requests.Count(r => r.StartsWith("POST /v2/Info/CalendarV2"));
            var before = Asked();

            var result = await EfirContainer.Resolve<IInfoApi>().CalendarV2Async(new CalendarV2Request { pageSize = pageSize });

            Assert.Equal(requests, Asked() - before);
            Assert.Equal(unreadable, result.Fail);
            Assert.Equal(ids, string.Join(",", result.Value?.Select(v => v.FinToolID) ?? new long?[0]));
        }

        /// <summary>
        /// A failed DataHub call reaches a COM method's caller with the message the client gives its kind of failure: an
        /// error status with the DataHub's error text, a reply it cannot read with the reading error.
        /// </summary>
        [Theory]
        [InlineData(true, "[DataHubServerException]Ошибка HTTP-запроса Bond/AuctionData (404 NotFound). No record of Bond/AuctionData matches the request (Bond/AuctionData)")]
        [InlineData(false, "[DataHubBusinessException](200 OK) [JsonSerializationException]Error converting value \"x\"")]
        public void ADataHubFailureBecomesTheCallsError(bool errorStatus, string message)
        {
            if (errorStatus)
                _addin.WriteRecords("Bond/AuctionData", true);
            else
                _addin.WriteRecords("Bond/AuctionData", false, new { id_fintool = "x", begdist_date = "2024-01-10T00:00:00" });

            var result = (ITableResult)_addin.CallCom("RennoTra.BondComApi", "AuctionData", Date, Date);

            Assert.Contains(message, result.Errors.Item(0));
        }
    }
}
