/*
 * Checks that the marking COM API, called as a macro would call it through the shared add-in
 * fixture, answers from the records written to the Marking endpoints. The test seeds the common
 * data, writes codes, rules and values, and compares the chosen columns of each answer to an
 * expected string. In that string columns are joined with "|" and rows with "/". A reversed date
 * range must come back as an error.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>MarkingComApi: the marking codes, rules and values of instruments for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class MarkingComApiTests
    {
        /// <summary>
        /// COM class name that every CallCom in this class goes to.
        /// </summary>
        private const string Api = "RennoTra.MarkingComApi";
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit passes in the fixture shared by the whole collection, so every test class in it
        /// drives the same add-in.
        /// </summary>
        public MarkingComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // A single group record nests two classifiers, and GetCodes flattens them into two
            // rows. Each row repeats group 1 and Г1, and from_date is cut to its date.
            _addin.WriteRecords("Marking/Codes", false, new
            {
                id_group = 1, shortname_rus = "Г1", fullname_rus = "Группа 1",
                classificatiors = new[] { new { id_code = 10, shortname_rus = "К10", from_date = "2020-01-01T00:00:00" }, new { id_code = 11, shortname_rus = "К11", from_date = "2021-01-01T00:00:00" } }
            });
            // id_code is written as text here, and the rows echo it unchanged.
            _addin.WriteRecords("Marking/Rules", false, new { id_group = 1, id_code = "10", shortname_rus = "П10" }, new { id_group = 1, id_code = "11", shortname_rus = "П11" });
            _addin.WriteRecords("Marking/Values", false, new { fintoolId = 7701 }, new { fintoolId = 7702 });

            // One row a classifier, with its group.
            Assert.Equal("1|Г1|10|К10|2020-01-01/1|Г1|11|К11|2021-01-01",
                Rows(_addin.CallCom(Api, "GetCodes", Date), "id_group", "group_shortname_rus", "id_code", "shortname_rus", "from_date"));
            Assert.Equal("1|10|П10/1|11|П11", Rows(_addin.CallCom(Api, "GetRules"), "id_group", "id_code", "shortname_rus"));
            // Codes are requested as Isin2 then Isin1 and come back in that order, not in write
            // order (7701 first). RequestedCode echoes each asked code.
            Assert.Equal($"{Isin2}|7702/{Isin1}|7701", Rows(_addin.CallCom(Api, "GetValues", List(Isin2, Isin1), Date.AddDays(-5), Date), "RequestedCode", "fintoolId"));
            // Here dateFrom lies five days after dateTo, so the call answers with the
            // invalid-interval message instead of rows.
            Assert.EndsWith("Задан некорректный промежуток времени", Error(_addin.CallCom(Api, "GetValues", List(Isin1), Date, Date.AddDays(-5))));
        }
    }
}
