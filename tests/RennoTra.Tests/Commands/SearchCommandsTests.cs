/*
 * Runs the add-in's search and identifier-check commands end to end through the shared
 * AddinFixture. Each test stores records as the service's answers, runs the command from its menu
 * button, fills and confirms the form, waits until no command is running and a table is on the
 * active sheet, and reads that sheet back as a map from cell address to value. The expected rows
 * are the cells of one row joined by '|'. The constructor grants the privileges and reloads the
 * field metadata before every test, and Dispose empties the add-in's memory cache after it. A
 * check test must call TypeCodes first so that ReferTo finds the codes on Sheet1 of the active
 * workbook.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RefEditControl;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>
    /// The ribbon's search and identifier-check commands (Commands/SearchHandler): each run from its menu
    /// button, its form filled and confirmed, the table it wrote read back. Codes are typed into Sheet1 of a
    /// new workbook and the command runs from a second, empty sheet, the form's reference pointing at them.
    /// </summary>
    [Collection(AddinFixture.Collection)]
    public class SearchCommandsTests : IDisposable
    {
        /// <summary>
        /// Codes shared by the records in WriteCheckRecords and the cells the tests type: Isin1 is
        /// instrument 910021, Isin2 is 910022, and Inn1 is company 910011, so the expected rows can
        /// name them.
        /// </summary>
        private const string Isin1 = "RU000SRCH014", Isin2 = "RU000SRCH022", Inn1 = "7700910015";
        /// <summary>
        /// The collection attribute gives every test of the collection the same fixture instance,
        /// so records, caches and open workbooks written by one test are still there for the next.
        /// </summary>
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup and Dispose run around every
        /// test, not once for the class.
        /// </summary>
        public SearchCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            // The endpoints the search commands call. A command whose endpoint is not granted here
            // cannot reach the records written for it.
            addin.GrantPrivilege("POST /Info/ExchangeTree", "POST /Info/Securities", "POST /Info/TypeTree", "POST /Dfa/type-groups", "POST /Dfa/types", "POST /Dfa/emitents",
                "POST /Info/ProfParticipants", "POST /Info/CountryClassification", "POST /Info/FintoolListing", "POST /Info/Instruments",
                "POST /BridaZo/SelectFintoolCache", "GET /Info/FintoolReferenceData");
            // An empty answer for this resource, stored before any command runs, as the
            // output-place tests also do.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The main reference's fields (those the fintool commands show): the add-in stores them the first time it
            // reads them and never reads them again, so the fields another class stored are dropped to be read anew.
            EfirContainer.Resolve<RennoTra.LocalStorage.ILocalStorage>().MetadataRepository.DropTable();
            // The fields ReferenceParams shows, in this order: its header reads "ID
            // инструмента|Код ISIN|Краткое наименование|Ставка купона|Статус", which is the
            // description_rus of fintoolid, isincode, nickname, couponrate and status. This call
            // comes after the drop, so this list is the one the add-in reads.
            addin.WriteRecords("BridaZo/Metadata", false,
                new { codename = "isincode", description_rus = "Код ISIN", description_eng = "ISIN code", field_group = "MAIN", field_subgroup = "Коды" },
                new { codename = "nickname", description_rus = "Краткое наименование", description_eng = "Short name", field_group = "MAIN", field_subgroup = "Наименования" },
                new { codename = "couponrate", description_rus = "Ставка купона", description_eng = "Coupon rate", field_group = "COUPONS", field_subgroup = "Купоны" },
                new { codename = "fintoolid", description_rus = "ID инструмента", description_eng = "Fintool id", field_group = "IDS", field_subgroup = "Коды" },
                new { codename = "status", description_rus = "Статус", description_eng = "Status", field_group = "IDS", field_subgroup = "Статус" });
        }

        /// <summary>The service's answers stay in the add-in's memory: other tests read their own records.</summary>
        public void Dispose() => _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

        /// <summary>
        /// The header uses the command's Russian column titles, not the record's field names. Its
        /// order is id, sort_order, id_parent, fullname_rus, so the record with id 2 and parent 1
        /// reads "2|1|1|…".
        /// </summary>
        [Fact]
        public void ExchangeTreeListsTheVenues()
        {
            // A two-level tree: venue 1 is a root (parent 0) and venue 2 hangs under it.
            _addin.WriteRecords("Info/ExchangeTree", false,
                new { id = 1, id_parent = 0, sort_order = 1, fullname_rus = "Московская биржа" },
                new { id = 2, id_parent = 1, sort_order = 1, fullname_rus = "Фондовый рынок" });

            // Runs on a new workbook with the default fields. Its rows come back in the order of
            // the ids written.
            var sheet = Run<GenericFieldsFormNonModal>("ExchangeTree");

            Assert.Equal("Идентификатор|Порядок сортировки|Идентификатор родителя|Наименование", Row(sheet, 1));
            Assert.Equal("1|1|0|Московская биржа", Row(sheet, 2));
            Assert.Equal("2|1|1|Фондовый рынок", Row(sheet, 3));
        }

        [Fact]
        public void SecuritiesListsTheSecuritiesByFintool()
        {
            // Written in the order 5 then 3, so the sheet's order 3 then 5 comes from the command
            // and not from the service.
            _addin.WriteRecords("Info/Securities", false, new { fintoolid = 5 }, new { fintoolid = 3 });

            var sheet = Run<GenericFieldsFormNonModal>("Securities");

            // Header and both data rows joined at once: a single column, so each row is one value.
            Assert.Equal("fintoolid|3|5", string.Join("|", Row(sheet, 1), Row(sheet, 2), Row(sheet, 3)));
        }

        [Fact]
        public void TradingInstrTypesTreeListsTheTypesInSortOrder()
        {
            // The sort_order values are the reverse of the ids, which shows whether rows follow
            // sort_order or id.
            _addin.WriteRecords("Info/TypeTree", false,
                new { id = 1, id_parent = 0, sort_order = 2, fullname_rus = "Акции", iss_mask = "ES____" },
                new { id = 2, id_parent = 0, sort_order = 1, fullname_rus = "Облигации", iss_mask = "DB____" });

            // form: false because this command writes its table without showing a form, so nothing
            // is submitted. The header keeps the raw field names.
            var sheet = Run<Form>("TradingInstrTypesTree", form: false);

            Assert.Equal("sort_order|iss_mask|id|fullname_rus|id_parent", Row(sheet, 1));
            // Облигации has sort_order 1 and comes first although its id is 2.
            Assert.Equal("1|DB____|2|Облигации|0", Row(sheet, 2));
            Assert.Equal("2|ES____|1|Акции|0", Row(sheet, 3));
        }

        /// <summary>The types come from the add-in's resource.</summary>
        [Fact]
        public void ProfParticipantTypesWritesTheResourceTable()
        {
            // No records are written. The rows can only come from the add-in itself, and only the
            // first data row is checked.
            var sheet = Run<Form>("ProfParticipantTypes", form: false);

            Assert.Equal("ID|Наименование", Row(sheet, 1));
            Assert.Equal("1|Брокерская деятельность", Row(sheet, 2));
        }

        [Fact]
        public void DfaCategoriesJoinsTheTypesToTheirGroups()
        {
            // Two groups, with ids 1 and 2, for the types below to join to.
            _addin.WriteRecords("Dfa/type-groups", false, new { Id = 1, ShortNameRus = "Денежные" }, new { Id = 2, ShortNameRus = "Гибридные" });
            // Type 12 points at group 9, which does not exist, so it has no group to join.
            _addin.WriteRecords("Dfa/types", false,
                new { Id = 10, IdTypeGroup = 1, ShortNameRus = "Требование", FullNameRus = "Денежное требование" },
                new { Id = 11, IdTypeGroup = 2, ShortNameRus = "Гибрид", FullNameRus = "Гибридный ЦФА" },
                new { Id = 12, IdTypeGroup = 9, ShortNameRus = "Сирота", FullNameRus = "Без группы" });

            // UniversalNonmodalForm: this command's form is built from its settings rather than
            // from the generic field lists.
            var sheet = Run<UniversalNonmodalForm>("DfaCategories");

            Assert.Equal("Идентификатор группы|Наименование группы|Идентификатор типа|Наименование типа|Полное наименование типа", Row(sheet, 1));
            Assert.Equal("1|Денежные|10|Требование|Денежное требование", Row(sheet, 2));
            Assert.Equal("2|Гибридные|11|Гибрид|Гибридный ЦФА", Row(sheet, 3));
            // The orphan type 12 gets no row, so row 4 is empty: only types whose group exists are
            // written.
            Assert.Equal("", Row(sheet, 4));
        }

        [Fact]
        public void DfaEmitentsListsTheIssuersOfTheService()
        {
            // The header keeps the service's own property names (Fininstid, ShortNameRus).
            _addin.WriteRecords("Dfa/emitents", false, new { Fininstid = 910071, ShortNameRus = "Эмитент ЦФА 1" }, new { Fininstid = 910072, ShortNameRus = "Эмитент ЦФА 2" });

            // Run waits for the form's listSelected control only when the form has one, so a
            // settings-built form is submitted as soon as fill has run.
            var sheet = Run<UniversalNonmodalForm>("DfaEmitents");

            Assert.Equal("Fininstid|ShortNameRus", Row(sheet, 1));
            Assert.Equal("910071|Эмитент ЦФА 1", Row(sheet, 2));
            Assert.Equal("910072|Эмитент ЦФА 2", Row(sheet, 3));
        }

        [Fact]
        public void ProfParticipantsKeepsTheLatestLicenceOfEachCompany()
        {
            // Company 1 has two licences, on 2024-01-10 and 2024-02-10. Only the later one
            // ("Л-1б") is expected on the sheet.
            _addin.WriteRecords("Info/ProfParticipants", false,
                new { companyid = 1, fininstid = 11, sampletime = "2024-01-10", typecompanyid = 1, license = "Л-1" },
                new { companyid = 1, fininstid = 11, sampletime = "2024-02-10", typecompanyid = 1, license = "Л-1б" },
                new { companyid = 2, fininstid = 12, sampletime = "2024-01-10", typecompanyid = 2, license = "Л-2" });

            // Filled inside the fill callback while the form is still open, because the combo
            // boxes are gone once it is submitted.
            var types = new List<string>();
            // Collects every item of every ComboBox on the form, whichever tab holds it.
            var sheet = Run<UniversalNonmodalForm>("ProfParticipants", f => types.AddRange(All(f).OfType<ComboBox>().SelectMany(c => c.Items.Cast<object>()).Select(i => i.ToString())));

            // "Дилерская деятельность" appears in no record here, so the form offers participant
            // types that come from elsewhere than the written records.
            Assert.Contains("Дилерская деятельность", types);
            Assert.Equal("companyid|fininstid|sampletime|typecompanyid|license", Row(sheet, 1));
            // Row 2 is company 1 with its 2024-02-10 licence. The January row for the same company
            // is dropped.
            Assert.Equal("1|11|2024-02-10|1|Л-1б", Row(sheet, 2));
            // Company 2 has one licence, so it keeps it.
            Assert.Equal("2|12|2024-01-10|2|Л-2", Row(sheet, 3));
        }

        /// <summary>The currencies cache is filled by its updater: the active currencies, the current ones first.</summary>
        [Fact]
        public void CurrenciesDictionaryListsTheActiveCurrencies()
        {
            // Of four currencies, XXX has activity 0 and should be left out, and DEM is "Выведена"
            // while USD and EUR are "Действует".
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", activity = 1, status = "Действует", name_rus = "USD", full_name_rus = "Доллар США", fintoolid = 1 },
                new { id = 2, code = "DEM", activity = 1, status = "Выведена", name_rus = "DEM", full_name_rus = "Марка", fintoolid = 2 },
                new { id = 3, code = "EUR", activity = 1, status = "Действует", name_rus = "EUR", full_name_rus = "Евро", fintoolid = 3 },
                new { id = 4, code = "XXX", activity = 0, status = "Действует", name_rus = "XXX", full_name_rus = "Нет", fintoolid = 4 });
            // The list an earlier lookup fetched stays with the cache's updater, and its next load saves that list
            // instead of the service's: one load lets it go, and once saved the cache is cleared again.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            // This first run only lets the cache's updater save what it holds. Its table is not
            // checked.
            Run<GenericFieldsFormNonModal>("CurrenciesDictionary");
            // Waits until the cache state no longer reads 1 before clearing, so the clear below is
            // not overtaken by the first run's save.
            Assert.True(_addin.WaitUntil(() => !Equals(_addin.Host.CallCom("RennoTra.AddinSystem", "GetCacheState", "CurrenciesCache"), 1)));
            // Cleared again, as the comment above describes, so the second run's load takes the
            // records written in this test.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");

            // The run whose table is checked.
            var sheet = Run<GenericFieldsFormNonModal>("CurrenciesDictionary");

            Assert.Equal("code|iso_number|fintoolid|name_rus|name_eng|not_okv|status|id|countryid|full_name_rus", Row(sheet, 1));
            // The current currencies USD and EUR come first and the withdrawn DEM comes last,
            // regardless of id order (USD 1, DEM 2, EUR 3).
            Assert.Equal(new[] { "USD", "EUR", "DEM" }, new[] { sheet["A2"], sheet["A3"], sheet["A4"] });
            // EUR's row: code, iso_number absent, fintoolid 3, name_rus, not_okv FALSE, status, id
            // 3, full name. Fields with no value add nothing to the joined row.
            Assert.Equal("EUR|3|EUR|FALSE|Действует|3|Евро", Row(sheet, 3));
            // No A5: XXX, with activity 0, is not written.
            Assert.False(sheet.ContainsKey("A5"));
        }

        /// <summary>Each classificator of the countries is a column, marked where the classification lists the country.</summary>
        [Fact]
        public void CountriesDictionaryMarksTheClassifiedCountries()
        {
            // One group with one classificator (id 10, ЕАЭС). It is shared by both usage values
            // below.
            var groups = new[] { new { Id = 1, ShortNameRus = "Союзы", Classificators = new[] { new { Id = 10, ShortNameRus = "ЕАЭС", FullNameRus = "Евразийский союз" } } } };
            // The same groups stored for usage 3 and usage 6.
            _addin.WriteRecords("Info/ClassificationCodes", true, new { usage = 3, Groups = groups }, new { usage = 6, Groups = groups });
            // Only country 643 is listed under classificator 10.
            _addin.WriteRecords("Info/CountryClassification", false, new { country_id = 643, id_code = 10 });
            // Two countries, but only Россия is classified.
            _addin.WriteRecords("Dictionary/Countries", false, new { shortname_rus = "Россия", country_id = 643 }, new { shortname_rus = "Германия", country_id = 276 });
            // Clears the countries cache so this run reads the records just written rather than an
            // earlier test's.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CountriesCache");

            var sheet = Run<GenericFieldsFormNonModal>("CountriesDictionary");

            Assert.StartsWith("shortname_rus|country_id|", Row(sheet, 1));
            // The classificator's short name becomes the header's last column.
            Assert.EndsWith("|ЕАЭС", Row(sheet, 1));
            // Германия is not listed under classificator 10, so its row stops after the country
            // id.
            Assert.Equal("Германия|276", Row(sheet, 2));
            // Россия is listed under classificator 10, so its ЕАЭС column is marked TRUE.
            Assert.Equal("Россия|643|TRUE", Row(sheet, 3));
        }

        [Fact]
        public void CompaniesListsTheCompaniesOfTheService()
        {
            // The companies form offers the classificator groups, so they must be stored before it
            // opens.
            WriteClassificationCodes();
            // Written with 910012 first. The sheet lists 910011 first.
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 910012, inn = "7700910023", ogrn = "1027700910012", shortname_rus = "Второй" },
                new { fininstid = 910011, inn = Inn1, ogrn = "1027700910011", shortname_rus = "Первый" });

            var sheet = Run<GenericFieldsFormNonModal>("Companies");

            // The header shows the command's default fields. Only ogrn, inn and fininstid have
            // values in these records, so each row carries just those three.
            Assert.Equal("country|fullname_rus|code|okpo|ogrn|inn|fininstid|sector|country_oksm|country_name_rus", Row(sheet, 1));
            Assert.Equal($"1027700910011|{Inn1}|910011", Row(sheet, 2));
            Assert.Equal("1027700910012|7700910023|910012", Row(sheet, 3));
        }

        [Fact]
        public void DfaInstrumentsListsTheInstrumentsOfTheService()
        {
            // DfaInstruments reads Dfa/common-data, which is among the check records.
            WriteCheckRecords();

            var sheet = Run<GenericFieldsFormNonModal>("DfaInstruments");

            // The isin column takes its title "Код ISIN" from the metadata stored in the
            // constructor, while the other columns keep the service's names.
            Assert.Equal("Код ISIN|UpdateDate|RegCode|ShortNameRus|Fintoolid|FullNameRus", Row(sheet, 1));
            Assert.Equal("RU000SRCD001|SRCHDFA1|ЦФА поиска 1|910051", Row(sheet, 2));
            Assert.Equal("RU000SRCD002|SRCHDFA2|ЦФА поиска 2|910052", Row(sheet, 3));
        }

        /// <summary>By default only the instruments in circulation, placed, planned or in default are listed; redeemed ones are left out.</summary>
        [Fact]
        public void ReferenceParamsListsTheInstrumentsInCirculation()
        {
            // Both helpers are needed: the instrument form offers the classificator groups, and
            // the instruments come from the check records.
            WriteClassificationCodes();
            WriteCheckRecords();

            // The header follows the metadata fields stored in the constructor.
            var sheet = Run<GenericFieldsFormNonModal>("ReferenceParams");

            Assert.Equal("ID инструмента|Код ISIN|Краткое наименование|Ставка купона|Статус", Row(sheet, 1));
            // Couponrate has no value in the records, so row 2 is fintoolid, isin, nickname and
            // status.
            Assert.Equal($"910021|{Isin1}|Облигация 1|В обращении", Row(sheet, 2));
            // 910023 is in default and has no isincode, so its row skips from id to name. 910022
            // is "Погашен" (redeemed) and gets no row.
            Assert.Equal("910023|Облигация 3|Дефолт", Row(sheet, 3));
            // Two instruments pass the default filter, so nothing is in row 4.
            Assert.False(sheet.ContainsKey("A4"));
        }

        /// <summary>A second search from the first sheet goes to a new sheet of the book as a table of its own.</summary>
        [Fact]
        public void ReferenceParamsTwiceMakesASecondTable()
        {
            // Same records as the previous test. The first run writes a new book with its table on
            // a new sheet.
            WriteClassificationCodes();
            WriteCheckRecords();
            // First run, on a new workbook.
            Run<GenericFieldsFormNonModal>("ReferenceParams");
            // Back to the book's first sheet before searching again, so the second search starts
            // from a sheet that is not the first table's.
            _addin.OnExcelThread(() => ((NetOffice.ExcelApi.Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets[1]).Activate());

            // newBook: false keeps the same workbook. Run then reads whatever sheet is active once
            // the second table is written.
            var sheet = Run<GenericFieldsFormNonModal>("ReferenceParams", newBook: false);

            // The second table holds the same first row as the first one.
            Assert.Equal($"910021|{Isin1}|Облигация 1|В обращении", Row(sheet, 2));
        }

        /// <summary>Bond defaults opened from an instruments table (onto a new sheet) come with the codes of its selected rows.</summary>
        [Fact]
        public void BondDefaultsTakesTheSelectedInstruments()
        {
            // BondDefaults calls its own endpoint, which the constructor does not grant.
            _addin.GrantPrivilege("POST /Bond/DefaultsTable");
            WriteClassificationCodes();
            WriteCheckRecords();
            // Writes the instruments table whose selected row becomes the defaults form's code.
            Run<GenericFieldsFormNonModal>("ReferenceParams");
            // A2 is the first data row, instrument 910021.
            _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Range("A2").Select());

            _addin.RunCommand("BondDefaults");
            // Starting from a sheet that already holds values brings up TableWarning, and its
            // Continue button goes on to the command's form.
            _addin.SubmitForm<TableWarning>(press: f => (Button)f.Controls.Find("btnContinue", true)[0]);
            // The defaults form is taken from the open forms rather than through SubmitForm,
            // because it is read and closed without being confirmed.
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<DefaultsSettingsForm>().Last());
            string[] codes = null;
            // The codes may arrive after the form opens, so the settings are polled until at least
            // one code is listed.
            _addin.WaitUntil(() => (codes = form.GetSettings().Codes.Select(c => c.Id).ToArray()).Length > 0, 10);
            // Closed on Excel's thread so the form does not stay open into later tests.
            _addin.OnExcelThread(form.Close);

            // Only the selected row's fintoolid is taken.
            Assert.Equal(new[] { "910021" }, codes);
        }

        /// <summary>By default only the visible instruments.</summary>
        [Fact]
        public void TradingInstrumentsListsTheVisibleInstruments()
        {
            // Info/Instruments in the check records holds one visible and one hidden instrument.
            WriteCheckRecords();
            // A venue and an instrument type for the form's "Площадки" and "Типы инструментов"
            // tabs.
            _addin.WriteRecords("Info/ExchangeTree", false, new { id = 2, id_parent = 0, sort_order = 1, fullname_rus = "Фондовый рынок" });
            _addin.WriteRecords("Info/TypeTree", false, new { id = 1, id_parent = 0, sort_order = 1, fullname_rus = "Акции", iss_mask = "ES____" });

            string tabs = null;
            // Reads the tab titles while the form is open.
            var sheet = Run<UniversalNonmodalForm>("TradingInstruments", f => tabs = string.Join("|", All(f).OfType<TabPage>().Select(t => t.Text)));

            // The obsolete codes properties, which no editor describes, get no tab.
            Assert.Equal("Параметры|Площадки|Типы инструментов|Поля|Фильтр|Вывод", tabs);
            // The header lists the command's default fields.
            Assert.Equal("name|id|isin|Id_iss|seccode|board|shortname_rus|lotsize|tool_name|is_main", Row(sheet, 1));
            // The visible instrument 910041. The row shows only the fields that have values.
            Assert.Equal($"910041|{Isin1}|SRCHA|TQBR|Первая|нет", Row(sheet, 2));
            // No B3: the hidden instrument 910042 is not listed.
            Assert.False(sheet.ContainsKey("B3"));
        }

        /// <summary>Run from the host's command line, a paged search ends its step once its forms are closed or hidden.</summary>
        [Theory]
        [InlineData("Companies")]
        [InlineData("DfaInstruments")]
        [InlineData("ReferenceParams")]
        public void APagedSearchEndsItsStepInTheHost(string command)
        {
            // Stores the records for all three commands of the theory, whichever one runs.
            WriteClassificationCodes();
            WriteCheckRecords();
            // A fresh book, so the table is written without the warning a sheet with values would
            // raise.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            // The host's step blocks on Excel's thread until its forms are gone. It runs from a
            // task so that this thread stays free to press OK on the form.
            var step = Task.Run(() => _addin.OnExcelThread(() =>
            {
                // Makes the host's step wait for the add-in's forms. The finally block turns this
                // off even if the run throws, so later tests return at once.
                _addin.Host.WaitForForms = true;
                // Starts the command as the host's command line would.
                try { ExcelHost.Program.Run(_addin.Host, new[] { "--command", command }); }
                finally { _addin.Host.WaitForForms = false; }
            }));
            // The user presses OK once the fields are listed, while the host waits in its step.
            var pressed = false;
            // Polls for up to 20 seconds until OK has been pressed. If it never is, the host's
            // step below keeps waiting.
            SpinWait.SpinUntil(() =>
            {
                // Reaches the form on its own thread, since its controls may only be touched
                // there.
                _addin.OnFormThread<GenericFieldsFormNonModal>(f =>
                {
                    var ok = All(f).OfType<Button>().First(b => b.Text.Trim() == "OK");
                    // Presses OK only once it is enabled, the selected fields are listed and every
                    // filter control has its columns. Pressing earlier would confirm a form that
                    // is not yet loaded.
                    if (pressed = ok.Enabled && All(f.Controls.Find("listSelected", true)[0]).OfType<ListBox>().Any(l => l.Items.Count > 0)
                                  && All(f).OfType<RennoTra.UI.Controls.FilterControl>().All(c => c.Columns != null))
                        ok.PerformClick();
                });
                // True only after the click, which ends the spin.
                return pressed;
            }, TimeSpan.FromSeconds(20));

            // Returns only if the host's step ends after the form is closed or hidden.
            step.Wait();
            // The search must still have written its table.
            Assert.True(_addin.WaitUntil(() => Idle() && _addin.Host.ActiveSheet.ListObjects.Count > 0));
        }

        /// <summary>The listings of each instrument, its main board first, then by trading volume; an unknown code gets the row of its error.</summary>
        [Fact]
        public void FintoolListingListsTheBoardsOfEachInstrument()
        {
            // The instrument records supply the isin and name columns of the listing rows.
            WriteCheckRecords();
            // Instrument 910021 has two boards: TQBR (main, volume 1000) and SMAL (not main,
            // volume 5). 910022 has only TQCB.
            _addin.WriteRecords("Info/FintoolListing", false,
                new { id = "910022", idType = "FINTOOLID", fintoolid = 910022, boardid = "TQCB", id_exchange_tree = 2, if_main = true, volume_90 = 700, numtrades_90 = 7, listing_level = 2 },
                new { id = "910021", idType = "FINTOOLID", fintoolid = 910021, boardid = "SMAL", id_exchange_tree = 2, if_main = false, volume_90 = 5, numtrades_90 = 1, listing_level = 1 },
                new { id = "910021", idType = "FINTOOLID", fintoolid = 910021, boardid = "TQBR", id_exchange_tree = 2, if_main = true, volume_90 = 1000, numtrades_90 = 10, listing_level = 1 });
            // The venue name "Фондовый рынок" fills exchangeName.
            _addin.WriteRecords("Info/ExchangeTree", false, new { id = 2, id_parent = 0, sort_order = 1, fullname_rus = "Фондовый рынок" });
            // One code each by ISIN and by fintoolid, and one unknown code.
            TypeCodes(Isin1, "910022", "NOSUCHCODE");

            // newBook: false because TypeCodes has already made the book that ReferTo points into.
            var sheet = Run<FintoolListingSettingsForm>("FintoolListing", ReferTo(3), newBook: false);

            // Only the first eight header columns are compared.
            Assert.Equal("isin|nickName|exchangeName|Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|boardid|fintoolid", string.Join("|", Row(sheet, 1).Split('|').Take(8)));
            // The unknown code's error row comes first, with the category it was not found in.
            Assert.Equal("NOSUCHCODE|Не найден в категории \"Глобальные инструменты\"", Row(sheet, 2));
            // 910021's main board TQBR comes before SMAL, then 910022's TQCB.
            Assert.Equal(new object[] { "TQBR", "SMAL", "TQCB" }, new[] { sheet["G3"], sheet["G4"], sheet["G5"] });
            // The requested code and its type are kept: Isin1 was asked for by ISINCODE.
            Assert.Equal($"{Isin1}|Облигация 1|Фондовый рынок|{Isin1}|ISINCODE|TQBR|910021", string.Join("|", Row(sheet, 3).Split('|').Take(7)));
            // Row 5 shows 910022, requested by FINTOOLID, with its ISIN taken from the records.
            Assert.Equal($"{Isin2}|Облигация 2|Фондовый рынок|910022|FINTOOLID|TQCB|910022", string.Join("|", Row(sheet, 5).Split('|').Take(7)));
        }

        /// <summary>
        /// The check commands look the codes of the referenced cells up in their cache (filled from the
        /// service), one row a code, and an unknown code gets the row of its error.
        /// </summary>
        [Theory]
        [InlineData("CheckIndicatorsIdentifiers", "SRCHIDX|RU000SRCH048|NOSUCHCODE",
            "SRCHIDX|ENICKNAME|TRUE|Действует|RU000SRCH030|910001", "RU000SRCH048|ISINCODE|TRUE|Действует|RU000SRCH048|910002", "NOSUCHCODE|Не найден в категории \"Индексы\"|FALSE")]
        [InlineData("CheckCompaniesIdentifiers", "7700910015|910012|NOSUCHCODE",
            "7700910015|INN|TRUE|1027700910011", "910012|FININSTID|TRUE|1027700910012", "NOSUCHCODE|Не найден в категории \"Компании\"|FALSE")]
        [InlineData("CheckDfaIdentifiers", "RU000SRCD001|SRCHDFA2|NOSUCHCODE",
            "RU000SRCD001|ISINCODE|TRUE|RU000SRCD001|SRCHDFA1|ЦФА поиска 1|910051", "SRCHDFA2|REGCODE|TRUE|RU000SRCD002|SRCHDFA2|ЦФА поиска 2|910052", "NOSUCHCODE|Не найден в категории \"Инструменты ЦФА\"|FALSE")]
        [InlineData("CheckInstrumentsIdentifiers", "RU000SRCH014|910022|NOSUCHCODE",
            "910021|RU000SRCH014|RU000SRCH014|Облигация 1|ISINCODE|TRUE|В обращении", "910022|910022|RU000SRCH022|Облигация 2|FINTOOLID|TRUE|Погашен",
            "NOSUCHCODE|Не найден в категории \"Глобальные инструменты\"|FALSE")]
        [InlineData("CheckMoexIdentifiers", "SRCHA|RU000SRCH022|NOSUCHCODE",
            "SRCHA|SECID|TRUE|910041|TQBR|910021|SRCHA", "RU000SRCH022|ISIN|TRUE|910042|TQBR|910022|SRCHB", "NOSUCHCODE|Не найден в категории \"Инструменты MOEX\"|FALSE")]
        [InlineData("CheckRuPriceIdentifiers", "RU000SRCH014|SRCH10301|NOSUCHCODE",
            "RU000SRCH014|RU000SRCH014|NRD910021|ISINCODE|TRUE|910061|Первая|SRCH10301", "SRCH10301|Дубль ISINCODE=RU000SRCH014|RU000SRCH014|NRD910021|REGCODE|TRUE|910061|Первая|SRCH10301", "NOSUCHCODE|Не найден в категории \"Инструменты ЦЦ НРД\"|FALSE")]
        [InlineData("CheckTradingInstruments", "SRCHA|NOSUCHCODE",
            "SRCHA|SECID|TRUE|910041|910021|SRCHA", "NOSUCHCODE|Не найден в категории \"Торговые инструменты\"|FALSE", null)]
        public void ACheckLooksTheCodesUpInItsCache(string command, string codes, string row2, string row3, string row4)
        {
            // Each check reads its own cache, so all of its records are stored whichever command
            // runs.
            WriteCheckRecords();
            var list = codes.Split('|');
            // Types the codes into Sheet1's first column, one a row.
            TypeCodes(list);

            // ReferTo takes as many cells as there are codes.
            var sheet = Run(command, ReferTo(list.Length));

            // Only the first ten columns are compared.
            Assert.Equal(row2, Row(sheet, 2, 10));
            Assert.Equal(row3, Row(sheet, 3, 10));
            // CheckTradingInstruments has two codes, so row4 is null and its row 4 must be empty.
            Assert.Equal(row4 ?? "", Row(sheet, 4, 10));
        }

        /// <summary>The codes are read again from the referenced cells when the table is refreshed.</summary>
        [Fact]
        public void RefreshOfACheckReadsTheCodesAgain()
        {
            // The new code SRCHIDX2 is already in the indicator records, so the refresh can find
            // it.
            WriteCheckRecords();
            TypeCodes("SRCHIDX", "NOSUCHCODE");
            // The first run writes SRCHIDX in row 2 and the unknown code in row 3.
            Run("CheckIndicatorsIdentifiers", ReferTo(2));

            // Replaces the second code on Sheet1, where the table's reference points.
            _addin.OnExcelThread(() => ((NetOffice.ExcelApi.Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets["Sheet1"]).Range("A2").Value = "SRCHIDX2");
            _addin.RunCommand("RefreshCurrent");

            // Waits until the refresh has written SRCHIDX2 where NOSUCHCODE stood.
            Assert.True(_addin.WaitUntil(() => Idle() && Equals(_addin.Sheet().GetValueOrDefault("A3"), "SRCHIDX2")));
            // The changed code is now found, with its ISIN and fintoolid.
            Assert.Equal("SRCHIDX2|ENICKNAME|TRUE|Действует|RU000SRCH048|910002", Row(_addin.Sheet(), 3, 10));
        }

        /// <summary>Fields taken from cells of a sheet since deleted: the refresh keeps the fields stored with the table.</summary>
        [Fact]
        public void RefreshOfACheckKeepsItsFieldsWhenTheirSheetIsGone()
        {
            WriteCheckRecords();
            TypeCodes("SRCHIDX");
            // A field name typed on the codes' sheet, for the form's field reference to read.
            _addin.OnExcelThread(() => ((NetOffice.ExcelApi.Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets["Sheet1"]).Range("C1").Value = "nickname");
            // The header of the first run, including the field taken from C1.
            var header = Row(Run("CheckIndicatorsIdentifiers", f =>
            {
                ReferTo(1)(f);
                ((RefEditDotNet)f.Controls.Find("AddressRefEdit", true).First()).Address = "Sheet1!$C$1:$C$1";
            }), 1);

            // Deletes the sheet that holds both the codes and the field cell.
            _addin.OnExcelThread(() => ((NetOffice.ExcelApi.Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets["Sheet1"]).Delete());
            _addin.RunCommand("RefreshCurrent");

            Assert.True(_addin.WaitUntil(Idle));
            // The refreshed header equals the first one, so the field taken from C1 is still
            // there.
            Assert.Equal(header, Row(_addin.Sheet(), 1));
            // Row 2 still shows SRCHIDX's nickname, the field read from C1.
            Assert.Equal("Индекс поиска", Row(_addin.Sheet(), 2));
        }

        /// <summary>Without codes the form keeps open with the warning of its cache.</summary>
        [Theory]
        [InlineData("CheckIndicatorsIdentifiers", "Не выбран ни один индекс")]
        [InlineData("CheckInstrumentsIdentifiers", "Не выбран ни один инструмент")]
        [InlineData("CheckCompaniesIdentifiers", "Не выбрана ни одна компания")]
        public void ACheckWithoutCodesWarns(string command, string warning)
        {
            // An empty new workbook, so the form's reference has no codes to list.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            // Empties messages from earlier runs so that the assertion below sees only this
            // command's.
            while (_addin.Messages.TryDequeue(out _))
            {
            }
            _addin.RunCommand(command);

            // Confirming without codes shows the warning instead of running.
            var form = _addin.SubmitForm<SelectObjectsForm>();

            // The warning arrives as a message ending in ": " followed by the cache's own text.
            Assert.Contains(_addin.Messages, m => m.EndsWith(": " + warning));
            // The form stays open after the warning.
            Assert.True(_addin.OnExcelThread(() => form.Visible));
            // Closed by the test, since the command never closes it.
            _addin.OnExcelThread(form.Close);
        }

        /// <summary>The records behind the check commands and the instrument lists, under codes no other test uses.</summary>
        private void WriteCheckRecords()
        {
            // Indexes found by enickname or ISIN, for CheckIndicatorsIdentifiers and its refresh
            // tests.
            _addin.WriteRecords("Indicator/List", false,
                new { fintoolid = 910001, isincode = "RU000SRCH030", enickname = "SRCHIDX", nickname = "Индекс поиска", status = "Действует" },
                new { fintoolid = 910002, isincode = "RU000SRCH048", enickname = "SRCHIDX2", nickname = "Индекс поиска 2", status = "Действует" });
            // Companies found by inn or fininstid.
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 910011, inn = Inn1, ogrn = "1027700910011", shortname_rus = "Первый" },
                new { fininstid = 910012, inn = "7700910023", ogrn = "1027700910012", shortname_rus = "Второй" });
            // Instruments found by ISIN or fintoolid: 910022 is redeemed, and 910023 has no ISIN
            // and is in default.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 910021, isincode = Isin1, nickname = "Облигация 1", status = "В обращении" },
                new { fintoolid = 910022, isincode = Isin2, nickname = "Облигация 2", status = "Погашен" },
                new { fintoolid = 910023, nickname = "Облигация 3", status = "Дефолт" });
            // MOEX securities found by secid or ISIN, both on TQBR.
            _addin.WriteRecords("Moex/Securities", false,
                new { id_iss = 910041, secid = "SRCHA", isin = Isin1, fintoolid = 910021, boardid = "TQBR", short_name = "Первая" },
                new { id_iss = 910042, secid = "SRCHB", isin = Isin2, fintoolid = 910022, boardid = "TQBR", short_name = "Вторая" });
            // One record, so its regcode SRCH10301 and its ISIN both lead to it. The check expects
            // the second of these lookups to be marked as a duplicate.
            _addin.WriteRecords("RuPrice/Securities", false,
                new { id_iss = 910061, fintoolid = 910021, isin = Isin1, shortname_rus = "Первая", regcode = "SRCH10301", nrd_code = "NRD910021" });
            // Digital assets found by ISIN or regcode.
            _addin.WriteRecords("Dfa/common-data", false,
                new { Fintoolid = 910051, IsinCode = "RU000SRCD001", ShortNameRus = "ЦФА поиска 1", RegCode = "SRCHDFA1" },
                new { Fintoolid = 910052, IsinCode = "RU000SRCD002", ShortNameRus = "ЦФА поиска 2", RegCode = "SRCHDFA2" });
            // The visible flag decides which instrument TradingInstruments lists by default.
            _addin.WriteRecords("Info/Instruments", false,
                new { id = 910041, seccode = "SRCHA", isin = Isin1, board = "TQBR", shortname_rus = "Первая", fintoolId = 910021, Id_iss = 910041, exch = 2, visible = "Видимый" },
                new { id = 910042, seccode = "SRCHB", isin = Isin2, board = "TQBR", shortname_rus = "Вторая", fintoolId = 910022, Id_iss = 910042, exch = 2, visible = "Скрытый" });
            // Empty answers for futures and options, so these lookups have nothing to return.
            _addin.WriteRecords("Moex/Futures", false);
            _addin.WriteRecords("Moex/Options", false);
        }

        /// <summary>The classificator groups that the instrument and company forms offer.</summary>
        private void WriteClassificationCodes()
        {
            // One group with one classificator, enough for the forms to offer a choice.
            var groups = new[] { new { Id = 1, ShortNameRus = "Группа", Classificators = new[] { new { Id = 10, ShortNameRus = "Классификатор", FullNameRus = "Классификатор" } } } };
            // The same groups stored for usage 1 and 2.
            _addin.WriteRecords("Info/ClassificationCodes", true, new { usage = 1, Groups = groups }, new { usage = 2, Groups = groups });
        }

        /// <summary>A new workbook: the codes typed into Sheet1's first column, then a new empty sheet, active.</summary>
        private void TypeCodes(params string[] codes) => _addin.OnExcelThread(() =>
        {
            // Typing goes to the new book's first sheet, Sheet1, which ReferTo's address names.
            _addin.Host.Excel.Workbooks.Add();
            for (var i = 0; i < codes.Length; i++)
                _addin.Host.SetCell("A" + (i + 1), codes[i]);
            // Excel adds the new sheet before the active one and activates it, so the command
            // writes there while Sheet1 keeps the codes.
            _addin.Host.Excel.ActiveWorkbook.Worksheets.Add();
        });

        /// <summary>The form's codes reference pointed at the typed codes, as the user selects them; the codes once listed.</summary>
        private Action<Form> ReferTo(int count) => form =>
        {
            ((RefEditDotNet)form.Controls.Find("refAddress", true).First()).Address = "Sheet1!$A$1:$A$" + count;
            // The form's list of looked-up codes.
            var list = (ListView)form.Controls.Find("listObjects", true).First();
            // Waits until the list holds one item a code and its first item no longer starts with
            // "Загрузка", so the form is confirmed only after the lookup.
            _addin.Host.WaitUntil(() => list.Items.Count == count && !list.Items[0].Text.StartsWith("Загрузка"), TimeSpan.FromSeconds(20));
        };

        /// <summary>
        /// Check commands open SelectObjectsForm, and their codes are typed into a book of their
        /// own beforehand, so no new book is made.
        /// </summary>
        private Dictionary<string, object> Run(string command, Action<Form> fill) => Run<SelectObjectsForm>(command, fill, newBook: false);

        /// <summary>
        /// The menu button, the form filled and confirmed once its field lists are loaded (on a new workbook
        /// unless the codes were typed); the active sheet once the command has written it.
        /// </summary>
        private Dictionary<string, object> Run<TForm>(string command, Action<Form> fill = null, bool form = true, bool newBook = true) where TForm : Form
        {
            // Without a new book the command runs on whatever sheet is active, as TypeCodes or an
            // earlier run left it.
            if (newBook)
                _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand(command);
            // Commands that show no form are not submitted, and the test only waits for their
            // table.
            if (form)
                _addin.SubmitForm<TForm>(f =>
                {
                    // Only forms with a selected-fields control need their field lists loaded
                    // before they are filled.
                    var selected = f.Controls.Find("listSelected", true).FirstOrDefault();
                    if (selected != null)
                        _addin.Host.WaitUntil(() => All(selected).OfType<ListBox>().Any(l => l.Items.Count > 0), TimeSpan.FromSeconds(20));
                    // The test's own filling runs after the field lists are loaded.
                    fill?.Invoke(f);
                });
            // Every message the add-in sent becomes the failure text, so a command that fails
            // shows why.
            Assert.True(_addin.WaitUntil(() => Idle() && _addin.Host.ActiveSheet.ListObjects.Count > 0), string.Join("\n", _addin.Messages));
            // The sheet active when the table appeared.
            return _addin.Sheet();
        }

        /// <summary>
        /// Reads the add-in's static HasRunningCommands by reflection from the assembly the host
        /// loaded, and counts the add-in idle when it is false.
        /// </summary>
        private bool Idle() => !(bool)_addin.Host.AddinAssembly.GetType("RennoTra.EfirCommandMenu", true).GetProperty("HasRunningCommands").GetValue(null);

        /// <summary>
        /// Every control under c, shared with the other command tests.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => Commands.All(c);

        /// <summary>
        /// Shared with the other command tests, which read the first 26 columns unless told
        /// otherwise.
        /// </summary>
        private static string Row(Dictionary<string, object> sheet, int row, int columns = 26) => Commands.Row(sheet, row, columns);
    }
}
