/*
 * Drives the events-menu commands end to end: each test seeds the data sets the add-in reads, runs
 * a command through Commands.Run with a callback that fills that command's settings form, and
 * compares the written sheet row by row, each row given as its cell values joined by "|". xUnit
 * builds a new instance of the class for every test, so the constructor grants the POST privileges
 * and rewrites the shared dictionaries before each one. The AddinFixture itself is shared by the
 * whole collection. A set that one test replaces, such as the instrument cache, is therefore
 * written again by the constructor before the next test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>The ribbon commands of the events menu (Commands/EventsHandler).</summary>
    [Collection(AddinFixture.Collection)]
    public class EventsCommandsTests
    {
        /// <summary>
        /// The collection's shared fixture: every test writes its service records, calls COM
        /// methods and reaches the Excel host through it.
        /// </summary>
        private readonly AddinFixture _addin;

        public EventsCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            // Granted in the constructor so that every test starts with the same rights, whichever
            // of these commands it runs.
            addin.GrantPrivilege("POST /Bond/AuctionData", "POST /Bond/DefaultsTable", "POST /Bond/CashFlowCalendar", "POST /CorporateAction/Actions",
                "POST /CorporateAction/Kinds", "POST /Dfa/calendar", "POST /Info/FintoolConvertation", "POST /Info/Holidays", "POST /Info/ListOrgRoles", "POST /Rating/RatingsHistory");
            // Both lists are written with no records, so whatever these two sets held before is
            // cleared for the commands below.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            addin.WriteRecords("Info/Holidays", false);
            // The instruments that requested codes resolve against: 9301 and 9302 are bonds found
            // by ISIN, and 9303 is a share that appears only as a conversion target. The
            // nicknames, registration codes and countries here are what the sheets show in their
            // name, code and country columns.
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9301, isincode = "RU000AUC0008", regcode = "4B02-01-00001-A", fintooltype = "Корпоративная облигация", nickname = "Аукцион 1", country = "Россия" },
                new { fintoolid = 9302, isincode = "RU000AUC0016", regcode = "4B02-02-00001-A", fintooltype = "Корпоративная облигация", nickname = "Аукцион 2", country = "Россия" },
                new { fintoolid = 9303, isincode = "RU000AUC0024", regcode = "1-01-00001-A", fintooltype = "Акция обыкновенная", nickname = "Акция 3", country = "Россия" });
            // A single object holding a fields list, unlike the flat records elsewhere; its two
            // fields, ordered 1 and 2, become the Код КД and Дата КД columns of the corporate
            // actions sheet.
            addin.WriteRecords("CorporateAction/Fields", true, new
            {
                fields = new object[]
                {
                    new { Name = "act_code", ShortNameRus = "Код КД", Group = "CACT", Order = 1 },
                    new { Name = "Act_date", ShortNameRus = "Дата КД", Group = "CACT", Order = 2, FieldType = "datetime" },
                },
            });
            // The group DIV and its kind DVCA give the name "Выплата дивидендов" that the
            // corporate actions sheet shows in place of the code DVCA.
            addin.WriteRecords("CorporateAction/KindGroups", false, new { code = "DIV", name_rus = "Дивиденды", order_group = 1 });
            addin.WriteRecords("CorporateAction/Kinds", false, new { code = "DVCA", name_rus = "Выплата дивидендов", group = "DIV", order = 1 });
        }

        [Fact]
        public void BondAuctionDataListsTheAuctionsOfThePeriodNewestFirst()
        {
            // The third auction, on 2024-02-01, lies before the period of 1 to 5 March set below,
            // so only two data rows are expected.
            _addin.WriteRecords("Bond/AuctionData", false,
                new { id_fintool = 9301, begdist_date = "2024-03-04T00:00:00", enddist_date = "2024-03-04T00:00:00", dist_val = 1000m, waprice = 99.5m },
                new { id_fintool = 9302, begdist_date = "2024-03-05T00:00:00", enddist_date = "2024-03-05T00:00:00", dist_val = 2000m, waprice = 98.5m },
                new { id_fintool = 9302, begdist_date = "2024-02-01T00:00:00", enddist_date = "2024-02-01T00:00:00", dist_val = 3000m, waprice = 97.5m });

            // The filler only sets the period; no codes are requested, so the auctions themselves
            // pick the instruments, and the names and codes come from the cache.
            var sheet = Run<AuctionSettingsForm>("BondAuctionData", f => Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5)), "C3");

            // The service keeps the auctions of the period; the names and codes come from the instruments.
            Assert.Equal("Тип размещаемой облигации|Страна размещаемого выпуска|Наименование размещаемого выпуска|Код ISIN размещаемого выпуска|Регистрационный код выпуска|begdist_date|id_fintool|method|exch_name|type_operation_name", Row(sheet, 1));
            // Newest first: 9302's auction of 5 March comes before 9301's auction of 4 March.
            Assert.Equal("Россия|Аукцион 2|RU000AUC0016|4B02-02-00001-A|2024-03-05|9302", Row(sheet, 2));
            Assert.Equal("Россия|Аукцион 1|RU000AUC0008|4B02-01-00001-A|2024-03-04|9301", Row(sheet, 3));
            // Nothing is written below row 3, because the February auction is dropped.
            Assert.False(sheet.ContainsKey("C4"));
        }

        [Fact]
        public void BondDefaultsListsTheDefaultsOfTheBonds()
        {
            // These records carry only ids, ISINs and pay dates; the expected rows take the short
            // name, registration number and country from the instrument cache.
            _addin.WriteRecords("Bond/DefaultsTable", false,
                new { id_fintool = 9301, isin = "RU000AUC0008", pay_date = "2024-03-04T00:00:00" },
                new { id_fintool = 9302, isin = "RU000AUC0016", pay_date = "2024-02-04T00:00:00" });

            // Both bonds are requested by ISIN through the form's code list.
            var sheet = Run<DefaultsSettingsForm>("BondDefaults", f => Commands.Codes(_addin, f, "RU000AUC0008", "RU000AUC0016"), "A3");

            Assert.Equal("Краткое наименование|ISIN|Регистрационный номер|Страна|Тип выпуска", Row(sheet, 1));
            Assert.Equal("Аукцион 1|RU000AUC0008|4B02-01-00001-A|Россия", Row(sheet, 2));
            Assert.Equal("Аукцион 2|RU000AUC0016|4B02-02-00001-A|Россия", Row(sheet, 3));
        }

        [Fact]
        public void FintoolConvertationListsTheConversions()
        {
            // 9301 converted into the share 9303, and 9302 into 9301; the target is shown by its
            // ISIN from the cache, so 9303 appears as RU000AUC0024.
            _addin.WriteRecords("Info/FintoolConvertation", false,
                new { fintoolid = 9301, id_fintool_alter = 9303, beg_conv_date = "2024-03-04T00:00:00" },
                new { fintoolid = 9302, id_fintool_alter = 9301, beg_conv_date = "2024-03-05T00:00:00" });

            var sheet = Run<SelectObjectsForm>("FintoolConvertation", f => Commands.Codes(_addin, f, "RU000AUC0008", "RU000AUC0016"), "B3");

            // The instrument it converted into is shown by the code type asked for.
            Assert.Equal("Код исходного выпуска|Код выпуска, в который произошла конвертация|Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|beg_conv_date|id_fintool_alter|fintoolid", Row(sheet, 1));
            // After the two codes come the requested code and its detected type ISINCODE, then the
            // date and the raw ids, target before source.
            Assert.Equal("RU000AUC0008|RU000AUC0024|RU000AUC0008|ISINCODE|2024-03-04|9303|9301", Row(sheet, 2));
            Assert.Equal("RU000AUC0016|RU000AUC0008|RU000AUC0016|ISINCODE|2024-03-05|9301|9302", Row(sheet, 3));
        }

        /// <summary>Instruments by their exchange codes, new to the add-in, in a range selected on the sheet itself
        /// (the reference box shows it without the sheet's name).</summary>
        [Fact]
        public void FintoolConvertationListsTheConversionsOfExchangeCodesInARangeOfTheSheet()
        {
            // Replaces the cache with two bonds known only by their MOEX codes, so the codes typed
            // on the sheet resolve as MOEX_CODE.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9311, moex_code = "AUCX1", fintooltype = "Корпоративная облигация", nickname = "Аукцион X1" },
                new { fintoolid = 9312, moex_code = "AUCX2", fintooltype = "Корпоративная облигация", nickname = "Аукцион X2" });
            _addin.WriteRecords("Info/FintoolConvertation", false,
                new { fintoolid = 9311, id_fintool_alter = 9312, beg_conv_date = "2024-03-04T00:00:00" },
                new { fintoolid = 9312, id_fintool_alter = 9311, beg_conv_date = "2024-03-05T00:00:00" });

            // The cells are set before the address is typed, so the range already holds both codes
            // when the form reads it.
            var sheet = Run<SelectObjectsForm>("FintoolConvertation", f =>
            {
                _addin.Host.SetCell("A1", "AUCX1");
                _addin.Host.SetCell("A2", "AUCX2");
                // Inside refAddress the address goes into its last TextBox, written as a bare
                // range with no sheet name.
                Commands.All(f.Controls.Find("refAddress", true)[0]).OfType<TextBox>().Last().Text = "$A$1:$A$2";
            }, "B3");

            // The detected type is MOEX_CODE here, where the earlier test got ISINCODE from the
            // same command.
            Assert.Equal("AUCX1|AUCX2|AUCX1|MOEX_CODE|2024-03-04|9312|9311", Row(sheet, 2));
            Assert.Equal("AUCX2|AUCX1|AUCX2|MOEX_CODE|2024-03-05|9311|9312", Row(sheet, 3));
        }

        /// <summary>"Только праздничные дни" (a plain bool of the settings), ticked on the form, leaves the dates only.</summary>
        [Theory]
        [InlineData(false, "event_date|fullname_rus", "2024-01-01|Новый год", "2024-03-08|Международный женский день")]
        [InlineData(true, "event_date", "2024-01-01", "2024-03-08")]
        public void HolidayCalendarListsTheHolidaysOfTheYear(bool onlyBannerDays, params string[] rows)
        {
            // Two country ids share the name "Россия"; the expected sheet still holds each holiday
            // only once.
            _addin.WriteRecords("Dictionary/Countries", false, new { country_id = 262, shortname_rus = "Россия" }, new { country_id = 643, shortname_rus = "Россия" });
            _addin.WriteRecords("Info/Holidays", false,
                new { event_date = "2024-01-01T00:00:00", fullname_rus = "Новый год" },
                new { event_date = "2024-03-08T00:00:00", fullname_rus = "Международный женский день" });

            var sheet = Run<HolidaySettingsForm>("HolidayCalendar", f =>
            {
                // The year is typed into the first TextBox found within YearAddress.
                Commands.All(f.Controls.Find("YearAddress", true)[0]).OfType<TextBox>().First().Text = "2024";
                // Single asserts that the OnlyBannerDays control holds exactly one CheckBox.
                Commands.All(f.Controls.Find("OnlyBannerDays", true)[0]).OfType<CheckBox>().Single().Checked = onlyBannerDays;
                Commands.Fields(_addin, f);
            }, "A3");

            // Row 1 is the header and rows 2 and 3 are the two holidays; ticking the box removes
            // the fullname_rus column from all three.
            Assert.Equal(rows, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        [Fact]
        public void CashFlowCalendarListsTheCashFlows()
        {
            // Written with 9302 first; the expected rows put 9301 first, the order in which the
            // codes are requested.
            _addin.WriteRecords("Bond/CashFlowCalendar", false,
                new { FintoolId = 9302, EventDate = "2024-03-05T00:00:00" },
                new { FintoolId = 9301, EventDate = "2024-03-04T00:00:00" });

            var sheet = Run<UniversalNonmodalForm>("CashFlowCalendar", f => Commands.Codes(_addin, f, "RU000AUC0008", "RU000AUC0016"), "A3");

            Assert.Equal(new[] { "Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|FintoolId|EventDate", "RU000AUC0008|ISINCODE|9301|2024-03-04", "RU000AUC0016|ISINCODE|9302|2024-03-05" },
                new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        [Fact]
        public void DfaCalendarListsTheEventsOfTheDigitalAssets()
        {
            // The DFA instruments that the registration codes DFA-1 and DFA-2 resolve to.
            _addin.WriteRecords("Dfa/common-data", false,
                new { Fintoolid = 9401, Isin = "RU000ADFA012", RegCode = "DFA-1", ShortNameRus = "ЦФА 1" },
                new { Fintoolid = 9402, Isin = "RU000ADFA020", RegCode = "DFA-2", ShortNameRus = "ЦФА 2" });
            // The calendar lists 9402 before 9401, yet the expected rows follow the requested
            // codes.
            _addin.WriteRecords("Dfa/calendar", true, new { TimetableFields = new[] { new { Fintoolid = 9402 }, new { Fintoolid = 9401 } } });
            // Clears the DFA instruments cache so the command reads the common data written just
            // above.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "DfaInstrumentsCache");

            var sheet = Run<UniversalNonmodalForm>("DfaCalendar", f =>
            {
                // Requested by registration code, so each row's detected type is REGCODE.
                Commands.Codes(_addin, f, "DFA-1", "DFA-2");
                Commands.Fields(_addin, f);
            }, "D3");
            // Cleared again after the run, so these two instruments stay out of the cache for the
            // other tests.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "DfaInstrumentsCache");

            // In the order of the codes asked for.
            Assert.Equal(new[] { "Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|Fintoolid", "DFA-1|REGCODE|9401", "DFA-2|REGCODE|9402" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        /// <summary>Actions for all objects unless "Действия для" (a plain enum of the settings) is chosen on the form.</summary>
        [Theory]
        [InlineData(null, "2024-03-05|9901|AA(RU)", "2024-03-04|9301|AAA(RU)")]
        [InlineData("Инструменты", "2024-03-04|9301|AAA(RU)")]
        public void RatingActionsListsTheActionsOfThePeriod(string actionsFor, params string[] rows)
        {
            _addin.WriteRecords("Info/ListOrgRoles", false, new { id = 1, code = "EMI", shortname_rus = "Эмитент" });
            // One action on an instrument (fintoolid 9301) and one on a company (fininstid 9901);
            // only the first passes the "Инструменты" choice.
            _addin.WriteRecords("Rating/RatingsHistory", false,
                new { dt = "2024-03-04T00:00:00", fintoolid = 9301, code_name = "AAA(RU)" },
                new { dt = "2024-03-05T00:00:00", fininstid = 9901, code_name = "AA(RU)" });

            // The header is row 2 and the data start in row 3, so the last row is rows.Length + 2:
            // A4 with two actions, A3 with one.
            var sheet = Run<RatingActionsSettingsForm>("RatingActions", f =>
            {
                Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5));
                var combo = Commands.All(f.Controls.Find("RatingObjType", true)[0]).OfType<ComboBox>().Single();
                // With null the combo keeps its default choice, which the first case shows covers
                // both instruments and companies.
                if (actionsFor != null)
                    combo.SelectedItem = combo.Items.Cast<object>().First(i => i.ToString() == actionsFor);
                Commands.Fields(_addin, f);
            }, "A" + (rows.Length + 2));

            // The actions (by default instruments' and companies'), the newest first, under a row of the fields' groups.
            Assert.Equal(new[] { "Дата рейтингового действия|Идентификатор инструмента|Идентификатор компании|Код рейтинга" }.Concat(rows).Concat(new[] { "" }).Take(3),
                new[] { 2, 3, 4 }.Select(r => Row(sheet, r)));
            // Row 1 holds each field's group name above the header row.
            Assert.Equal("Рейтинговое действие|Объект рейтинга|Рейтинговое действие", Row(sheet, 1));
        }

        [Fact]
        public void CorporateActionsPagesThroughTheActions()
        {
            // Two DVCA actions on consecutive days within the period.
            _addin.WriteRecords("CorporateAction/Actions", false,
                new { act_code = "DVCA", Act_date = "2024-03-04T00:00:00" },
                new { act_code = "DVCA", Act_date = "2024-03-05T00:00:00" });

            var sheet = Run<CorporateActionsSettingsForm>("CorporateActions", f =>
            {
                // The code goes only into the oreInstruments control; its refusal message shows
                // the form also takes companies.
                Commands.Codes(_addin, f.Controls.Find("oreInstruments", true)[0], "RU000AUC0008");
                Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5));
            }, "A3");

            // The newest first by the date field (Дата КД by default); the kinds' names come from the kinds' dictionary.
            Assert.Equal(new[] { "Код КД|Дата КД|Тип КД", "DVCA|2024-03-05|Выплата дивидендов", "DVCA|2024-03-04|Выплата дивидендов" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
        }

        /// <summary>
        /// The bond and share calendar commands open the same form and are fed the same calendar
        /// records.
        /// </summary>
        [Theory]
        [InlineData("ShowBondCalendarSettings")]
        [InlineData("ShowShareCalendarSettings")]
        public void CalendarsListTheEventsOfTheInstruments(string command)
        {
            // One object with the TimeTableFields list: a coupon of 30.5 for 9301 and a maturity
            // of 1000 for 9302.
            _addin.WriteRecords("Info/Calendar", true, new
            {
                TimeTableFields = new[]
                {
                    new { FinToolID = 9301, EventDate = "2024-03-04T00:00:00", EventType = "CPN", Pay1Bond = 30.5m },
                    new { FinToolID = 9302, EventDate = "2024-03-05T00:00:00", EventType = "MTY", Pay1Bond = 1000m },
                },
            });

            // Filled inside the filler while the form is open and checked after the run.
            string[] tabs = null;
            var sheet = Run<CalendarsSettingsForm>(command, f =>
            {
                tabs = Commands.All(f).OfType<TabPage>().Select(t => t.Text).ToArray();
                Commands.Codes(_addin, f, "RU000AUC0008", "RU000AUC0016");
                Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5));
                Commands.Fields(_addin, f);
            }, "A3");

            // The header mixes raw names such as RequestedCode with a Russian one, Идентификатор;
            // each data row follows the requested codes.
            Assert.Equal(new[] { "RequestedCode|RequestedType|RequestedCodeError|Идентификатор|FinToolID|EventType|EventDate|Pay1Bond",
                "RU000AUC0008|ISINCODE|9301|CPN|2024-03-04|30.5", "RU000AUC0016|ISINCODE|9302|MTY|2024-03-05|1000" }, new[] { 1, 2, 3 }.Select(r => Row(sheet, r)));
            // The tabs are named by what they hold.
            Assert.Equal(new[] { "Параметры", "Инструменты", "Поля", "Вывод" }, tabs);
        }

        /// <summary>The settings form stays open with its message: no instrument, a reversed period.</summary>
        [Theory]
        [InlineData("CashFlowCalendar", false, "Календарь денежных потоков: Некорректное значение в настройке \"Инструменты\". Не задано ни одно значение")]
        [InlineData("FintoolConvertation", false, "Конвертация инструментов: Не выбран ни один инструмент")]
        [InlineData("CorporateActions", false, "Корпоративные действия: В списке инструментов или компаний должен быть хотя бы один элемент")]
        [InlineData("BondAuctionData", true, "Данные аукционов облигаций: Задан некорректный промежуток времени")]
        [InlineData("RatingActions", true, "Рейтинговые действия: Задан некорректный промежуток времени")]
        public void SettingsFormsRefuseMissingCodesOrAReversedPeriod(string command, bool reversedPeriod, string message)
            => Assert.Equal(new[] { message }, Commands.Refused(_addin, command, reversedPeriod));

        /// <summary>
        /// Passes the sheet to Commands.Row, which gives one sheet row as a "|"-joined string.
        /// </summary>
        private static string Row(Dictionary<string, object> sheet, int row) => Commands.Row(sheet, row);

        /// <summary>
        /// Binds the shared helper to this fixture; TForm is the settings form type that the filler
        /// expects.
        /// </summary>
        private Dictionary<string, object> Run<TForm>(string command, Action<TForm> fill, string lastCell) where TForm : Form
            => Commands.Run(_addin, command, fill, lastCell);
    }
}
