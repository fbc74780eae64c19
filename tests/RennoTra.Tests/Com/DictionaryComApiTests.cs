/*
 * Checks the COM class for dictionaries of literals and categories. Each of the five dictionaries
 * gets one record at its service path, and the matching getter must return that record's fields,
 * read through ControllerData.Rows.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>DictionaryComApi: the dictionaries of categories and liters for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class DictionaryComApiTests
    {
        /// <summary>
        /// COM class name used in every call below.
        /// </summary>
        private const string Api = "RennoTra.DictionaryComApi";
        private readonly AddinFixture _addin;

        public DictionaryComApiTests(AddinFixture addin) => _addin = addin;

        /// <summary>
        /// Each dictionary holds a single record, so the expected text for each getter is exactly
        /// one row.
        /// </summary>
        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // The literal record's fields must come back in the order id, type, letter, name.
            _addin.WriteRecords("Dictionary/LiterList", false, new { id = 1, id_litertype = 2, litera = "А", shortname_rus = "Лит А" });
            _addin.WriteRecords("Dictionary/emitent-category", false, new { id = 11, id_type_category = 1, shortname_rus = "ЭК" });
            _addin.WriteRecords("Dictionary/fintool-category", false, new { id = 12, id_type_category = 2, shortname_rus = "ИК" });
            _addin.WriteRecords("Dictionary/emitent-type-category", false, new { id = 13, shortname_rus = "ЭТК" });
            _addin.WriteRecords("Dictionary/fintool-type-category", false, new { id = 14, shortname_rus = "ИТК" });

            // Rows returns the first table error in place of rows, so a failed call shows up here
            // as a mismatch.
            Assert.Equal("1|2|А|Лит А", Rows(_addin.CallCom(Api, "GetLiterList"), "id", "id_litertype", "litera", "shortname_rus"));
            Assert.Equal("11|1|ЭК", Rows(_addin.CallCom(Api, "GetEmitentCategory"), "id", "id_type_category", "shortname_rus"));
            Assert.Equal("12|2|ИК", Rows(_addin.CallCom(Api, "GetFintoolCategory"), "id", "id_type_category", "shortname_rus"));
            Assert.Equal("13|ЭТК", Rows(_addin.CallCom(Api, "GetEmitentTypeCategory"), "id", "shortname_rus"));
            Assert.Equal("14|ИТК", Rows(_addin.CallCom(Api, "GetFintoolTypeCategory"), "id", "shortname_rus"));
        }
    }
}
