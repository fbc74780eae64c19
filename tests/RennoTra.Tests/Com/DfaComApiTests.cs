/*
 * Checks the COM class for digital financial assets against records written to the fixture's Dfa
 * service paths. Companies seeds the Seed instruments and two companies, so that Inn1 resolves to
 * fininstid 7901 for the role lookups. Each assertion calls one method and joins the chosen fields
 * of the rows with "|" and "/". The last two calls check that invalid event types and roles come
 * back as table errors that name the rejected values.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>DfaComApi: the digital financial assets for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class DfaComApiTests
    {
        /// <summary>
        /// COM class name that every call in this class goes to.
        /// </summary>
        private const string Api = "RennoTra.DfaComApi";
        private readonly AddinFixture _addin;

        public DfaComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // Companies gives Inn1 fininstid 7901, which the organizer and default-event records
            // use.
            Companies(_addin);
            // Only 8801 has an ISIN, so rows for 8802 show an empty IsinCode later.
            _addin.WriteRecords("Dfa/common-data", false,
                new { Fintoolid = 8801, Isin = "RU000ADFA011", RegCode = "ЦФА-1", ShortNameRus = "ЦФА1", IdTypeFintool = 2 },
                new { Fintoolid = 8802, RegCode = "ЦФА-2", ShortNameRus = "ЦФА2", IdTypeFintool = 3 });
            _addin.WriteRecords("Dfa/classification", false, new { Fintoolid = 8801, IdTypeFintool = 2, IdTypeGroup = 1 }, new { Fintoolid = 8802, IdTypeFintool = 3, IdTypeGroup = 1 });
            _addin.WriteRecords("Dfa/type-groups", false, new { Id = 1, ShortNameRus = "Группа" });
            // Type 3 has no FullNameRus, which leaves the last field of the second classification
            // row empty.
            _addin.WriteRecords("Dfa/types", false, new { Id = 2, IdTypeGroup = 1, ShortNameRus = "Тип2", FullNameRus = "Тип два" }, new { Id = 3, IdTypeGroup = 1, ShortNameRus = "Тип3" });
            _addin.WriteRecords("Dfa/fintool-codes", false, new { IdCode = 1, Fintoolid = 8801, Code = "К1" });
            // Two timetable entries for 8801 make the calendar answer two identical rows for the
            // requested code ЦФА-1.
            _addin.WriteRecords("Dfa/calendar", true, new { TimetableFields = new[] { new { Fintoolid = 8801, Id = 1 }, new { Fintoolid = 8801, Id = 2 } } });
            _addin.WriteRecords("Dfa/default-events", false, new { Fintoolid = 8802, IssuerId = 7901, PayDate = "2023-05-05T00:00:00" });
            // Both distributions end within the ten days before Date. The expected row order
            // follows the end date, earlier first.
            _addin.WriteRecords("Dfa/auction-data", false, new { Fintoolid = 8802, EndDistDate = "2024-01-05T00:00:00" }, new { Fintoolid = 8801, EndDistDate = "2024-01-09T00:00:00" });
            // Two bases give two floater rows for the same fintool and start point.
            _addin.WriteRecords("Dfa/floater-data", false, new { Fintoolid = 8801, StartPoint = 1, Bases = new[] { new { Fintoolid = 5 }, new { Fintoolid = 6 } } });
            _addin.WriteRecords("Dfa/org-roles", false, new { Id = 1, Code = "ORG", ShortNameRus = "Организатор" }, new { Id = 2, Code = "OPR", ShortNameRus = "Оператор" });
            // Role 2 is OPR, so asking by Inn1 with OPR finds fintool 8801 through fininstid 7901.
            _addin.WriteRecords("Dfa/organizers", false, new { Fintoolid = 8801, Fininstid = 7901, IdOrgRole = 2 });
            _addin.WriteRecords("Dfa/emission-docs", false, new { Fintoolid = 8802, Link = "http://docs/2" });

            // The group and type names joined to the classification.
            Assert.Equal("8801|Группа|Тип2|Тип два/8802|Группа|Тип3|", Rows(_addin.CallCom(Api, "GetClassification"), "Fintoolid", "TypeGroupShortNameRus", "TypeShortNameRus", "TypeFullNameRus"));
            // List passes the values as one array argument. Both common-data rows are expected
            // here.
            Assert.Equal("8801|ЦФА-1/8802|ЦФА-2", Rows(_addin.CallCom(Api, "GetCommonData", List(2)), "Fintoolid", "RegCode"));
            Assert.Equal("1|8801|К1", Rows(_addin.CallCom(Api, "GetFintoolClassificationCodes", Date, Date), "IdCode", "Fintoolid", "Code"));
            Assert.Equal("ЦФА-1|REGCODE|8801/ЦФА-1|REGCODE|8801", Rows(_addin.CallCom(Api, "GetCalendar", List("ЦФА-1")), "RequestedCode", "RequestedType", "Fintoolid"));
            Assert.Equal("8802|8802|7901", Rows(_addin.CallCom(Api, "GetDefaultEvents", List("8802")), "RequestedCode", "Fintoolid", "FininstId"));
            // By the end of distribution, with the codes from the instruments cache.
            Assert.Equal("8802|ЦФА-2|/8801|ЦФА-1|RU000ADFA011", Rows(_addin.CallCom(Api, "GetAuctionData", Date.AddDays(-10)), "Fintoolid", "RegCode", "IsinCode"));
            // A row a base of the floater.
            Assert.Equal("RU000ADFA011|8801|1/RU000ADFA011|8801|1", Rows(_addin.CallCom(Api, "GetFloaterData", List("RU000ADFA011"), Date), "RequestedCode", "Fintoolid", "StartPoint"));
            // An unknown code is expected to return a row with FintoolId 0 and Found FALSE, not an
            // error.
            Assert.Equal("ЦФА-1|8801|TRUE/ЦФА-9|0|FALSE", Rows(_addin.CallCom(Api, "CheckDfaIds", List("ЦФА-1", "ЦФА-9")), "Id", "FintoolId", "Found"));
            Assert.Equal($"{Inn1}|ЦФА1|ЦФА-1|Оператор|7901", Rows(_addin.CallCom(Api, "GetFintoolByRole", List(Inn1), List("OPR")), "RequestedCode", "FintoolShortNameRus", "FintoolRegCode", "RoleName", "Fininstid"));
            Assert.Equal("8801|Оператор|7901", Rows(_addin.CallCom(Api, "GetCompanyByRole", List("8801")), "RequestedCode", "RoleName", "Fininstid"));
            Assert.Equal("ЦФА-2|http://docs/2", Rows(_addin.CallCom(Api, "GetEmissionDocs", List("ЦФА-2")), "RequestedCode", "Link"));

            // An event type outside the known set fails the whole call, and the error lists NOPE.
            Assert.Contains("Аргумент eventTypes содержит некорректные значения: NOPE", Error(_addin.CallCom(Api, "GetCalendar", List("ЦФА-1"), List("NOPE"))));
            Assert.EndsWith("В аргументе roleIds указаны некорректные роли: XXX", Error(_addin.CallCom(Api, "GetFintoolByRole", List(Inn1), List("XXX"))));
        }
    }
}
