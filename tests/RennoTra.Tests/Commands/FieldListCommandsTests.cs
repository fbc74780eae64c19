/*
 * Runs each field-list command the way its ribbon entry does and reads back the list it writes.
 * Open raises OnRunCommand with the command's name as both id and tag, Choose ticks columns in the
 * fields form's tree and presses Add, and Run waits until A1 holds the first chosen column. The
 * constructor runs before every test and writes the lists that some commands take from the
 * services. Dispose clears the add-in's memory cache after every test, so answers cached by one
 * test are not read by the next. Rows turns the sheet's cell dictionary into "|"-joined rows
 * ordered by row number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ExcelHost;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>
    /// The field lists of the ribbon's commands (the *FieldsCmd, *Fields and *FieldsDictionary commands of Commands):
    /// each started from its ribbon menu entry (OnRunCommand with the command's class as the tag), its fields form
    /// confirmed with the columns "Код" and "Наименование", the fields of its own data set written on a new sheet.
    /// </summary>
    [Collection(AddinFixture.Collection)]
    public class FieldListCommandsTests : IDisposable
    {
        /// <summary>
        /// The shared fixture: service data, COM calls, Excel thread, forms and messages all go
        /// through it.
        /// </summary>
        private readonly AddinFixture _addin;

        public FieldListCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            // Written with no records, so any underlying assets left by other tests are cleared.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The lists that the service delivers or completes: the main reference's fields as SearchCommandsTests writes them.
            addin.WriteRecords("BridaZo/Metadata", false,
                new { codename = "isincode", description_rus = "Код ISIN", description_eng = "ISIN code", field_group = "MAIN", field_subgroup = "Коды" },
                new { codename = "nickname", description_rus = "Краткое наименование", description_eng = "Short name", field_group = "MAIN", field_subgroup = "Наименования" },
                new { codename = "couponrate", description_rus = "Ставка купона", description_eng = "Coupon rate", field_group = "COUPONS", field_subgroup = "Купоны" },
                new { codename = "fintoolid", description_rus = "ID инструмента", description_eng = "Fintool id", field_group = "IDS", field_subgroup = "Коды" },
                new { codename = "status", description_rus = "Статус", description_eng = "Status", field_group = "IDS", field_subgroup = "Статус" });
            // Gives CorporateActionsFieldsCmd its fields act_code and Act_date, named Код КД and
            // Дата КД.
            addin.WriteRecords("CorporateAction/Fields", true, new { fields = new[] { new { Name = "act_code", ShortNameRus = "Код КД", Group = "CACT", Order = 1 }, new { Name = "Act_date", ShortNameRus = "Дата КД", Group = "CACT", Order = 2 } } });
            // The source of the BondDateFields case, where sum_mktval comes before sum_mktvol.
            addin.WriteRecords("Bond/DateOptionsFields", false,
                new { group = "Market", codename = "sum_mktval", shortname_rus = "Объём" }, new { group = "Market", codename = "sum_mktvol", shortname_rus = "Кол-во" });
            // The PriceCenterHistoryFields case expects fintoolid before calcdate: fintoolid
            // belongs to group 1 ("ids") and calcdate to group 2, although their own ids run the
            // other way.
            addin.WriteRecords("RuPrice/HistoryColumns", false,
                new { id = 1, id_group = 2, codename = "calcdate", shortname_rus = "Дата" }, new { id = 2, id_group = 1, codename = "fintoolid", shortname_rus = "ИД" });
            addin.WriteRecords("RuPrice/HistoryColumnGroups", false, new { id = 1, codename = "ids" }, new { id = 2, codename = "dates" });
            // A visible, active archive field; the LoadMarketDataFields case expects it after the
            // add-in's own CURRENCY field.
            addin.WriteRecords("Info/Fields", false, new { id = 1, name = "ARCFIELD", full_name_rus = "Поле архива", visible = 1, activity = 1, id_fields_group = 5, fields_group_name = "Цены" });
            // The only multiplier, PE, which MultipliersFieldsCmd lists with its note as the name,
            // giving "PE|Цена к прибыли".
            addin.WriteRecords("Emitent/MultipliersList", false, new { id = 1, code = "PE", shortname = "P/E", groupname = "Рынок", note = "Цена к прибыли" });
            // The classificator ОКСМ that the countries list ends with, as read by the
            // CountriesDictionaryFieldsCmd case and the edit test.
            Classificator("ОКСМ");
        }

        /// <summary>The service's answers stay in the add-in's memory: other tests read their own records.</summary>
        public void Dispose() => _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

        /// <summary>The first fields of the list (the service's ones where it delivers them), in the list's order.</summary>
        [Theory]
        [InlineData("AggregationScaleListsFieldsCmd", "line_number|Номер строки", "ru_level|Уровень рейтинга по шкале RU")]
        [InlineData("ArchiveHistoryFieldsCmd", "time|time", "id_iss|id_iss")]
        [InlineData("AuctionDataFieldsCmd", "SecurityType|Тип", "Country|Страна")]
        [InlineData("BoardFieldsCmd", "BOARDID|Код режима торгов", "BOARD_TITLE|Наименование режима торгов")]
        [InlineData("BondCalcFieldsCmd", "date|Дата расчета", "price_pct|Чистая цена, % от номинала")]
        [InlineData("BondCalculatorFieldsDictionary", "TypEvent|Тип события, описанный в колонке", "DatEvent|Дата события (согласно UsePayDate)")]
        [InlineData("BondCovenantInfoFieldsCmd", "NickName|Краткое наименование", "ISINcode|ISIN")]
        [InlineData("BondDateFields", "sum_mktval|Объём", "sum_mktvol|Кол-во")]
        [InlineData("BondDefaultsFieldsCmd", "DefaultDate|Дата дефолта", "NickName|Краткое наименование")]
        [InlineData("BondProgramsFieldsDictionary", "id|id")]
        [InlineData("CashFlowCalendarFieldsCmd", "FintoolId|FintoolId", "EventDate|EventDate")]
        [InlineData("CheckDfaIdentifiersFieldsCmd", "FoundType|FoundType", "IsinCode|Код ISIN")]
        [InlineData("CheckRuPriceIdentifiersFieldsCmd", "isincode|ISIN инструмента", "nrdcode|Код инструмента в НРД")]
        [InlineData("CheckTradingInstrumentsFieldsCmd", "id_iss|Идентификатор инструмента", "secid|Краткий торговый код на МБ")]
        [InlineData("CompaniesByInstrumentsFieldsCmd", "OrgName|Краткое наименование организации (рус.)", "INN|ИНН")]
        [InlineData("CompanyAggregatedRatingsFieldsCmd", "CompanyName|Наименование компании", "CompanyFullName|Полное наименование компании")]
        [InlineData("CompanyFieldsDictionary", "country|country", "fullname_rus|fullname_rus")]
        [InlineData("CompanyGroupChainsFieldsCmd", "member_inn|ИНН запрошенной компании", "member_fininstid|ID запрошенной компании")]
        [InlineData("ConstituentColumnsFieldsCmd", "country_index|Страна", "nickname_index|Наименование индекса")]
        [InlineData("CorpInvestClassFieldsCmd", "RequestedCode|Запрошенный код", "fininstid|fininstid")]
        [InlineData("CorporateActionsFieldsCmd", "act_code|Код КД", "Act_date|Дата КД")]
        [InlineData("CountriesDictionaryFieldsCmd", "shortname_rus|shortname_rus", "ОКСМ")]
        [InlineData("CurrenciesDictionaryFieldsCmd", "code|code", "iso_number|iso_number")]
        [InlineData("DfaCalendarFieldsCmd", "RequestedCode|Запрошенный код", "Fintoolid|Fintoolid")]
        [InlineData("DfaCategoryFieldsCmd", "IdTypeGroup|Идентификатор группы", "GroupName|Наименование группы")]
        [InlineData("DfaCompanyByInstrumentFieldsCmd", "RoleName|Краткое наимменование роли (рус.)", "Fintoolid|Fintoolid")]
        [InlineData("DfaEmissionDocsFieldsCmd", "Fintoolid|Fintoolid", "Link|Link")]
        [InlineData("DfaEmitentsFieldsCmd", "Fininstid|Fininstid", "ShortNameRus|ShortNameRus")]
        [InlineData("DfaInstrumentByCompanyFieldsCmd", "FintoolShortNameRus|Краткое наименование выпуска ЦФА", "FintoolRegCode|Регистрационный номер выпуска")]
        [InlineData("DfaInstrumentsFieldsCmd", "IsinCode|Код ISIN", "UpdateDate|UpdateDate")]
        [InlineData("EmissionDocsFieldsCmd", "nickname|Краткое наименование", "isincode|ISIN")]
        [InlineData("EmitentCompaniesFieldsCmd", "fininstid|fininstid", "inn|inn")]
        [InlineData("EmitentMsfoReportsBankFieldsCmd", "shortname_rus|shortname_rus", "period_begin|period_begin")]
        [InlineData("EmitentMsfoReportsCustomFieldsCmd", "shortname_rus|shortname_rus", "report_id|report_id")]
        [InlineData("EmitentMsfoReportsExtendedFieldsCmd", "shortname_rus|shortname_rus", "period_begin|period_begin")]
        [InlineData("EmitentMsfoReportsSimpleFieldsCmd", "shortname_rus|shortname_rus", "source_link|source_link")]
        [InlineData("EndOfDayFieldsCmd", "time|Время последнего события по инструменту (сделки или котировки)", "mat_date_dt|Дата погашения (экспирации) типа DateTime")]
        [InlineData("EndOfDayOnExchangesFieldsCmd", "tradeSite|tradeSite", "time|time")]
        [InlineData("ExchangeTreeFieldsCmd", "fullname_rus|Наименование", "fullname_eng|Наименование (англ.)")]
        [InlineData("FintoolConvertationFieldsCmd", "code|Код исходного выпуска", "code_alter|Код выпуска, в который произошла конвертация")]
        [InlineData("FintoolFieldsReducedCmd", "couponrate|Ставка купона", "isincode|Код ISIN")]
        [InlineData("FintoolListingFieldsCmd", "isin|isin", "nickName|nickName")]
        [InlineData("HolidayCalendarFieldsCmd", "event_date|event_date", "fullname_rus|fullname_rus")]
        [InlineData("IndicatorListFieldsCmd", "status|status", "isincode|isincode")]
        [InlineData("InstrumentsByCompaniesFieldsCmd", "OrgName|Краткое наименование организации (рус.)", "INN|ИНН")]
        [InlineData("KBDParamsFieldsCmd", "dt|dt", "beta0val|beta0val")]
        [InlineData("LoadMainReferenceFields", "couponrate|Ставка купона", "isincode|Код ISIN")]
        [InlineData("LoadMarketDataFields", "CURRENCY|Валюта торгов", "ARCFIELD|Поле архива")]
        [InlineData("MoexBoardsFieldsCmd", "BOARDID|Код режима торгов", "BOARD_TITLE|Наименование режима торгов")]
        [InlineData("MoexFuturesFieldsCmd", "ba_currency|ba_currency", "ba_trade_currency|ba_trade_currency")]
        [InlineData("MoexOptionFieldsDictionary", "strike_price|strike_price", "secid|secid")]
        [InlineData("MoexSecuritiesFieldsCmd", "FoundType|FoundType", "secid|secid")]
        [InlineData("MsfoCustomReportListFieldsCmd", "guid|guid", "fininstId|fininstId")]
        [InlineData("MultipliersFieldsCmd", "ShortName_RUS|Краткое наименование", "PE|Цена к прибыли")]
        [InlineData("MultipliersTradeStatFieldsCmd", "ShortName_RUS|Краткое наименование", "FullName_RUS|Полное наименование")]
        [InlineData("OrgRolesFieldsCmd", "Code|Код роли", "NameRus|Наименование")]
        [InlineData("PriceCenterHistoryFields", "fintoolid|ИД", "calcdate|Дата")]
        [InlineData("ProfParticipantsFieldsCmd", "companyid|companyid", "fininstid|fininstid")]
        [InlineData("RatingActionFieldsCmd", "DT|Дата рейтингового действия", "CODE_NAME|Код рейтинга")]
        [InlineData("RatingAggRoleForSecurityFieldsCmd", "ShortName|Краткое наименование", "FullName|Полное наименование")]
        [InlineData("RatingFieldsCmd", "code_name|Код рейтинга", "rating_id|Идентификатор рейтинга")]
        [InlineData("RatingListsFieldsCmd", "id_list|Идентификатор списка", "list_name|Наименование списка рейтингов")]
        [InlineData("RsbuCustomReportListFieldsCmd", "guid|guid", "fininstId|fininstId")]
        [InlineData("ScaleValuesFieldsCmd", "ScaleShortName_Rus|Название шкалы", "description|description")]
        [InlineData("SecColumnsFieldsCmd", "id_iss|id_iss", "boardid|boardid")]
        [InlineData("SecuritiesFieldsCmd", "fintoolid|fintoolid")]
        [InlineData("TradingInstrumentsFields", "name|name", "main|is_main")]
        [InlineData("TradingInstrumentsFieldsCmd", "name|name", "is_main|is_main")]
        public void AFieldListShowsTheFieldsOfItsDataSet(string command, params string[] fields)
        {
            // Every case selects the same two columns, so each row reads as code|name.
            var rows = Rows(Run(command, "Код", "Наименование"));

            // Rows sorts rows by number, so rows[0] is sheet row 1. Inside a row, columns sort by
            // length and then by letter, so cells A1, B1 and AA1 join in that order.
            Assert.Equal("Код|Наименование", rows[0]);
            // Keeping only the rows that appear in the expected list, in sheet order, checks that
            // the expected fields are all present, appear once each and keep their order, while
            // every other field is ignored.
            Assert.Equal(fields, rows.Where(fields.Contains));
            // Values that a model declares for the add-in's own use (InstrumentsFields.Expression, .List) are no fields.
            Assert.DoesNotContain(rows, r => r.StartsWith("Expression|") || r.StartsWith("List|"));
        }

        /// <summary>OK with no field chosen warns and keeps the form open; cancelled, the command adds no sheet.</summary>
        [Fact]
        public void ConfirmingNoFieldWarnsAndCancellingWritesNothing()
        {
            // A new workbook gives a known sheet count to compare against once the command is
            // cancelled.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            Open("RatingFieldsCmd");
            // The press callback clicks OK inside the shown form, then hands back Отмена for the
            // fixture to press.
            _addin.SubmitForm<GenericFieldsFormEx>(press: f =>
            {
                Button(f, "OK").PerformClick();
                return Button(f, "Отмена"); // pressed once shown: the form is still open
            });

            // The warning is matched only by its ending, which comes after the command's name.
            Assert.Contains(_addin.Messages, m => m.EndsWith(": Поля не выбраны"));
            // The workbook still holds a single sheet, so cancelling added nothing.
            Assert.Equal(1, _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Worksheets.Count));
        }

        /// <summary>
        /// The data properties reopen the form with the choice saved with the table, and the table is written again with
        /// the fields added to it; refresh reads the service's fields again.
        /// </summary>
        [Fact]
        public void EditingAListWritesItWithTheAddedFieldsAndRefreshReloadsIt()
        {
            // Writes the countries list first; the data properties below act on that sheet.
            Run("CountriesDictionaryFieldsCmd", "Код", "Наименование");

            _addin.RunCommand("DataProperties");
            // The reopened form already holds Код and Наименование, so choosing Полное
            // наименование adds a third column.
            _addin.SubmitForm<GenericFieldsFormEx>(f => Choose(f, "Полное наименование"));
            // The write happens asynchronously, so the test waits for the new column's header in
            // C1.
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().ContainsKey("C1")));
            Assert.Equal("Код|Наименование|Полное наименование", Rows(_addin.Sheet())[0]);
            // The countries list ends with the classificator row, now with its full name in the
            // added column.
            Assert.Equal("ОКСМ|Классификатор", Rows(_addin.Sheet()).Last());

            // Rewrites the classificator under a new code; clearing the memory cache forces the
            // refresh to ask the service again rather than reuse the cached answer.
            Classificator("ЕАЭС");
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            _addin.RunCommand("RefreshCurrent");

            // The refresh is complete once the last row carries the new code ЕАЭС.
            Assert.True(_addin.WaitUntil(() => Rows(_addin.Sheet()).Last() == "ЕАЭС|Классификатор"));
        }

        /// <summary>The fields link of a command's form lists that command's fields on a new sheet named after the command.</summary>
        [Fact]
        public void TheFieldsLinkOfACommandsFormListsItsFieldsOnASheetNamedAfterIt()
        {
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            // Opens the currencies command's own nonmodal form, which holds the fields link.
            Open("CurrenciesDictionary");
            // Single fails unless exactly one nonmodal fields form is open, so a form left open by
            // another test would break this lookup.
            GenericFieldsFormNonModal Parent() => Application.OpenForms.OfType<GenericFieldsFormNonModal>().Single();
            try
            {
                // OnClick is protected on Control, so it is called by reflection; this clicks
                // llFieldsDictionary on the Excel thread without a mouse event.
                _addin.OnExcelThread(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(Parent().Controls.Find("llFieldsDictionary", true)[0], new object[] { EventArgs.Empty }));
                _addin.SubmitForm<GenericFieldsFormEx>(f => Choose(f, "Код", "Наименование"));
                // The list is written once A2, the first field under the header, holds "code".
                Assert.True(_addin.WaitUntil(() => _addin.Sheet().TryGetValue("A2", out var a2) && "code".Equals(a2)));
            }
            finally
            {
                // Closed even when an assertion fails, so later lookups of the nonmodal form do
                // not find this one.
                _addin.OnExcelThread(() => Parent().Close());
            }

            // The new sheet is named after the command's display name, Валюты, not after its
            // class.
            Assert.Equal("Поля команды \"Валюты\"", _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Name));
            // The third row, after the header and code, is iso_number, whose name is the same as
            // its code.
            Assert.Equal("iso_number|iso_number", Rows(_addin.Sheet())[2]);
        }

        /// <summary>A list that the service delivers stops when the service fails: no form, the error on the sheet.</summary>
        [Fact]
        public void WhenTheServiceFailsAListThatItDeliversStopsWithTheError()
        {
            // Removing the stored answer makes the multipliers service fail; clearing the memory
            // cache stops the add-in from reading the answer cached by the constructor's data.
            File.Delete(Path.Combine(_addin.Server.DataFolder, "Emitent", "MultipliersList.json"));
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());

            Open("MultipliersFieldsCmd");

            // No form opens, so the test waits for the sheet to receive anything at all.
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().Count > 0));
            // The sheet's only value is the error text, which starts with the command's class
            // name.
            Assert.StartsWith("Непредвиденная ошибка при подготовке команды MultipliersFieldsCmd", _addin.Sheet().Values.Single() as string);
            // The error goes onto the existing sheet; no sheet is added.
            Assert.Equal(1, _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Worksheets.Count));
        }

        /// <summary>
        /// One group holding one classificator, whose short name is the given code and whose full
        /// name is always Классификатор.
        /// </summary>
        private void Classificator(string code) => _addin.WriteRecords("Info/ClassificationCodes", true, new
        {
            usage = 3,
            Groups = new[] { new { Id = 1, ShortNameRus = "Группа", Classificators = new[] { new { Id = 10, ShortNameRus = code, FullNameRus = "Классификатор" } } } }
        });

        /// <summary>The command's entry of the ribbon's menus: OnRunCommand with the command's class as the tag.</summary>
        private void Open(string command) => _addin.OnExcelThread(() =>
        {
            // The command name is passed as both the control's id and its tag, along with the
            // active window.
            _addin.Host.Callback("OnRunCommand", new RibbonControl(command, command, _addin.Host.Excel.ActiveWindow));
            // Pumps the host right after the callback, still within the same Excel-thread call.
            _addin.Host.Pump();
        });

        /// <summary>A new workbook, the command's menu entry, the columns chosen in its form; the sheet once the list is written.</summary>
        private Dictionary<string, object> Run(string command, params string[] columns)
        {
            // Every run starts in a new workbook, so the sheet read back is the one this command
            // writes.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            Open(command);
            _addin.SubmitForm<GenericFieldsFormEx>(f => Choose(f, columns));
            // Waits until A1 holds the first chosen column, e.g. "Код", which marks the list as
            // written.
            var written = _addin.WaitUntil(() => _addin.Sheet().TryGetValue("A1", out var a1) && columns[0].Equals(a1));
            // On a timeout, the message shows every value on the sheet, such as a service error.
            Assert.True(written, string.Join("\n", _addin.Sheet().Values));
            return _addin.Sheet();
        }

        /// <summary>The user ticks the columns in the tree of all columns and adds them to the chosen ones.</summary>
        private static void Choose(Form form, params string[] columns)
        {
            // Only the tree's top-level nodes are checked; each is ticked exactly when its text is
            // one of the columns and unticked otherwise, before Add moves the ticked ones across.
            foreach (TreeNode node in ((TreeView)form.Controls.Find("treeView1", true)[0]).Nodes)
                node.Checked = columns.Contains(node.Text);
            ((Button)form.Controls.Find("btnAdd", true)[0]).PerformClick();
        }

        /// <summary>
        /// Depth-first search: a control counts only when it is itself a Button with exactly that
        /// text, otherwise its children are searched in order. The first match wins, and the result
        /// is null when none of the subtree matches.
        /// </summary>
        private static Button Button(Control control, string text) => control as Button is { } b && b.Text == text ? b
            : control.Controls.Cast<Control>().Select(c => Button(c, text)).FirstOrDefault(c => c != null);

        /// <summary>The sheet's rows from the first, each as its cells' values joined by "|".</summary>
        private static List<string> Rows(Dictionary<string, object> sheet) => sheet
            .Select(c => (Match: Regex.Match(c.Key, @"^([A-Z]+)(\d+)$"), c.Value))
            .GroupBy(c => int.Parse(c.Match.Groups[2].Value), c => (Column: c.Match.Groups[1].Value, c.Value))
            .OrderBy(g => g.Key)
            .Select(g => string.Join("|", g.OrderBy(c => c.Column.Length).ThenBy(c => c.Column).Select(c => Host.Format(c.Value))))
            .ToList();
    }
}
