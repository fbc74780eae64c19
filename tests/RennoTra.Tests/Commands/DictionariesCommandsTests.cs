/*
 * Runs ribbon dictionary commands end to end. Each test seeds service answers with WriteRecords,
 * then Run clears the add-in's memory cache, opens a new workbook, starts the command, fills and
 * confirms its form when there is one, and waits until the expected last cell is filled. Run then
 * returns the active sheet as a map from cell address to value. Rows are compared as pipe-joined
 * strings through Row, and a cell past the table is checked empty so extra rows are caught. The
 * constructor grants the endpoints the commands request, and Dispose clears the memory cache so
 * cached answers don't reach other tests of the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autofac.Core.Lifetime;
using ExcelHost;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>
    /// The ribbon's dictionaries (Commands/DictionariesHandler and TradingResultsHandler): each run from its
    /// menu button on a new workbook, its form confirmed, the table it wrote read back.
    /// </summary>
    [Collection(AddinFixture.Collection)]
    public class DictionariesCommandsTests : IDisposable
    {
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit runs this before every test, so each test starts with these privileges granted.
        /// </summary>
        public DictionariesCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            // One entry per method and endpoint the commands of this class call.
            addin.GrantPrivilege("POST /Dictionary/LiterList", "POST /CorporateAction/KindGroups", "POST /CorporateAction/Kinds",
                "POST /Dictionary/emitent-category", "POST /Dictionary/emitent-type-category", "POST /Dictionary/fintool-category",
                "POST /Dictionary/fintool-type-category", "POST /Info/ClassificationCodes", "POST /Info/EnumValues", "POST /Info/Classification",
                "GET /Emitent/ScoringExtFields", "POST /Rating/ListScales", "POST /Rating/ListScaleValues", "POST /Risk/RiskGroupParamsList",
                "POST /Moex/HistoryColumns", "POST /Info/ListOrgRoles", "POST /Dfa/org-roles");
            // The caches that commands take are built from the underlying assets.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
        }

        /// <summary>The service's answers stay in the add-in's memory: other tests read their own records.</summary>
        public void Dispose() => _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

        /// <summary>
        /// Each case gives the command, the last cell its table fills, the header row and the first
        /// data row.
        /// </summary>
        [Theory]
        [InlineData("ClassesOfInstrumentsNpf", "A20", "Класс инструмента НПФ", "Государственные ценные бумаги Российской Федерации")]
        [InlineData("ClassesOfInstrumentsSk", "A18", "Класс инструмента СК", "Государственные ценные бумаги Российской Федерации")]
        [InlineData("RuBankClassifier", "B18", "Код|Описание типа ценных бумаг", "1|Долговые ценные бумаги Российской Федерации")]
        [InlineData("EmissionDocsFieldsDictionary", "C12", "Код поля|Русское наименование|Английское имя", "nickname|Краткое наименование|Short name")]
        [InlineData("IndicatorConstituentsFieldsDictionary", "B8", "Код поля|Русское имя", "index_fintoolid|Идентификатор индекса")]
        [InlineData("IndicatorListFieldsDictionary", "B11", "Код поля|Русское имя", "fintoolid|Идентификатор индекса")]
        [InlineData("OptionValuesFieldsDictionary", "B8", "Код поля|Русское имя", "strike|Цена исполнения (страйк)")]
        [InlineData("PfiParamsFieldsDictionary", "B17", "Код поля|Русское имя", "IsinBase|ISIN базового актива")]
        [InlineData("RatingDataFieldsDictionary", "C8", "Код поля|Описание поля на русском|Описание поля на английском", "Agency|Рейтинговое агентство|Rating agency")]
        [InlineData("LiqRatingFields", "F13", "Code|NameRus|FullNameRus|NameEng|FullNameEng|IsDefault", "nickname|Краткое наименование|Short name|TRUE")]
        [InlineData("FondMarketRatesFields", "B15", "Поле|Описание", "Code|Код инструмента")]
        [InlineData("MSFOReportFields", "B7", "Field|Caption", "shortname_rus|shortname_rus")]
        public void AFieldsDictionaryWritesItsList(string command, string lastCell, string header, string first)
        {
            // Run without a form: these commands write their list straight away.
            var sheet = Run(command, lastCell);

            Assert.Equal(header, Row(sheet, 1));
            Assert.Equal(first, Row(sheet, 2));
            // Adds one to the row number of lastCell, so "A20" becomes "A21"; that cell must be
            // empty, so the table ends exactly at lastCell's row, at least in that column.
            Assert.False(sheet.ContainsKey(Regex.Replace(lastCell, @"\d+", m => (int.Parse(m.Value) + 1).ToString())));
        }

        /// <summary>The prebuilt sheet of a workbook resource is copied in, named as the menu names the command.</summary>
        [Theory]
        [InlineData("CovenantInfoDictionary", "Поля ковенантов", "B10", "Поле|Описание", "NickName|Краткое наименование выпуска")]
        [InlineData("RiskFactors", "Факторы риска", "B50", "Идентификатор фактора риска|Идентификатор торгового инструмента (ID_ISS)", "0|0")]
        [InlineData("VarEsFieldsDictionary", "Поля VaR и ES", "B7", "Поле|Описание", "ValueAtRisk|Стоимость под риском (VaR) портфеля")]
        public void AWorkbookDictionaryCopiesItsSheet(string command, string sheetName, string lastCell, string header, string row)
        {
            // These commands also rename the sheet, checked next.
            var sheet = Run(command, lastCell);

            // Excel objects are read on Excel's thread through OnExcelThread.
            Assert.Equal(sheetName, _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Name));
            Assert.Equal(header, Row(sheet, 1));
            Assert.Equal(row, Row(sheet, 2));
        }

        [Fact]
        public void LiterListListsTheLitersAndRefreshReloadsThem()
        {
            // Two liters; E3 is the fifth column of their second row.
            _addin.WriteRecords("Dictionary/LiterList", false,
                new { id = 31, id_litertype = 3, litera = "P", shortname_rus = "Оферта", act_code = "PUT" },
                new { id = 32, id_litertype = 3, litera = "C", shortname_rus = "Колл", act_code = "CALL" });

            var sheet = Run("LiterList", "E3");

            // shortname_rus comes first in the header, ahead of id.
            Assert.Equal("shortname_rus|id|id_litertype|litera|act_code", Row(sheet, 1));
            Assert.Equal("Оферта|31|3|P|PUT", Row(sheet, 2));
            Assert.Equal("Колл|32|3|C|CALL", Row(sheet, 3));

            // The add-in keeps the liters it read in memory until its caches are cleared.
            _addin.WriteRecords("Dictionary/LiterList", false, new { id = 33, id_litertype = 4, litera = "M", shortname_rus = "Погашение", act_code = "MTY" });
            // Without clearing, RefreshCurrent would rewrite Оферта and Колл instead of the new
            // record.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            // The refresh runs in the background, so the sheet is polled rather than read at once.
            _addin.RunCommand("RefreshCurrent");

            Assert.True(_addin.WaitUntil(() => "Погашение".Equals(_addin.Sheet()["A2"])));
            Assert.Equal("Погашение|33|4|M|MTY", Row(_addin.Sheet(), 2));
            // The refreshed table has one row, and the old second row must be gone.
            Assert.False(_addin.Sheet().ContainsKey("A3"));
        }

        /// <summary>A command run in the background keeps the scope it was resolved from at least until its table is written.</summary>
        [Fact]
        public void LiterListKeepsItsScopeUntilItsTableIsWritten()
        {
            _addin.WriteRecords("Dictionary/LiterList", false, new { id = 31, id_litertype = 3, litera = "P", shortname_rus = "Оферта", act_code = "PUT" });
            // Set once a scope is seen ending while no filled cell holds the liter yet; |= keeps
            // it set whatever scopes end later.
            var endedBeforeTable = false;
            void Begun(object sender, LifetimeScopeBeginningEventArgs e) =>
                e.LifetimeScope.CurrentScopeEnding += (s, a) => endedBeforeTable |= !_addin.Host.FilledCells().Any(c => "Оферта".Equals(c.Value));
            // The handler is removed in finally so it doesn't stay on the container for the other
            // tests.
            EfirContainer.Container.ChildLifetimeScopeBeginning += Begun;
            try
            {
                Run("LiterList", "E2");
            }
            finally
            {
                EfirContainer.Container.ChildLifetimeScopeBeginning -= Begun;
            }

            Assert.False(endedBeforeTable);
        }

        [Fact]
        public void LoadCAKindTypesListsTheKindsInTheOrderOfTheirGroups()
        {
            // order_group puts CPN before DIV, the reverse of the order written.
            _addin.WriteRecords("CorporateAction/KindGroups", false,
                new { code = "DIV", name_rus = "Дивиденды", name_eng = "Dividends", order_group = 2 },
                new { code = "CPN", name_rus = "Купоны", name_eng = "Coupons", order_group = 1 });
            // DIV_X has no order, and OTHER names a group that doesn't exist.
            _addin.WriteRecords("CorporateAction/Kinds", false,
                new { code = "DIV_X", group = "DIV", name_rus = "Без порядка", name_eng = "Unordered" },
                new { code = "DIV_2", group = "DIV", name_rus = "Выплата", name_eng = "Payment", order = 2 },
                new { code = "DIV_1", group = "DIV", name_rus = "Объявление", name_eng = "Declaration", order = 1 },
                new { code = "CPN_1", group = "CPN", name_rus = "Купон", name_eng = "Coupon", order = 1 },
                new { code = "OTHER", group = "NONE", name_rus = "Нет группы", name_eng = "No group", order = 1 });

            var sheet = Run("LoadCAKindTypes", "D5");

            Assert.Equal("Group|Code|Name Rus|Name Eng", Row(sheet, 1));
            // Groups by order_group, and kinds within a group by order; DIV_X, without an order,
            // comes last. OTHER is dropped, which is why A6 must be empty.
            Assert.Equal(new[] { "CPN|CPN_1|Купон|Coupon", "DIV|DIV_1|Объявление|Declaration", "DIV|DIV_2|Выплата|Payment", "DIV|DIV_X|Без порядка|Unordered" },
                new[] { 2, 3, 4, 5 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A6"));
        }

        [Fact]
        public void ScoringExtFieldsListsTheServicesFields()
        {
            // The two fields come back in the order written, under a header of the record keys.
            _addin.WriteRecords("Emitent/ScoringExtFields", false, new { name = "score", description = "Скоринговый балл" }, new { name = "pd", description = "Вероятность дефолта" });

            var sheet = Run("ScoringExtFields", "B3");

            Assert.Equal(new[] { "name|description", "score|Скоринговый балл", "pd|Вероятность дефолта" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        [Fact]
        public void RatingScalesListsTheScales()
        {
            _addin.WriteRecords("Rating/ListScales", false, new { id = 1, shortname_rus = "Нац", aggregation_type = "RU" }, new { id = 2, shortname_rus = "Межд", aggregation_type = "BIG3" });

            var sheet = Run("RatingScales", "C3");

            Assert.Equal(new[] { "id|shortname_rus|aggregation_type", "1|Нац|RU", "2|Межд|BIG3" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        [Fact]
        public void EfirRiskGroupParamFieldsListsTheServicesParameters()
        {
            _addin.WriteRecords("Risk/RiskGroupParamsList", false, new { param_name = "Rule421", description = "Правило 421-П" }, new { param_name = "Group", description = "Группа риска" });

            var sheet = Run("EfirRiskGroupParamFields", "D3");

            // The header has six titles although each record has two fields.
            Assert.Equal("Параметр|Группа парам-в|№ положения, инструкции|Краткое русское наименование|Учет \"заморозки\"|Полное русское наименование", Row(sheet, 1));
            Assert.Equal(new[] { "Rule421|Правило 421-П", "Group|Группа риска" }, new[] { 2, 3 }.Select(r => Row(sheet, r)));
        }

        /// <summary>The category groups that hold categories, of issuers (version 2) or of instruments (version 1).</summary>
        [Theory]
        [InlineData("CompCategoriesCodes", "1|Отрасль|Отрасль экономики|Эмитенты", "3|Размер|Размер компании|Эмитенты")]
        [InlineData("InstrCategoriesCodes", "5|Сектор|Сектор рынка|Инструменты", "6|Рынок|Рынок обращения|Инструменты")]
        public void CategoriesCodesListTheGroupsOfCategories(string command, string first, string second)
        {
            // Group 2 has no category, so each command expects only the groups that hold
            // categories.
            Categories();

            var sheet = Run(command, "D3");

            // ForUseIn comes out as the word for issuers or for instruments, by the kind of the
            // command.
            Assert.Equal(new[] { "GroupId|GroupName|GroupFullName|ForUseIn", first, second }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A4"));
        }

        [Theory]
        [InlineData("CompClassificatorCodes", "1|ОКВЭД|Виды деятельности|11|A|Сельское хозяйство|Эмитенты", "1|ОКВЭД|Виды деятельности|12|B|Добыча|Эмитенты")]
        [InlineData("InstrClassificatorCodes", "2|CFI|Коды CFI|21|E|Акции|Инструменты", "2|CFI|Коды CFI|22|D|Долговые|Инструменты")]
        public void ClassificatorCodesListTheClassifiersOfCompaniesOrInstruments(string command, string first, string second)
        {
            // usage 2 holds the issuer classifier and usage 1 the instrument one; each command
            // must list only its own.
            Classifiers();

            var sheet = Run(command, "G3");

            Assert.Equal("GROUPID|GROUPNAME|GROUPFULLNAME|CLASSIFICATORID|CLASSIFICATORNAME|CLASSIFICATORFULLNAME|FORUSEIN", Row(sheet, 1));
            Assert.Equal(new[] { first, second }, new[] { 2, 3 }.Select(r => Row(sheet, r)));
        }

        /// <summary>Categories of both kinds: those of instruments first; a category of no known group is left out.</summary>
        [Fact]
        public void ClassificationCodesListsTheCategoriesChosenInItsForm()
        {
            Categories();

            // rbCategories picks categories in the form.
            var sheet = Run<ClassificationCodesSettingsForm>("ClassificationCodes", "G6", f => Check(f, "rbCategories"));

            Assert.Equal("GROUPID|GROUPNAME|GROUPFULLNAME|CATEGORYID|CATEGORYNAME|CATEGORYFULLNAME|FORUSEIN", Row(sheet, 1));
            // Instrument groups 5 and 6 first, then issuer groups 1 and 3; category 90 points to
            // group 9, which doesn't exist, so it is dropped and A7 stays empty.
            Assert.Equal(new[] { "5|Сектор|Сектор рынка|50|ОФЗ|Облигации федерального займа|Инструменты", "6|Рынок|Рынок обращения|60|Биржа|Биржевой|Инструменты",
                "1|Отрасль|Отрасль экономики|10|Банки|Банковская деятельность|Эмитенты", "1|Отрасль|Отрасль экономики|11|Нефть|Нефть и газ|Эмитенты",
                "3|Размер|Размер компании|30|МСП|Малые и средние|Эмитенты" }, new[] { 2, 3, 4, 5, 6 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A7"));
        }

        /// <summary>Two levels of the tree: the kind column left out, items without a name dropped, names capitalised.</summary>
        [Fact]
        public void SecQualifierListsTheClassificationToTheDepthChosen()
        {
            // The Фонд item has an empty fullname_rus and must not appear.
            _addin.WriteRecords("Info/Classification", false,
                new { treeDepth = 2, fintooltype = "Облигация", securitytype = "Корпоративная", fullname_rus = "облигации корпоративные", count = 10 },
                new { treeDepth = 2, fintooltype = "Акция", securitytype = "Обыкновенная", fullname_rus = "акции обыкновенные", count = 5 },
                new { treeDepth = 2, fintooltype = "Фонд", securitytype = "Закрытый", fullname_rus = "", count = 1 });

            // rbSecond picks the second level, matching treeDepth 2 of the records.
            var sheet = Run<SecQualifierForm>("SecQualifier", "D3", f => Check(f, "rbSecond"));

            Assert.Equal(new[] { "Fintool Type|Security Type|Full Name Rus|Count", "Облигация|Корпоративная|Облигации корпоративные|10", "Акция|Обыкновенная|Акции обыкновенные|5" },
                new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A4"));

            // Refresh asks again to the depth the form stored with the table.
            _addin.WriteRecords("Info/Classification", false, new { treeDepth = 2, fintooltype = "Фонд", securitytype = "Открытый", fullname_rus = "паи", count = 3 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            _addin.RunCommand("RefreshCurrent");

            // "паи" comes back as "Паи", capitalised like the first table.
            Assert.True(_addin.WaitUntil(() => Row(_addin.Sheet(), 2) == "Фонд|Открытый|Паи|3"));
            Assert.False(_addin.Sheet().ContainsKey("A3"));
        }

        [Fact]
        public void EnumsValuesDictionaryListsTheValuesOfTheFieldChosen()
        {
            // Two fields of Bond, so the check below shows the values of status only.
            Enums();

            var sheet = Run<EnumsDictionaryForm>("EnumsValuesDictionary", "C3", f => PickEnum(f, "status"));

            // Фикс belongs to coupontype and must not appear.
            Assert.Equal(new[] { "id|val|fullname_rus", "1|В обращении|Выпуск в обращении", "2|Погашен|Выпуск погашен" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A4"));
        }

        [Fact]
        public void RSBUReportFieldsListsTheReportLinesUnderTheirNames()
        {
            // No records are written: the 54 lines and the header are expected without any seeded
            // answer.
            var sheet = Run<RsbuFieldsSettingsForm>("RSBUReportFields", "K55", f => Check(f, "rbDescr"));

            Assert.Equal("Идентификатор|Версия форм|Номер формы|Форма|Группа|Раздел|Наименование раздела|Наименование строки|Код строки|Наименование строки (англ.)|Поле данных", Row(sheet, 1));
            Assert.Equal("1|2012|1|Бухгалтерский баланс|Актив|1|I. Внеоборотные активы|Нематериальные активы|1110|Intangible assets|_1110", Row(sheet, 2));
            Assert.Equal("54|2012|2|Отчет о финансовых результатах|Доходы и расходы|1|Финансовые результаты|Чистая прибыль (убыток)|2400|Net profit (loss)|_2400", Row(sheet, 55));
        }

        [Fact]
        public void MoexFieldsDictionaryListsTheFieldsOfTheMarketChosen()
        {
            Moex();

            // Pick matches the first market item starting with "(shares)".
            var sheet = Run<MoexFieldsSettingsForm>("MoexFieldsDictionary", "C3", f => PickMarket(f, "(shares)"));

            // Only share columns: CLOSE has no short_title, so its name stands in that column, and
            // is_hidden 1 doesn't drop it.
            Assert.Equal(new[] { "Код поля|Краткое наименование|Подробное описание", "OPEN|Откр.|Цена открытия", "CLOSE|CLOSE|Цена закрытия" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
            Assert.False(sheet.ContainsKey("A4"));
        }

        /// <summary>The calendar's fields that apply to the kind of instrument: the bond calendar has the default's fields, the share calendar not.</summary>
        [Theory]
        [InlineData("BondCalendarFieldsDictionary", "B17", true)]
        [InlineData("ShareCalendarFieldsDictionary", "B14", false)]
        public void CalendarFieldsDictionaryListsTheFieldsOfTheInstrumentsKind(string command, string lastCell, bool bond)
        {
            // Choose ticks the Код and Наименование nodes and adds them, so these are the table's
            // two columns.
            var sheet = Run<GenericFieldsFormEx>(command, lastCell, f => Choose(f, "Код", "Наименование"));
            // Rows 2 to 17; the share calendar ends at B14, so its later rows are read past the
            // table.
            var rows = Enumerable.Range(2, 16).Select(r => Row(sheet, r)).ToList();

            Assert.Equal("Код|Наименование", Row(sheet, 1));
            Assert.Contains("ID|Идентификатор", rows);
            Assert.Contains("PayDate|PayDate", rows);
            // DefaultDate is what tells the bond calendar from the share calendar.
            Assert.Equal(bond, rows.Contains("DefaultDate|DefaultDate"));
        }

        [Fact]
        public void CompanyRatingsCustomAggFieldsListsTheFieldsOfTheAggregatedRatings()
        {
            var sheet = Run<GenericFieldsFormEx>("CompanyRatingsCustomAggFields", "B3", f => Choose(f, "Код", "Наименование"));

            Assert.Equal("Код|Наименование", Row(sheet, 1));
            Assert.Equal("FinInstID|Идентификатор компании в БД Evtalio", Row(sheet, 2));
            // The rest of the fields are only checked to contain LevelR somewhere in rows 3 to 12.
            Assert.Contains("LevelR|Числовое значение рейтинга", Enumerable.Range(3, 10).Select(r => Row(sheet, r)));
        }

        /// <summary>The groups of the roles in the resource, each followed by its roles; a role of the DFA list is marked.</summary>
        [Fact]
        public void OrgRolesQualifierListsTheRolesByGroup()
        {
            // ISSUER has bond 1, PAYAGENT has shar 1, and BORROWER has neither.
            _addin.WriteRecords("Info/ListOrgRoles", false,
                new { id = 47, code = "ISSUER", shortname_rus = "Эмитент", fullname_rus = "Эмитент ценных бумаг", bond = 1 },
                new { id = 29, code = "BORROWER", shortname_rus = "Заемщик", fullname_rus = "Заемщик по кредиту" },
                new { id = 54, code = "PAYAGENT", shortname_rus = "Платежный агент", shar = 1 });
            // Only role 47 is in the DFA list, so only ISSUER gets the ЦФА mark.
            _addin.WriteRecords("Dfa/org-roles", false, new { Id = 47, Code = "ISSUER", ShortNameRus = "Эмитент" });

            // No fill: the form is only confirmed.
            var sheet = Run<GenericFieldsFormNonModal>("OrgRolesQualifier", "F7", null);

            Assert.Equal("Код роли|Наименование|Полное наименование|Группа ролей|Облигации|Акции|Депозитарные расписки|Паи фондов|ЦФА", Row(sheet, 1));
            // Group rows ISSUER, SECURITY and AGENTS, each followed by its roles; SECURITY is
            // listed with no role under it.
            Assert.Equal(new[] { "ISSUER|Эмитент и заемщик|ISSUER", "ISSUER|Эмитент|Эмитент ценных бумаг|ISSUER|X|X", "BORROWER|Заемщик|Заемщик по кредиту|ISSUER",
                "SECURITY|Обеспечение по выпуску|SECURITY", "AGENTS|Агенты по обслуживанию облигаций|AGENTS", "PAYAGENT|Платежный агент|AGENTS|X" },
                Enumerable.Range(2, 6).Select(r => Row(sheet, r)));
            // The row strings alone don't say which column holds each X, so the cells are checked:
            // E3 is Облигации of ISSUER, I3 is ЦФА of ISSUER, F7 is Акции of PAYAGENT.
            Assert.Equal(new object[] { "X", "X", "X" }, new[] { "E3", "I3", "F7" }.Select(c => sheet[c]));
        }

        /// <summary>The values of the scales on the date of the form, by scale name and level.</summary>
        [Fact]
        public void ScaleValuesListsTheValuesOfTheScales()
        {
            _addin.WriteRecords("Rating/ListScales", false, new { id = 1, shortname_rus = "Нац", aggregation_type = "RU" }, new { id = 2, shortname_rus = "Межд", aggregation_type = "BIG3" });
            // Values written out of order: scale 1 level 2 first, then scale 2, then scale 1 level
            // 1.
            _addin.WriteRecords("Rating/ListScaleValues", false,
                new { scale_id = 1, rating_level = 2, fullname_rus = "AA(RU)", description = "Очень высокая", value = 2 },
                new { scale_id = 2, rating_level = 1, fullname_rus = "AAA", description = "Высшая", value = 1 },
                new { scale_id = 1, rating_level = 1, fullname_rus = "AAA(RU)", description = "Наивысшая", value = 1 });

            var sheet = Run<UniversalNonmodalForm>("ScaleValues", "D4", null);

            // Sorted by scale name and then level, so Межд comes first; the scale id is shown as
            // the scale's name.
            Assert.Equal(new[] { "Название шкалы|description|fullname_rus|value", "Межд|Высшая|AAA|1", "Нац|Наивысшая|AAA(RU)|1", "Нац|Очень высокая|AA(RU)|2" },
                new[] { 1, 2, 3, 4 }.Select(r => Row(sheet, r)));
        }

        /// <summary>A form confirmed without its choice says what is missing and stays open; made, the choice writes the table.</summary>
        [Theory]
        [InlineData("EnumsValuesDictionary", "Не выбрано поле справочника")]
        [InlineData("MoexFieldsDictionary", "Не выбран рынок")]
        [InlineData("CompanyRatingsCustomAggFields", "Поля не выбраны")]
        public void AFormConfirmedWithoutItsChoiceSaysWhatIsMissing(string command, string message)
        {
            // Both seeds are written because the theory runs three different forms.
            Enums();
            Moex();
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            // Run isn't used, because the first confirm must fail and leave the form open.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand(command);
            _addin.OnExcelThread(() =>
            {
                // The last visible form is the one the command just opened.
                var form = Application.OpenForms.Cast<Form>().Last(f => f.Visible);
                // Each helper acts only on its own form type; a null field or market leaves that
                // choice empty, and Choose is not called, so no field is added.
                PickEnum(form, null);
                PickMarket(form, null);
                Ok(form).PerformClick();
            });

            // The message ends with ": " and the expected text.
            Assert.EndsWith(": " + message, _addin.Messages.Last());
            // The form that stayed open is submitted again with its choice made; every helper is
            // called because the form type differs per case.
            _addin.SubmitForm<Form>(f => { PickEnum(f, "status"); PickMarket(f, "(bonds)"); Choose(f, "Код"); });
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().ContainsKey("A3")));
        }

        /// <summary>A failed call of the service leaves the command's message under the table's first cell.</summary>
        [Theory]
        [InlineData("RatingScales", "Rating/ListScales", "Непредвиденная ошибка при выполнении команды RatingScales на листе Sheet1: [DataHubServerException]Ошибка HTTP-запроса Rating/ListScales (404 NotFound)")]
        [InlineData("LoadCAKindTypes", "CorporateAction/KindGroups", "Данные для команды не были получены, в консоли перечислены причины")]
        public void AFailedServiceCallLeavesTheCommandsMessage(string command, string endpoint, string message)
        {
            // With no records and the flag set, the expected messages show a failed call, such as
            // 404 NotFound for Rating/ListScales.
            _addin.WriteRecords(endpoint, true);

            // The message is written to A2, so the run waits for that cell only.
            var sheet = Run(command, "A2");

            // StartsWith, because the message goes on past the expected text.
            Assert.StartsWith(message, (string)sheet["A2"]);
        }

        private void Enums()
        {
            // The coupontype field and its value are there to be filtered out.
            _addin.WriteRecords("Info/Enums", false, new { dictionary_name = "Bond", field_name = "status" }, new { dictionary_name = "Bond", field_name = "coupontype" });
            _addin.WriteRecords("Info/EnumValues", false,
                new { dictionaryName = "Bond", fieldName = "status", id = 1, val = "В обращении", fullname_rus = "Выпуск в обращении" },
                new { dictionaryName = "Bond", fieldName = "status", id = 2, val = "Погашен", fullname_rus = "Выпуск погашен" },
                new { dictionaryName = "Bond", fieldName = "coupontype", id = 3, val = "Фикс", fullname_rus = "Фиксированный" });
        }

        private void Moex()
        {
            // One engine, stock, with the markets bonds and shares, each with one board group and
            // one board.
            _addin.WriteRecords("Moex/Boards", true, new
            {
                engines = new[] { new { id = 1, name = "stock", title = "Фондовый рынок", markets = new[] {
                    new { id = 2, name = "bonds", title = "Облигации", boardGroups = new[] { new { id = 3, name = "stock_bonds", title = "Т+", boards = new[] { new { id = 4, boardId = "TQCB", title = "Т+ облигации" } } } } },
                    new { id = 5, name = "shares", title = "Акции", boardGroups = new[] { new { id = 6, name = "stock_shares", title = "Т+", boards = new[] { new { id = 7, boardId = "TQBR", title = "Т+ акции" } } } } } } } },
            });
            // Two columns per market; CLOSE has no short_title and is_hidden 1.
            _addin.WriteRecords("Moex/HistoryColumns", false,
                new { name = "OPEN", short_title = "Откр.", title = "Цена открытия", engine = "stock", market = "shares", is_hidden = 0 },
                new { name = "CLOSE", title = "Цена закрытия", engine = "stock", market = "shares", is_hidden = 1 },
                new { name = "YIELD", short_title = "Дох.", title = "Доходность", engine = "stock", market = "bonds", is_hidden = 0 },
                new { name = "DURATION", short_title = "Дюр.", title = "Дюрация", engine = "stock", market = "bonds", is_hidden = 0 });
        }

        private void Categories()
        {
            // Issuer group 2 has no category.
            _addin.WriteRecords("Dictionary/emitent-type-category", false,
                new { id = 1, shortname_rus = "Отрасль", fullname_rus = "Отрасль экономики" }, new { id = 2, shortname_rus = "Пустая", fullname_rus = "Без категорий" },
                new { id = 3, shortname_rus = "Размер", fullname_rus = "Размер компании" });
            // Category 90 points to group 9, which is never written.
            _addin.WriteRecords("Dictionary/emitent-category", false,
                new { id = 10, id_type_category = 1, shortname_rus = "Банки", fullname_rus = "Банковская деятельность" },
                new { id = 11, id_type_category = 1, shortname_rus = "Нефть", fullname_rus = "Нефть и газ" },
                new { id = 30, id_type_category = 3, shortname_rus = "МСП", fullname_rus = "Малые и средние" },
                new { id = 90, id_type_category = 9, shortname_rus = "Прочие", fullname_rus = "Без группы" });
            _addin.WriteRecords("Dictionary/fintool-type-category", false,
                new { id = 5, shortname_rus = "Сектор", fullname_rus = "Сектор рынка" }, new { id = 6, shortname_rus = "Рынок", fullname_rus = "Рынок обращения" });
            _addin.WriteRecords("Dictionary/fintool-category", false,
                new { id = 50, id_type_category = 5, shortname_rus = "ОФЗ", fullname_rus = "Облигации федерального займа" },
                new { id = 60, id_type_category = 6, shortname_rus = "Биржа", fullname_rus = "Биржевой" });
        }

        /// <summary>
        /// usage 2 is the issuer classifier ОКВЭД and usage 1 the instrument classifier CFI, two
        /// classifiers each.
        /// </summary>
        private void Classifiers() => _addin.WriteRecords("Info/ClassificationCodes", true,
            new { usage = 2, Groups = new[] { new { Id = 1, ShortNameRus = "ОКВЭД", FullNameRus = "Виды деятельности", Classificators = new[] {
                new { Id = 11, ShortNameRus = "A", FullNameRus = "Сельское хозяйство", ForUseIn = "I" }, new { Id = 12, ShortNameRus = "B", FullNameRus = "Добыча", ForUseIn = "I" } } } } },
            new { usage = 1, Groups = new[] { new { Id = 2, ShortNameRus = "CFI", FullNameRus = "Коды CFI", Classificators = new[] {
                new { Id = 21, ShortNameRus = "E", FullNameRus = "Акции", ForUseIn = "T" }, new { Id = 22, ShortNameRus = "D", FullNameRus = "Долговые", ForUseIn = "T" } } } } });

        /// <summary>The user ticks fields in the tree of all fields and adds them.</summary>
        private static void Choose(Form form, params string[] names)
        {
            // Returns at once on other forms, so callers can pass it any form.
            if (!(form is GenericFieldsFormEx))
                return;
            // Only top-level nodes are visited; each of them not named is unticked.
            foreach (TreeNode node in ((TreeView)form.Controls.Find("treeView1", true)[0]).Nodes)
                node.Checked = names.Contains(node.Text);
            ((Button)form.Controls.Find("btnAdd", true)[0]).PerformClick();
        }

        /// <summary>The dictionary Bond and its field, when the form is the enums' one.</summary>
        private static void PickEnum(Form form, string field)
        {
            // Collects combos one level below the form's direct children; combos[0] is taken as
            // the dictionary and combos[1] as its field.
            var combos = form.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<ComboBox>()).ToList();
            if (!(form is EnumsDictionaryForm))
                return;
            combos[0].SelectedItem = "Bond";
            // A null field leaves the field unselected, which is what the failing-confirm test
            // needs.
            combos[1].SelectedItem = field;
        }

        /// <summary>The engine stock and its market, when the form is Moex's one.</summary>
        private static void PickMarket(Form form, string market)
        {
            if (!(form is MoexFieldsSettingsForm))
                return;
            // The engine is always stock; the market only when one is given.
            Pick((ComboBox)form.Controls.Find("cmbEngines", true)[0], "(stock)");
            if (market != null)
                Pick((ComboBox)form.Controls.Find("cmbMarkets", true)[0], market);
        }

        /// <summary>
        /// Searches the child controls depth-first and returns the first button titled OK, or null
        /// when there is none.
        /// </summary>
        private static Button Ok(Control control) => control as Button ?? control.Controls.Cast<Control>().Select(Ok).FirstOrDefault(b => b?.Text == "OK");

        /// <summary>
        /// Find searches nested controls, and indexing [0] throws when no control has that name.
        /// </summary>
        private static void Check(Form form, string radioButton) => ((RadioButton)form.Controls.Find(radioButton, true)[0]).Checked = true;

        /// <summary>
        /// FindIndex gives -1 when no item matches, which clears the combo's selection.
        /// </summary>
        private static void Pick(ComboBox combo, string start) => combo.SelectedIndex = combo.Items.Cast<object>().ToList().FindIndex(i => i.ToString().StartsWith(start));

        /// <summary>
        /// form false skips SubmitForm, for commands that open no form.
        /// </summary>
        private Dictionary<string, object> Run(string command, string lastCell) => Run<Form>(command, lastCell, null, false);

        /// <summary>A new workbook, the menu button, the form filled and confirmed; the active sheet once the table is written.</summary>
        private Dictionary<string, object> Run<TForm>(string command, string lastCell, Action<TForm> fill, bool form = true) where TForm : Form
        {
            // Without this, answers cached by an earlier run would be written instead of the
            // records just seeded.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand(command);
            if (form)
                _addin.SubmitForm(fill);
            // The wait also goes on while A2 holds a text starting with Ожидается, so that text is
            // never taken for the finished table. WaitUntil's result is ignored; the assertion
            // below reports a timeout.
            _addin.WaitUntil(() => _addin.Sheet().ContainsKey(lastCell) && !(_addin.Sheet().TryGetValue("A2", out var a2) && a2 is string s && s.StartsWith("Ожидается")));
            var sheet = _addin.Sheet();
            // On failure the message lists every filled cell as address=value.
            Assert.True(sheet.ContainsKey(lastCell), string.Join("\n", sheet.Select(c => c.Key + "=" + c.Value)));
            return sheet;
        }

        /// <summary>
        /// Joins one row's values through Commands.Row, shared with other command tests.
        /// </summary>
        private static string Row(Dictionary<string, object> sheet, int row) => Commands.Row(sheet, row);
    }
}
