/*
 * Calls the add-in's reference and helper worksheet functions through the shared add-in fixture
 * and checks both the value each call returns and what it writes around the calling cell. The
 * constructor seeds two companies keyed by INN and fininstid and opens a fresh workbook with B2
 * selected, so every written value is checked relative to B2. Tests that need further records,
 * such as metadata or the fintool cache, write them before their first call. NewSheet empties the
 * memory cache, so those calls read these records and nothing cached by an earlier test.
 */
using System;
using System.Linq;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The reference and helper worksheet functions, called from a cell through the host.</summary>
    [Collection(AddinFixture.Collection)]
    public class ReferenceFunctionsTests
    {
        /// <summary>
        /// Ref1 is accepted as an ISIN and is also the source of a rejected one, with its last
        /// digit changed. Inn1 and Inn2 are the INNs of the two seeded companies, and Inn1 with its
        /// last digit altered is the INN that fails validation.
        /// </summary>
        private const string Ref1 = "RU000A0REF16", Inn1 = "7712345671", Inn2 = "7812345675";
        /// <summary>
        /// xUnit shares this fixture across the whole collection and runs the collection's tests
        /// one after another, so records and privileges written here remain for later tests.
        /// </summary>
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds a new instance for each test, so the seeding and the new sheet below are
        /// repeated before every test.
        /// </summary>
        public ReferenceFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            // Writes an empty list for this path, so any lookup of it during these tests finds no
            // records.
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The fininstid values 8101 and 8102 are what RefCompany and EfirCompanies return for
            // the fininstid field and what they match when given a numeric code.
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 8101, shortname_rus = "Первая", shortname_eng = "First", fullname_rus = "ПАО Первая", inn = Inn1, ogrn = "1027700000011" },
                new { fininstid = 8102, shortname_rus = "Вторая", shortname_eng = "Second", fullname_rus = "ПАО Вторая", inn = Inn2, ogrn = "1027700000022" });
            // B2 is the caller. Functions that spread their result keep the first value in the
            // caller and write the rest to the right (C2, D2) or, when asked, below (B3).
            _addin.NewSheet("B2");
        }

        [Fact]
        public void IsCodeValidChecksTheCodeByTheCachesValidator()
        {
            // Arguments are the cache, the code and the code's field. The seeded Inn1 passes, and
            // the same INN with a different last digit fails.
            Assert.Equal(true, _addin.Call("IsCodeValid", "CompaniesCache", Inn1, "inn"));
            Assert.Equal(false, _addin.Call("IsCodeValid", "CompaniesCache", "7712345672", "inn"));
            Assert.Equal(true, _addin.Call("IsCodeValid", "FintoolCache", Ref1, "isincode"));
            Assert.Equal(false, _addin.Call("IsCodeValid", "FintoolCache", "RU000A0REF17", "isincode"));
        }

        [Fact]
        public void MainReferenceFieldsListsTheGroupsFields()
        {
            _addin.WriteRecords("BridaZo/Metadata", false,
                new { codename = "isincode", description_rus = "Код ISIN", description_eng = "ISIN code", field_group = "MAIN", field_subgroup = "Коды" },
                new { codename = "nickname", description_rus = "Краткое наименование", description_eng = "Short name", field_group = "MAIN", field_subgroup = "Наименования" },
                new { codename = "couponrate", description_rus = "Ставка купона", description_eng = "Coupon rate", field_group = "COUPONS", field_subgroup = "Купоны" });

            // The caller receives the header "GroupCode", and each field of the group gets a row
            // from row 3 with group, subgroup, codename, Russian and English description in
            // columns B to F.
            Assert.Equal("GroupCode", _addin.Call("MainReferenceFields", "Облигация", "COUPONS"));
            Assert.Equal(new object[] { "COUPONS", "Купоны", "couponrate", "Ставка купона", "Coupon rate" }, Row(3, "B", "C", "D", "E", "F"));
            // Only one field is in COUPONS, so nothing is written to row 4.
            Assert.False(_addin.Sheet().ContainsKey("B4"));
            // With a null instrument type the MAIN group still lists both of its fields, in the
            // order they were written, at D3 and D4.
            _addin.Call("MainReferenceFields", null, "MAIN");
            Assert.Equal(new object[] { "isincode", "nickname" }, new[] { _addin.Sheet()["D3"], _addin.Sheet()["D4"] });
        }

        [Fact]
        public void ReferenceParamsGivesTheInstrumentsReferenceData()
        {
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9301, isincode = Ref1, fintooltype = "Облигация", nickname = "Ref one", faceftname = "RUB" });
            // The privilege of the reference data, read when the add-in refreshes the subscriptions.
            _addin.GrantPrivilege("GET /Info/FintoolReferenceData");
            // MenuFactory is found by name in the loaded add-in assembly and its static
            // GetAllObjects is invoked on the Excel thread. It runs after the grant, so the
            // subscriptions it refreshes include the reference-data privilege.
            _addin.OnExcelThread(() => _addin.Host.AddinAssembly.GetType("RennoTra.Ribbon.MenuFactory").GetMethod("GetAllObjects").Invoke(null, new object[] { true }));

            // A third argument of 2.0 returns all requested fields as a 1×2 array to the caller,
            // and nothing is written beside it.
            Assert.Equal(new object[,] { { "Ref one", "RUB" } }, _addin.Call("ReferenceParams", Ref1, new object[] { "nickname", "faceftname" }, 2.0));
            // With 0.0 only the first field goes to the caller, and the second one, isincode, is
            // written to C2.
            Assert.Equal("Ref one", _addin.Call("ReferenceParams", Ref1, new object[] { "nickname", "isincode" }, 0.0));
            Assert.Equal(Ref1, _addin.Sheet()["C2"]);
        }

        [Fact]
        public void RefCompanyWritesTheCompanysFields()
        {
            // The company is found by its INN. The caller gets shortname_rus, and fininstid lands
            // in C2, read through Number so any numeric cell type compares as 8101.0.
            Assert.Equal("Первая", _addin.Call("RefCompany", Inn1, "inn", new object[] { "shortname_rus", "fininstid" }));
            Assert.Equal(8101.0, Number(_addin.Sheet()["C2"]));
            // The company is found by fininstid 8102 with no code type. The final true writes the
            // remaining fields downwards, so its INN ends up in B3 instead of C2.
            Assert.Equal("Second", _addin.Call("RefCompany", 8102.0, null, new object[] { "shortname_eng", "inn" }, null, null, null, null, null, true));
            Assert.Equal(Inn2, _addin.Sheet()["B3"]);
        }

        [Fact]
        public void RefCompanyFieldsListsTheCaptionsInTheLanguage()
        {
            // With no language argument the captions are Russian, and 1.0 gives English ones. Only
            // the first two captions are compared.
            Assert.Equal(new[] { "Краткое наименование", "Краткое наименование (англ.)" }, ((string[])_addin.Call("RefCompanyFields")).Take(2));
            Assert.Equal(new[] { "Short name (rus)", "Short name (eng)" }, ((string[])_addin.Call("RefCompanyFields", 1.0)).Take(2));
        }

        [Fact]
        public void EfirCompaniesWritesTheCompaniesFoundByCode()
        {
            // FULLNAME_RUS goes to the caller, and INN and FININSTID follow in C2 and D2.
            Assert.Equal("ПАО Первая", _addin.Call("EfirCompanies", new object[] { "FULLNAME_RUS", "INN", "FININSTID" }, Inn1, false));
            Assert.Equal(new object[] { Inn1, 8101.0 }, new[] { _addin.Sheet()["C2"], Number(_addin.Sheet()["D2"]) });
            // A fresh sheet with B2 as caller again, so the downward write below does not mix with
            // the values just written.
            _addin.NewSheet("B2");
            // With true the caller shows the lower-cased field name and the values go below it.
            // The string "8102" finds the second company, whose INN is read from B3.
            Assert.Equal("inn", _addin.Call("EfirCompanies", new object[] { "INN" }, "8102", true));
            Assert.Equal(Inn2, _addin.Sheet()["B3"]);
        }

        [Fact]
        public void LinkOffsetReadsTheCellBesideTheReferencedOne()
        {
            _addin.OnExcelThread(() =>
            {
                // G5 holds a formula pointing at D1. LinkOffset follows that reference and offsets
                // from D1, not from G5.
                _addin.Host.SetCell("D1", 7.0);
                _addin.Host.SetCell("E2", 42.0);
                _addin.Host.SetCell("G5", "=D1");
            });
            var link = _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Range("G5"));

            // From D1, one row and one column on is E2 (42), and 0,0 is D1 itself (7).
            Assert.Equal(42.0, _addin.Call("LinkOffset", link, 1.0, 1.0));
            Assert.Equal(7.0, _addin.Call("LinkOffset", link, 0.0, 0.0));
            // Three rows and three columns from D1 is G4, which is empty, so the optional fourth
            // argument "none" is returned.
            Assert.Equal("none", _addin.Call("LinkOffset", link, 3.0, 3.0, "none"));
            // Column offset -4 from D falls left of column A, which gives #REF!.
            Assert.Equal(ExcelError.ExcelErrorRef, _addin.Call("LinkOffset", link, 0.0, -4.0));
        }

        [Fact]
        public void EfirFundingRateLooksTheCurrencyUpInTheRange()
        {
            var currencies = _addin.Column("D1", "USD", "EUR");
            _addin.Column("E1", 0.5, 1.3);
            // Currencies sit in column D with their rates in E, and the function receives the
            // two-column range D1:E2.
            var rates = _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Range("D1:E2"));

            Assert.Equal(0.5, _addin.Call("EfirFundingRate", "USD", rates));
            // EUR's stored 1.3 comes back as 1.0, and a currency missing from the range gives 0.0.
            Assert.Equal(1.0, _addin.Call("EfirFundingRate", "EUR", rates));
            Assert.Equal(0.0, _addin.Call("EfirFundingRate", "CNY", rates));
            // A one-column range holding only the currencies gives #VALUE!.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("EfirFundingRate", "USD", currencies));
        }

        [Theory]
        [InlineData("SafeDivide", 6.0, 3.0, 0.0, 2.0)]
        [InlineData("SafeDivide", 6.0, 0.0, "x", "x")]
        [InlineData("SafeDivide", 6.0, 0.0, null, ExcelError.ExcelErrorDiv0)]
        [InlineData("SafeMultiply", 2.0, 3.5, null, 7.0)]
        [InlineData("SafeMultiply", 2.0, "", null, "")]
        [InlineData("SafeValue", ExcelError.ExcelErrorNA, 5.0, null, 5.0)]
        [InlineData("SafeValue", 1.0, 5.0, null, 1.0)]
        public void SafeFunctionsReplaceWhatCannotBeComputed(string function, object a, object b, object c, object expected)
        {
            // Only SafeDivide takes the third argument, a fallback for a zero divisor; with no
            // fallback it gives #DIV/0!. SafeMultiply returns an empty operand as "", and
            // SafeValue replaces an error with its second argument.
            Assert.Equal(expected, function == "SafeDivide" ? _addin.Call(function, a, b, c) : _addin.Call(function, a, b));
        }

        /// <summary>Rules the reference functions check, each giving its error value.</summary>
        [Theory]
        [MemberData(nameof(Mistakes))]
        public void AMistakeGivesTheFunctionsErrorValue(string function, object[] args)
        {
            // The args array is passed as Call's params array, so each element becomes a separate
            // argument of the worksheet function.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call(function, args));
        }

        /// <summary>
        /// The cases are an unknown or refused code field, an unknown cache, an INN that fails
        /// validation, an unknown code type, an unknown company field, a null code, and an unknown
        /// EfirCompanies field.
        /// </summary>
        public static TheoryData<string, object[]> Mistakes => new TheoryData<string, object[]>
        {
            { "IsCodeValid", new object[] { "FintoolCache", Ref1, "nope" } },
            { "IsCodeValid", new object[] { "FintoolCache", Ref1, "regcode" } },
            { "IsCodeValid", new object[] { "NoCache", Ref1, "isincode" } },
            { "RefCompany", new object[] { "7712345672", "inn", new object[] { "shortname_rus" } } },
            { "RefCompany", new object[] { 8101.0, "nope", new object[] { "shortname_rus" } } },
            { "RefCompany", new object[] { 8101.0, null, new object[] { "nope" } } },
            { "RefCompany", new object[] { null, null, new object[] { "shortname_rus" } } },
            { "EfirCompanies", new object[] { new object[] { "NOPE" }, Inn1 } },
        };

        /// <summary>
        /// Reads the given columns of one row, returning null for cells absent from the sheet, so a
        /// missing value shows up as a gap in the compared array.
        /// </summary>
        private object[] Row(int row, params string[] columns)
        {
            var sheet = _addin.Sheet();
            return Array.ConvertAll(columns, c => sheet.TryGetValue(c + row, out var v) ? v : null);
        }
    }
}
