/*
 * Checks the category and classifier functions of instruments and of companies. The constructor
 * writes the shared companies and instruments, then dictionaries that give each category and
 * classifier its name and group. It also writes value records that tie those to fintool and
 * fininst ids, which the ISINs and company codes passed to the functions resolve to. Results are
 * compared as text, with rows joined by "/" and cells by "|". Failures are checked by the #VALUE!
 * in the cell together with the message in the add-in's error log.
 */
using System.Collections.Generic;
using ExcelDna.Integration;
using Xunit;

namespace RennoTra.Tests.Functions
{
    /// <summary>The category and classifier worksheet functions of instruments and companies.</summary>
    [Collection(AddinFixture.Collection)]
    public class ClassificationFunctionsTests
    {
        private readonly AddinFixture _addin;

        public ClassificationFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            // Isin1 and Isin2 resolve to fintool ids 6501 and 6502, and the company codes 6401 and
            // 6402 to the companies with those ids.
            RatingRecords.Write(addin);
            addin.WriteRecords("Dictionary/fintool-type-category", false, new { id = 5, shortname_rus = "Сектор" });
            addin.WriteRecords("Dictionary/fintool-category", false, new { id = 51, shortname_rus = "Банки" }, new { id = 52, shortname_rus = "Нефть" });
            // 6502 holds two categories of group 5, so its value joins two names.
            addin.WriteRecords("Info/fintool-category-value", false,
                new { fintoolid = 6501, categories = new[] { new { id_category = 51, id_type_category = 5 } } },
                new { fintoolid = 6502, categories = new[] { new { id_category = 52, id_type_category = 5 }, new { id_category = 51, id_type_category = 5 } } });
            addin.WriteRecords("Dictionary/emitent-type-category", false, new { id = 6, shortname_rus = "Отрасль" });
            addin.WriteRecords("Dictionary/emitent-category", false, new { id = 61, shortname_rus = "Финансы" }, new { id = 62, shortname_rus = "Энергетика" });
            addin.WriteRecords("Info/emitent-category-value", false,
                new { fininstid = 6401, categories = new[] { new { id_category = 61, id_type_category = 6 } } },
                new { fininstid = 6402, categories = new[] { new { id_category = 62, id_type_category = 6 } } });
            // The classifiers of instruments (usage 1) and of companies (usage 2).
            addin.WriteRecords("Info/ClassificationCodes", true,
                new { usage = 1, Groups = new[] { new { Id = 3, Classificators = new[] { new { Id = 301, ShortNameRus = "ОКВЭД2", ForUseIn = "F" } } } } },
                new { usage = 2, Groups = new[] { new { Id = 2, Classificators = new[] { new { Id = 201, ShortNameRus = "Отрасль", ForUseIn = "I" } } } } });
            // Both instruments' codes belong to classifier 301, and both companies' codes to 201,
            // the ids the ClassificationCodes records list.
            addin.WriteRecords("Info/FintoolClassification", false, new { fintoolid = 6501, id_code = 301, code = "64.19" }, new { fintoolid = 6502, id_code = 301, code = "06.10" });
            addin.WriteRecords("Info/EmitentClassification", false, new { fininstid = 6401, id_code = 201, code = "K" }, new { fininstid = 6402, id_code = 201, code = "B" });
            addin.NewSheet("C4");
        }

        [Fact]
        public void FintoolCategoryValuesJoinsTheInstrumentsCategoriesOfTheGroup()
        {
            // Group 5 gives Банки for 6501 and, for 6502, Нефть and Банки joined by "; " in the
            // record's order, with one row per ISIN in the order given.
            Assert.Equal("Банки/Нефть; Банки", RatingRecords.Rows(_addin.Call("FintoolCategoryValues", _addin.Column("A10", RatingRecords.Isin1, RatingRecords.Isin2), "5")));
        }

        [Fact]
        public void FintoolClassificationValuesGivesTheInstrumentsCodes()
        {
            Assert.Equal("64.19/06.10", RatingRecords.Rows(_addin.Call("FintoolClassificationValues", _addin.Column("A10", RatingRecords.Isin1, RatingRecords.Isin2), "301")));
        }

        [Fact]
        public void CompanyCategoryValuesGivesTheCompaniesCategories()
        {
            // Group 6 maps category 61 to Финансы and 62 to Энергетика, one row per company code.
            Assert.Equal("Финансы/Энергетика", RatingRecords.Rows(_addin.Call("CompanyCategoryValues", _addin.Column("A10", "6401", "6402"), "6")));
        }

        [Fact]
        public void CompanyClassificationValuesGivesTheCompaniesCodes()
        {
            Assert.Equal("K/B", RatingRecords.Rows(_addin.Call("CompanyClassificationValues", _addin.Column("A10", "6401", "6402"), "201")));
        }

        /// <summary>
        /// Each row holds the function, the instrument or company code, the group or classifier
        /// codes and a part of the logged message. Duplicates are reported as the code with its
        /// count, and an unknown company gets a message of its own, unlike an unknown instrument.
        /// </summary>
        public static IEnumerable<object[]> ArgumentErrors => new[]
        {
            // A group or classifier given twice.
            new object[] { "FintoolCategoryValues", RatingRecords.Isin1, new object[] { "5", "5" }, "дубликаты: 5 (2)" },
            new object[] { "FintoolClassificationValues", RatingRecords.Isin1, new object[] { "301", "301" }, "дубликаты: 301 (2)" },
            new object[] { "CompanyCategoryValues", "6401", new object[] { "6", "6" }, "дубликаты: 6 (2)" },
            new object[] { "CompanyClassificationValues", "6401", new object[] { "201", "201" }, "дубликаты: 201 (2)" },
            // An unknown instrument or company.
            new object[] { "FintoolCategoryValues", "XX0000000000", "5", "не найдены: XX0000000000" },
            new object[] { "FintoolClassificationValues", "XX0000000000", "301", "не найдены: XX0000000000" },
            new object[] { "CompanyCategoryValues", "6499", "6", "организации не найдены: 6499" },
            new object[] { "CompanyClassificationValues", "6499", "201", "организации не найдены: 6499" },
        };

        [Theory]
        [MemberData(nameof(ArgumentErrors))]
        public void AWrongCodeGivesValueError(string function, string code, object groups, string message)
        {
            // Codes in a column, as a range of cells gives them (a row is read as a code and its type).
            var groupCodes = groups is object[] list ? _addin.Column("B10", list) : groups;
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call(function, code, groupCodes));
            // The cell shows only #VALUE!, so the reason is read from the last error in the log.
            Assert.Contains(message, RatingRecords.LastError());
        }
    }
}
