/*
 * Runs the add-in's exchange-results ribbon commands end to end through the shared AddinFixture
 * and checks the tables they write. Each test seeds fake service responses with WriteRecords and
 * sometimes clears an add-in cache so those records are read afresh. It then starts a command,
 * fills its settings form through a callback and reads back the sheet's cells. The Commands helper
 * class holds these user-level steps. Run opens a new workbook, starts the command, submits the
 * form and waits until an expected last cell is present. Row flattens one sheet row into a
 * pipe-joined string that the assertions compare, and any failure carries the tail of the add-in's
 * log and a description of the open forms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>The ribbon commands of the exchange results menu (Commands/ExchangeResultsHandler).</summary>
    [Collection(AddinFixture.Collection)]
    public class ExchangeCommandsTests
    {
        /// <summary>
        /// xUnit shares one collection fixture across the collection's tests, so records, caches
        /// and privileges a test leaves behind can be seen by later tests; this is why several
        /// tests clear caches before and after they run.
        /// </summary>
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds the class afresh for each test, so this setup runs before every test: it
        /// grants the service routes the commands here post to and seeds the records that most
        /// tests rely on.
        /// </summary>
        public ExchangeCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            addin.GrantPrivilege("POST /Info/BaseFuturesList", "POST /Moex/derivatives-uderlying-assets", "POST /Bond/g-curve-ofz", "POST /Moex/Boards",
                "POST /Moex/Futures", "POST /Moex/Options", "POST /Moex/Securities", "POST /Moex/History", "POST /Archive/History",
                "POST /Archive/EndOfDayOnExchanges", "POST /Archive/MultiHistory", "POST /RuPrice/History", "POST /Info/Instruments");
            // The caches that commands take are built from the underlying assets.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // One engine, one market and one board group holding two boards, TQCB and TQOB.
            // MoexBoards flattens this tree into one row per board, and the MoexHistory board test
            // expects these two boards in its list.
            addin.WriteRecords("Moex/Boards", true, new
            {
                engines = new[] { new { id = 1, name = "stock", title = "Фондовый рынок", markets = new[] { new { id = 2, name = "bonds", title = "Облигации",
                    boardGroups = new[] { new { id = 3, name = "stock_bonds", title = "Т+", boards = new[] { new { id = 4, boardId = "TQCB", title = "Т+ облигации" }, new { id = 5, boardId = "TQOB", title = "Т+ ОФЗ" } } } } } } } },
            });
        }

        [Fact]
        public void DerivativeBaseAssetsListsTheUnderlyingAssets()
        {
            // The second record has no fut_min_exp_date, so its row ends after three cells,
            // because Row joins only the cells that exist.
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false,
                new { bcontract_fintoolid = 11, basset_code = "Si", bcontract_ticker = "USD/RUB", fut_min_exp_date = "2024-03-15T00:00:00" },
                new { bcontract_fintoolid = 12, basset_code = "BR", bcontract_ticker = "BRENT" });
            // The add-in keeps the assets it read at start in memory, as the user's macro clears them.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

            // Run without a form type passes form = false, so no settings form is submitted. A3 is
            // the first cell of the second data row under the header.
            var sheet = Run("DerivativeBaseAssets", "A3");

            // Only the first four header cells are compared; the header may hold further columns.
            Assert.Equal("bcontract_fintoolid|basset_code|bcontract_ticker|fut_min_exp_date", Row(sheet, 1, 4));
            // The date is written without its time part, as Host.Format renders a midnight
            // timestamp as a date.
            Assert.Equal("11|Si|USD/RUB|2024-03-15", Row(sheet, 2));
            Assert.Equal("12|BR|BRENT", Row(sheet, 3));
        }

        [Fact]
        public void BaseFuturesListListsTheBaseFutures()
        {
            // The records list short_name before StatParamsStartDate, yet the sheet writes them
            // the other way round, so the column order comes from the command's header and not
            // from the order of the record's fields.
            _addin.WriteRecords("Info/BaseFuturesList", false,
                new { SecId = "SiH4", PrimaryIsin = "RU000A0ZZ1", Type = "F", short_name = "Si-3.24", bcontract_fintool = 11, StatParamsStartDate = "2024-01-10T00:00:00" },
                new { SecId = "BRH4", PrimaryIsin = "RU000A0ZZ2", Type = "F", short_name = "BR-3.24", bcontract_fintool = 12, StatParamsStartDate = "2024-01-11T00:00:00" });

            // Plain command with no settings form, so the add-in writes the list straight to the
            // new sheet.
            var sheet = Run("BaseFuturesList", "A3");

            // StatParamFuturesId has no value in either record, so each data row below has six
            // cells against seven headers.
            Assert.Equal("SecId|PrimaryIsin|StatParamFuturesId|Type|StatParamsStartDate|short_name|bcontract_fintool", Row(sheet, 1));
            Assert.Equal("SiH4|RU000A0ZZ1|F|2024-01-10|Si-3.24|11", Row(sheet, 2));
            Assert.Equal("BRH4|RU000A0ZZ2|F|2024-01-11|BR-3.24|12", Row(sheet, 3));
        }

        [Fact]
        public void RuPriceSecuritiesListsTheCachedSecuritiesNewestVersionFirst()
        {
            // The record with version 2 is written last but is expected first, which checks that
            // the sort goes by version and not by input order.
            _addin.WriteRecords("RuPrice/Securities", false,
                new { fintoolid = 501, id_iss = 9501, shortname_rus = "ОФЗ 26207", isin = "RU000A0JS3W6", nrd_code = "SU26207RMFS9", regcode = "26207RMFS", version = 1 },
                new { fintoolid = 502, id_iss = 9502, shortname_rus = "ОФЗ 26212", isin = "RU000A0JTK38", nrd_code = "SU26212RMFS9", regcode = "26212RMFS", version = 2 });
            // The cache is loaded once; cleared, the command loads it again.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "RuPriceSecuritiesCache");

            // The cache is cleared again afterwards so that a later test reading
            // RuPrice/Securities loads its own records instead of these.
            var sheet = Run("RuPriceSecurities", "A3");
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "RuPriceSecuritiesCache");

            Assert.Equal("isincode|nrdcode|id_iss|shortname_rus|regcode|fintoolid|version", Row(sheet, 1));
            // Version 2 (fintoolid 502) comes before version 1 (fintoolid 501).
            Assert.Equal("RU000A0JTK38|SU26212RMFS9|9502|ОФЗ 26212|26212RMFS|502|2", Row(sheet, 2));
            Assert.Equal("RU000A0JS3W6|SU26207RMFS9|9501|ОФЗ 26207|26207RMFS|501|1", Row(sheet, 3));
        }

        [Fact]
        public void MoexBoardsListsTheBoardsOfTheSupportedMarkets()
        {
            // A null fill submits the settings form exactly as it opens. Each board row repeats
            // its group, market and engine codes and titles from the tree seeded in the
            // constructor.
            var sheet = Run<GenericFieldsFormNonModal>("MoexBoards", null, "A3");

            Assert.Equal("Код режима торгов|Наименование режима торгов|Код группы режимов|Наименование группы режимов|Код рынка|Наименование рынка|Код торговой системы|Наименование торговой системы", Row(sheet, 1));
            Assert.Equal("TQCB|Т+ облигации|stock_bonds|Т+|bonds|Облигации|stock|Фондовый рынок", Row(sheet, 2));
            Assert.Equal("TQOB|Т+ ОФЗ|stock_bonds|Т+|bonds|Облигации|stock|Фондовый рынок", Row(sheet, 3));
        }

        [Fact]
        public void KBDParamsCopiesTheLastCurveToHolidays()
        {
            // 2024-03-09 is a holiday with no curve record of its own.
            _addin.WriteRecords("Info/Holidays", false, new { event_date = "2024-03-09T00:00:00", fullname_rus = "Суббота" });
            // Curves exist only for the 7th and the 8th.
            _addin.WriteRecords("Bond/g-curve-ofz", true,
                new { date = "2024-03-07T23:59:59", dt = "2024-03-07T00:00:00", beta0val = 1.1m, tauval = 2.1m },
                new { date = "2024-03-08T23:59:59", dt = "2024-03-08T00:00:00", beta0val = 1.2m, tauval = 2.2m });

            // The period runs from the 7th to the 9th, so three rows are expected and A4 marks the
            // last one. Tracing the rows gives 1.1/2.1 for the 7th and 1.2/2.2 for the 8th; the
            // 9th has no record and repeats the 8th's 1.2/2.2, stamped with its own 23:59:59 time.
            var sheet = Run<SelectPeriodForm>("KBDParams", f => Period(f, new DateTime(2024, 3, 7), new DateTime(2024, 3, 9)), "A4");

            // The curve of a day is asked for at its end; the holiday gets the day before's curve.
            Assert.Equal(new[] { "2024-03-07 23:59:59|1.1|2.1", "2024-03-08 23:59:59|1.2|2.2", "2024-03-09 23:59:59|1.2|2.2" }, new[] { 2, 3, 4 }.Select(r => Row(sheet, r)));
        }

        [Fact]
        public void MoexFuturesPagesThroughTheFuturesById()
        {
            // Written as id 702 then 701 and expected as 701 then 702, which checks the ascending
            // sort by id_iss.
            _addin.WriteRecords("Moex/Futures", false,
                new { id_iss = 702, secid = "BRH4", short_name = "BR-3.24", expiration_date = "2024-03-01T00:00:00", cfi_name = "Фьючерс" },
                new { id_iss = 701, secid = "SiH4", short_name = "Si-3.24", expiration_date = "2024-03-21T00:00:00", cfi_name = "Фьючерс" });

            // C3 is the last cell because ba_currency and ba_trade_currency, the first two
            // columns, are empty in these records, so each data row starts in column C.
            var sheet = Run<GenericFieldsFormNonModal>("MoexFutures", null, "C3");

            Assert.Equal("ba_currency|ba_trade_currency|id_iss|expiration_date|secid|secid_full|short_name|cfi_name", Row(sheet, 1));
            // The row has five cells against eight headers: the two currency columns and
            // secid_full are empty, so Row skips them.
            Assert.Equal("701|2024-03-21|SiH4|Si-3.24|Фьючерс", Row(sheet, 2));
            Assert.Equal("702|2024-03-01|BRH4|BR-3.24|Фьючерс", Row(sheet, 3));
        }

        [Fact]
        public void MoexOptionsPagesThroughTheOptionsPutsFirstAndRefreshReloadsThem()
        {
            // Every expiry and trade date of the options is set to today's date.
            var today = DateTime.Today.ToString("yyyy-MM-ddT00:00:00");
            // The secid is built as "Si" + strike + the first letter of the type; for example,
            // Option(2, "Put", 90000) gives "Si90000P".
            object Option(int id, string type, int strike) => new { id_options = id, secid = "Si" + strike + type[0], underlying_symbol = "SiH4", option_type = type,
                strike_price = strike, start_option_exp = today, end_option_exp = today, end_trade = today };
            _addin.WriteRecords("Moex/Options", false, Option(1, "Call", 90000), Option(2, "Put", 90000));

            // The settings form is submitted as it opens; A3 covers two option rows.
            var sheet = Run<GenericFieldsFormNonModal>("MoexOptions", null, "A3");

            Assert.Equal("strike_price|secid|end_option_exp|id_options|secid_full|underlying_symbol|option_type|start_option_exp|end_trade|full_name", Row(sheet, 1));
            // Column B holds secid. Two options with the same strike come out with the put before
            // the call, although the call was written first.
            Assert.Equal(new object[] { "Si90000P", "Si90000C" }, new[] { sheet["B2"], sheet["B3"] });

            // A third option, a call at 85000, is added behind the add-in's back to check that a
            // refresh asks the service again instead of reusing the earlier result.
            _addin.WriteRecords("Moex/Options", false, Option(1, "Call", 90000), Option(2, "Put", 90000), Option(3, "Call", 85000));
            // RefreshCurrent reloads the current sheet's table; B4 only appears once the third
            // option has been written.
            _addin.RunCommand("RefreshCurrent");
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().ContainsKey("B4")));
            sheet = _addin.Sheet();
            // The put still leads, then the calls follow with 85000 before 90000.
            Assert.Equal(new object[] { "Si90000P", "Si85000C", "Si90000C" }, new[] { sheet["B2"], sheet["B3"], sheet["B4"] });
        }

        [Fact]
        public void MoexSecuritiesPagesThroughTheSecuritiesById()
        {
            // Written with id_iss 802 first; the expected rows are ascending by id_iss.
            _addin.WriteRecords("Moex/Securities", false,
                new { id_iss = 802, secid = "SU26212RMFS9", boardid = "TQOB", fintoolid = 502, cfi_name = "ОФЗ" },
                new { id_iss = 801, secid = "SU26207RMFS9", boardid = "TQOB", fintoolid = 501, cfi_name = "ОФЗ" });

            // The settings form is submitted unchanged, and A3 is the first cell of the second
            // data row.
            var sheet = Run<GenericFieldsFormNonModal>("MoexSecurities", null, "A3");

            Assert.Equal("id_iss|boardid|cfi_name|fintoolid|secid|isin|reg_code|short_name", Row(sheet, 1));
            // isin, reg_code and short_name are absent from the records, so five of the eight
            // headed cells are filled.
            Assert.Equal("801|TQOB|ОФЗ|501|SU26207RMFS9", Row(sheet, 2));
            Assert.Equal("802|TQOB|ОФЗ|502|SU26212RMFS9", Row(sheet, 3));
            // The window of the running loads goes once the last has ended.
            Assert.False(_addin.OnExcelThread(() => Application.OpenForms.OfType<RennoTra.UI.PagingListForm>().Any(f => f.Visible)));
        }

        /// <summary>The markets tab shows its link to the exchanges list under the boards tree, where a click on it lands.</summary>
        [Fact]
        public void MoexSecuritiesShowsTheExchangesLinkUnderTheBoardsTree()
        {
            // The command is started directly without Run, so its settings form stays open for
            // inspection and is never submitted.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand("MoexSecurities");
            // The settings form just opened is taken as the last visible one of its type.
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<GenericFieldsFormNonModal>().Last(f => f.Visible));
            try
            {
                // Left and Top are relative to the link's parent, so the middle point is in the
                // parent's coordinates. If that point falls outside the parent's client area, the
                // link is clipped and "off the tab" is returned. Otherwise GetChildAtPoint names
                // the topmost child at that point, which would be another control if one covered
                // the link.
                var hit = _addin.OnExcelThread(() =>
                {
                    ((TabControl)form.Controls.Find("tabControl1", true)[0]).SelectTab("tabMarkets");
                    var link = form.Controls.Find("llExchanges", true)[0];
                    var middle = new System.Drawing.Point(link.Left + link.Width / 2, link.Top + link.Height / 2);
                    return link.Parent.ClientRectangle.Contains(middle) ? link.Parent.GetChildAtPoint(middle)?.Name : "off the tab";
                });

                Assert.Equal("llExchanges", hit);
                // The link opens the exchanges list.
                _addin.GrantPrivilege("POST /Info/ExchangeTree");
                var opened = _addin.OnExcelThread(() =>
                {
                    var link = (LinkLabel)form.Controls.Find("llExchanges", true)[0];
                    // OnLinkClicked is protected, so it is called through reflection with the
                    // link's first Link. This raises LinkClicked the way a mouse click does.
                    typeof(LinkLabel).GetMethod("OnLinkClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                        .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                    // The new form is any visible GenericFieldsFormNonModal other than the
                    // settings form itself.
                    return Application.OpenForms.OfType<GenericFieldsFormNonModal>().Where(f => f.Visible && f != form).ToArray();
                });
                // Exactly one new form must open; it is closed at once so that later tests' Last()
                // lookups find their own forms.
                Assert.Single(opened);
                _addin.OnExcelThread(opened[0].Close);
            }
            finally
            {
                // The settings form is closed even when an assertion fails, as it would otherwise
                // stay open in the shared add-in.
                _addin.OnExcelThread(form.Close);
            }
        }

        [Fact]
        public void ArchiveHistoryListsTheHistoryOfTheInstrument()
        {
            // The instrument and exchange lookups that resolve the ISIN to id_iss 7901.
            Instruments();
            // An empty field list leaves the form's field choice as it opens.
            _addin.WriteRecords("Info/Fields", false);
            // Three days of history; the period below covers only the 4th and the 5th, and two
            // data rows are expected.
            _addin.WriteRecords("Archive/History", false,
                new { time = "2024-03-04T00:00:00", id_iss = 7901, last = 99.5, vol_acc = 3 }, new { time = "2024-03-05T00:00:00", id_iss = 7901, last = 100.5, vol_acc = 7 },
                new { time = "2024-03-06T00:00:00", id_iss = 7901, last = 101.5, vol_acc = 9 });

            // The fill callback puts the ISIN in A1 and its address into the Instrument reference
            // box, picks the period, and waits for the background field list before the form is
            // submitted.
            var sheet = Run<UniversalNonmodalForm>("ArchiveHistory", f =>
            {
                Commands.Cells(_addin, f.Controls.Find("Instrument", true)[0], "A", "RU000AHIS017");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5));
                Commands.Fields(_addin, f);
            }, "B3");

            // Ten headers, but each data row has six cells: the error column, bid, ask and
            // avge_prce are empty.
            Assert.Equal("Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|time|id_iss|bid|ask|last|avge_prce|vol_acc", Row(sheet, 1));
            // The newest first, as the settings sort by default; the service keeps the days of the period.
            Assert.Equal("RU000AHIS017|ISINCODE|2024-03-05|7901|100.5|7", Row(sheet, 2));
            Assert.Equal("RU000AHIS017|ISINCODE|2024-03-04|7901|99.5|3", Row(sheet, 3));
        }

        [Fact]
        public void EndOfDayOnExchangesListsTheResultsOfTheInstruments()
        {
            // Seeds the two instruments, 7901 and 7902, that the two ISINs resolve to.
            Instruments();
            // No holidays, so both days of the period count as trading days.
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Archive/EndOfDayOnExchanges", false,
                new { id = 7901, fintoolId = 7911, tradeSite = "MOEX", time = "2024-03-05T00:00:00" },
                new { id = 7902, fintoolId = 7912, tradeSite = "MOEX", time = "2024-03-05T00:00:00" });

            // Codes types both ISINs into A1:A2; the result rows follow that order.
            var sheet = Run<EndOfDayOnExchangeSettingsForm>("EndOfDayOnExchanges", f =>
            {
                Commands.Codes(_addin, f, "RU000AHIS017", "RU000AHIS025");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5));
            }, "B3");

            Assert.Equal("Запрошенный код|Тип запрошенного кода|Ошибка при запросе кода|tradeSite|time|id", Row(sheet, 1));
            Assert.Equal("RU000AHIS017|ISINCODE|MOEX|2024-03-05|7901", Row(sheet, 2));
            Assert.Equal("RU000AHIS025|ISINCODE|MOEX|2024-03-05|7902", Row(sheet, 3));
        }

        [Fact]
        public void MultiHistoryWritesTheInstrumentsSideBySide()
        {
            // Maps each ISIN to its fintoolid for the multi-history request.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7911, isincode = "RU000AHIS017", fintooltype = "Корпоративная облигация", nickname = "История 1" },
                new { fintoolid = 7912, isincode = "RU000AHIS025", fintooltype = "Корпоративная облигация", nickname = "История 2" });
            // Fresh market-data fields that include LAST, with the in-memory copy dropped so the
            // form reads them.
            Commands.MarketDataFields(_addin);
            // The first instrument has prices on the 4th and the 5th, the second only on the 5th.
            _addin.WriteRecords("Archive/MultiHistory", false,
                new { Id = "RU000AHIS017", IdIss = 7901, SecCode = "HIS1", History = new[] { new { time = "2024-03-04T00:00:00", last = 99.5, fintoolId = 7911 }, new { time = "2024-03-05T00:00:00", last = 100.5, fintoolId = 7911 } } },
                new { Id = "RU000AHIS025", IdIss = 7902, SecCode = "HIS2", History = new[] { new { time = "2024-03-05T00:00:00", last = 101.5, fintoolId = 7912 } } });

            // C4 is the second instrument's value on the 5th, the last cell of the four expected
            // rows (codes, field names and two times).
            var sheet = Run<MultiHistorySettingsFormEx>("MultiHistory", f =>
            {
                Commands.Codes(_addin, f, "RU000AHIS017", "RU000AHIS025");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5));
                Commands.Fields(_addin, f);
            }, "C4");

            // The form's fields as they open (the last price): a column per instrument, a row per time of any instrument;
            // an instrument without that time leaves its cell empty.
            Assert.Equal("TIME|RU000AHIS017|RU000AHIS025", Row(sheet, 1));
            Assert.Equal("Последняя цена|Последняя цена", Row(sheet, 2));
            // The second instrument has no price on the 4th, so its cell is empty and Row joins
            // just two cells.
            Assert.Equal("2024-03-04|99.5", Row(sheet, 3));
            Assert.Equal("2024-03-05|100.5|101.5", Row(sheet, 4));
        }

        [Fact]
        public void RuPricePricesListsThePricesOfTheInstruments()
        {
            _addin.WriteRecords("RuPrice/Securities", false,
                new { fintoolid = 501, id_iss = 9501, shortname_rus = "ОФЗ 26207", isin = "RU000A0JS3W6", nrd_code = "SU26207RMFS9", regcode = "26207RMFS", version = 1 },
                new { fintoolid = 502, id_iss = 9502, shortname_rus = "ОФЗ 26212", isin = "RU000A0JTK38", nrd_code = "SU26212RMFS9", regcode = "26212RMFS", version = 2 });
            // The ISIN-to-fintoolid lookup the prices form uses for the two codes.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 501, isincode = "RU000A0JS3W6", fintooltype = "Государственная облигация", nickname = "ОФЗ 26207" },
                new { fintoolid = 502, isincode = "RU000A0JTK38", fintooltype = "Государственная облигация", nickname = "ОФЗ 26212" });
            // One column group holding the two history columns below.
            _addin.WriteRecords("RuPrice/HistoryColumnGroups", false, new { id = 1, codename = "PRICE", shortname_rus = "Цены", sort_order = 1 });
            // CALCDATE and FINTOOLID become the sheet's two headers, in sort_order.
            _addin.WriteRecords("RuPrice/HistoryColumns", false,
                new { id = 1, id_group = 1, codename = "CALCDATE", shortname_rus = "Дата", sort_order = 1 },
                new { id = 2, id_group = 1, codename = "FINTOOLID", shortname_rus = "Инструмент", sort_order = 2 });
            _addin.WriteRecords("RuPrice/History", false,
                new { fintoolid = 501, calcdate = "2024-03-04T00:00:00", price = 95.5 },
                new { fintoolid = 502, calcdate = "2024-03-04T00:00:00", price = 97.5 });
            // The cache is cleared before the run so these RuPrice securities are read, and
            // cleared after it so later tests don't see them.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "RuPriceSecuritiesCache");

            // The period is the single day 2024-03-04, so one price row per instrument is
            // expected, ending at B3.
            var sheet = Run<FinancialInstrumentsPricesForm>("RU_PricePrices", f =>
            {
                Commands.Codes(_addin, f, "RU000A0JS3W6", "RU000A0JTK38");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 4));
                Commands.Fields(_addin, f);
            }, "B3");
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "RuPriceSecuritiesCache");

            Assert.Equal("Дата|Инструмент", Row(sheet, 1));
            // Column B is FINTOOLID; its cells come back as the doubles 501.0 and 502.0, in code
            // order.
            Assert.Equal(new object[] { 501.0, 502.0 }, new[] { "B2", "B3" }.Select(c => sheet[c]));
        }

        [Fact]
        public void MoexHistoryListsTheDayTotalsOfTheInstrument()
        {
            // The bond market's three history columns and empty index, holiday and futures lists.
            MoexHistoryColumns();
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7911, isincode = "RU000AHIS017", fintooltype = "Корпоративная облигация", nickname = "История 1" },
                new { fintoolid = 7912, isincode = "RU000AHIS025", fintooltype = "Корпоративная облигация", nickname = "История 2" });
            // The instruments' exchange codes (classification 82) in the period.
            _addin.WriteRecords("Info/FintoolClassification", false, new { fintoolid = 7911, id_code = 82, code = "HIS1", from_date = "2020-01-01T00:00:00" },
                new { fintoolid = 7912, id_code = 82, code = "HIS2", from_date = "2020-01-01T00:00:00" });
            // close is session × 100.5, so session 3 gives 301.5 and session 1 gives 100.5; only
            // 301.5 can appear in the expected rows.
            object Day(string code, string date, int session) => new { secid = code, engine = "stock", market = "bonds", tradedate = date, tradingsession = session, close = session * 100.5 };
            // HIS1 on the 5th has both a session 1 and a session 3 record; only the session 3
            // record should be written.
            _addin.WriteRecords("Moex/History", false, Day("HIS1", "2024-03-04T00:00:00", 3), Day("HIS2", "2024-03-04T00:00:00", 3),
                Day("HIS1", "2024-03-05T00:00:00", 1), Day("HIS1", "2024-03-05T00:00:00", 3));

            // Engine, market and codes each go into their own column (H, I, J) and into the
            // matching reference box; B4 is the last of three data rows.
            var sheet = Run<MoexHistorySettingsForm>("MoexHistory", f =>
            {
                Commands.Cells(_addin, f.Controls.Find("refEngine", true)[0], "H", "stock");
                Commands.Cells(_addin, f.Controls.Find("refMarket", true)[0], "I", "bonds");
                Commands.Cells(_addin, f.Controls.Find("refAddress", true)[0], "J", "HIS1", "HIS2");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 5));
            }, "B4");

            // The day's totals (session 3), as the settings ask by default.
            Assert.Equal(new[] { "Дата|Код|Закрытие", "2024-03-04|HIS1|301.5", "2024-03-04|HIS2|301.5", "2024-03-05|HIS1|301.5" }, new[] { 1, 2, 3, 4 }.Select(r => Row(sheet, r, 3)));
            // No fifth row, so the session 1 record of the 5th was left out.
            Assert.False(sheet.ContainsKey("A5"));
        }

        /// <summary>A board that the user checked stays in the request while the filter text hides it.</summary>
        [Fact]
        public void MoexHistoryKeepsTheCheckedBoardThatTheFilterHides()
        {
            // The same columns as the previous test; HIS1 is the only instrument here.
            MoexHistoryColumns();
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7911, isincode = "RU000AHIS017", fintooltype = "Корпоративная облигация", nickname = "История 1" });
            _addin.WriteRecords("Info/FintoolClassification", false, new { fintoolid = 7911, id_code = 82, code = "HIS1", from_date = "2020-01-01T00:00:00" });
            // One day of HIS1 on each of the two boards, told apart by their closes: TQCB 301.5
            // and TQOB 402.5.
            object Day(string board, double close) => new { secid = "HIS1", boardid = board, engine = "stock", market = "bonds", tradedate = "2024-03-04T00:00:00", tradingsession = 3, close };
            _addin.WriteRecords("Moex/History", false, Day("TQCB", 301.5), Day("TQOB", 402.5));
            // The columns another test read stay in memory.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

            // B2 is the only data row expected: a single board, one day, one code.
            var sheet = Run<MoexHistorySettingsForm>("MoexHistory", f =>
            {
                Commands.Cells(_addin, f.Controls.Find("refEngine", true)[0], "H", "stock");
                Commands.Cells(_addin, f.Controls.Find("refMarket", true)[0], "I", "bonds");
                Commands.Cells(_addin, f.Controls.Find("refAddress", true)[0], "J", "HIS1");
                Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 4));
                // The board list is filled in the background from the two boards seeded in the
                // constructor.
                var boards = (CheckedListBox)f.Controls.Find("listBoards", true)[0];
                // Waits up to 30 seconds for both boards before changing their checks; acting
                // earlier would uncheck an item that isn't loaded yet.
                Assert.True(_addin.Host.WaitUntil(() => boards.Items.Count == 2, TimeSpan.FromSeconds(30)));
                // Only TQCB checked, then a filter that shows TQOB alone.
                boards.SetItemChecked(boards.Items.Cast<object>().ToList().FindIndex(b => b.ToString().Contains("TQOB")), false);
                // "TQO" matches only TQOB, so the checked TQCB drops out of view while TQOB, now
                // unchecked, is the one left visible.
                f.Controls.Find("txtFilter", true)[0].Text = "TQO";
                // Waits until the filter has narrowed the list to the single TQOB item.
                Assert.True(_addin.Host.WaitUntil(() => boards.Items.Count == 1, TimeSpan.FromSeconds(30)));
            }, "B2");

            // Only TQCB's 301.5 is written: the hidden checked board is still asked for, and the
            // visible unchecked one is not.
            Assert.Equal(new[] { "Дата|Код|Закрытие", "2024-03-04|HIS1|301.5" }, new[] { 1, 2 }.Select(r => Row(sheet, r, 3)));
            // No third row, so TQOB's 402.5 was not fetched.
            Assert.False(sheet.ContainsKey("A3"));
        }

        /// <summary>The settings form stays open with its message: no instrument, no exchange, a reversed period.</summary>
        [Theory]
        [InlineData("EndOfDayOnExchanges", false, "Итоги торгов на биржах: Не выбран ни один инструмент")]
        [InlineData("ArchiveHistory", false, "История торгов: Некорректное значение в настройке \"Инструмент\". Значение не задано.")]
        [InlineData("MoexHistory", false, "История торгов Московской Биржи: Выберите торговую систему и рынок")]
        [InlineData("KBDParams", true, "КБД параметры: Задан некорректный промежуток времени")]
        public void SettingsFormsRefuseMissingCodesOrAReversedPeriod(string command, bool reversedPeriod, string message)
            => Assert.Equal(new[] { message }, Commands.Refused(_addin, command, reversedPeriod));

        /// <summary>
        /// Two main instruments on TQCB at MOEX, linking each ISIN to its id_iss, fintoolId and
        /// seccode, plus a one-node exchange tree whose root has id_parent 0.
        /// </summary>
        private void Instruments()
        {
            _addin.WriteRecords("Info/Instruments", false,
                new { id = 7901, Id_iss = 7901, fintoolId = 7911, isin = "RU000AHIS017", seccode = "HIS1", board = "TQCB", trade_site = "MOEX", is_main = true },
                new { id = 7902, Id_iss = 7902, fintoolId = 7912, isin = "RU000AHIS025", seccode = "HIS2", board = "TQCB", trade_site = "MOEX", is_main = true });
            _addin.WriteRecords("Info/ExchangeTree", false,
                new { id = 1, id_parent = 0, sort_order = 1, fullname_rus = "Московская биржа" });
        }

        /// <summary>The bond market's history columns (date, code, close) and no indices, holidays or futures.</summary>
        private void MoexHistoryColumns()
        {
            // Columns for engine stock and market bonds only, none of them hidden.
            _addin.WriteRecords("Moex/HistoryColumns", false,
                new { name = "TRADEDATE", title = "Дата торгов", short_title = "Дата", engine = "stock", market = "bonds", is_hidden = 0 },
                new { name = "SECID", title = "Код", short_title = "Код", engine = "stock", market = "bonds", is_hidden = 0 },
                new { name = "CLOSE", title = "Цена закрытия", short_title = "Закрытие", engine = "stock", market = "bonds", is_hidden = 0 });
            // Empty lists, so these lookups find no records while the form loads.
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Moex/Futures", false);
        }

        /// <summary>
        /// The type argument Form only satisfies the generic constraint; with a null fill and form
        /// = false, no form is submitted.
        /// </summary>
        private Dictionary<string, object> Run(string command, string lastCell) => Run<Form>(command, null, lastCell, false);

        private Dictionary<string, object> Run<TForm>(string command, Action<TForm> fill, string lastCell, bool form = true) where TForm : Form
            => Commands.Run(_addin, command, fill, lastCell, form);

        /// <summary>
        /// Row keeps the keys whose part after the leading capitals equals the row number, so "A12"
        /// trims to "12". It orders them by key length, then ordinally, so that single-letter
        /// columns precede double ones: for row 2 the order is A2, C2, AA2. It then takes at most
        /// columns cells and joins their formatted values with "|".
        /// </summary>
        private static string Row(Dictionary<string, object> sheet, int row, int columns = int.MaxValue) => Commands.Row(sheet, row, columns);

        /// <summary>
        /// Sets the first two date pickers found in the form to from and to.
        /// </summary>
        private static void Period(Control form, DateTime from, DateTime to) => Commands.Period(form, from, to);
    }

    /// <summary>What a user does to run a command: a new workbook, the ribbon button, the settings form; and the table it wrote.</summary>
    internal static class Commands
    {
        /// <summary>
        /// The shared core of every table test: it opens the workbook, starts the command, submits
        /// the form when asked, waits for lastCell and returns the whole sheet.
        /// </summary>
        public static Dictionary<string, object> Run<TForm>(AddinFixture addin, string command, Action<TForm> fill, string lastCell, bool form = true) where TForm : Form
        {
            // A new workbook gives the command an empty sheet, so cells left by an earlier test
            // can't satisfy the lastCell wait.
            addin.OnExcelThread(() => addin.Host.Excel.Workbooks.Add());
            try
            {
                addin.RunCommand(command);
                if (form)
                    addin.SubmitForm(fill);
            }
            catch (Exception e)
            {
                // Rethrows with the log tail and the open forms attached, since a failing command
                // usually explains itself in one of them.
                throw new Exception(Log() + Open(), e);
            }
            // The wait's result is ignored; the assertion below checks the same key and reports
            // the sheet's contents when it is missing.
            addin.WaitUntil(() => addin.Sheet().ContainsKey(lastCell));
            var sheet = addin.Sheet();
            Assert.True(sheet.ContainsKey(lastCell), string.Join("\n", sheet.Select(c => c.Key + "=" + c.Value)) + Log() + Open());
            return sheet;
        }

        /// <summary>
        /// Describes each open form by its type, caption, visibility and the values of its private
        /// string fields, followed by the name and text of every control painted LightPink.
        /// </summary>
        private static string Open() => "\nOPEN: " + string.Join("; ", Application.OpenForms.Cast<Form>().ToList().Select(f => f.GetType().Name + " '" + f.Text + "' " + f.Visible + " "
            + string.Join("/", f.GetType().GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Where(x => x.FieldType == typeof(string)).Select(x => x.GetValue(f)))
            + string.Join("/", All(f).Where(c => c.BackColor == System.Drawing.Color.LightPink).Select(c => c.Name + ":" + c.Text))));

        /// <summary>
        /// Reads every file in the RennoTraLog folder under the test's base directory, oldest write
        /// first, and keeps the last 80 lines; the Reverse–Take–Reverse takes those lines from the
        /// end and keeps their order.
        /// </summary>
        private static string Log() => "\n" + string.Join("\n", System.IO.Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "RennoTraLog")
            .OrderBy(System.IO.File.GetLastWriteTime).SelectMany(System.IO.File.ReadAllLines).Reverse().Take(80).Reverse());

        /// <summary>Confirms a command's settings form as it opens (or with a reversed period); the messages shown, the form closed.</summary>
        public static string[] Refused(AddinFixture addin, string command, bool reversedPeriod)
        {
            // Empties the message queue so that only messages shown by this command are returned.
            while (addin.Messages.TryDequeue(out _)) { }
            addin.OnExcelThread(() => addin.Host.Excel.Workbooks.Add());
            addin.RunCommand(command);
            // SubmitForm returns the confirmed form, which is kept so its visibility can be
            // checked afterwards.
            var form = addin.SubmitForm<Form>(f =>
            {
                if (reversedPeriod)
                    Period(f, new DateTime(2024, 3, 5), new DateTime(2024, 3, 1));
            });
            // Waits for the first message to arrive, bounded by the second argument.
            addin.WaitUntil(() => addin.Messages.Count > 0, 5);
            // Visibility is read before the form is closed; the form must still be open after a
            // refused confirmation.
            var open = addin.OnExcelThread(() => form.Visible);
            // Closes the form before asserting so that a failed check doesn't leave it open for
            // later tests.
            addin.OnExcelThread(form.Close);
            Assert.True(open);
            return addin.Messages.ToArray();
        }

        /// <summary>The filled cells of a row, left to right, as Excel shows them.</summary>
        public static string Row(Dictionary<string, object> sheet, int row, int columns = int.MaxValue)
            => string.Join("|", sheet.Where(c => c.Key.TrimStart('A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z') == row.ToString())
                .OrderBy(c => c.Key.Length).ThenBy(c => c.Key, StringComparer.Ordinal).Take(columns).Select(c => Host.Format(c.Value)));

        /// <summary>
        /// Walks the control tree depth-first, yielding each control before its descendants; Period
        /// and Cells rely on this order when they take the first pickers and the last text box.
        /// </summary>
        public static IEnumerable<Control> All(Control control) => control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Picks the period in the form's first two date pickers.</summary>
        public static void Period(Control form, DateTime from, DateTime to)
        {
            // Throws if the form has fewer than two date pickers.
            var pickers = All(form).OfType<DateTimePicker>().ToList();
            foreach (var (picker, date) in new[] { (pickers[0], from), (pickers[1], to) })
            {
                picker.Focus();
                picker.Value = date;
                // Checked is set after Value so that a picker shown with a check box counts as
                // picked.
                picker.Checked = true;
            }
        }

        /// <summary>Types codes into cells from A1 down and the range's address into the reference box of the form's codes list.</summary>
        public static void Codes(AddinFixture addin, Control form, params string[] codes) => Cells(addin, form.Controls.Find("refAddress", true)[0], "A", codes);

        /// <summary>Types values into a column's cells from row 1 down and their range's address into a field's reference box.</summary>
        public static void Cells(AddinFixture addin, Control field, string column, params object[] values)
        {
            // For example, column "J" with two values fills J1 and J2 and puts "<sheet>!$J$1:$J$2"
            // into the field's last text box.
            for (var i = 0; i < values.Length; i++)
                addin.Host.SetCell(column + (i + 1), values[i]);
            // As Excel's reference box shows a selected range: with its sheet.
            All(field).OfType<TextBox>().Last().Text = $"{addin.Host.ActiveSheet.Name}!${column}$1:${column}${values.Length}";
        }

        /// <summary>Waits, as the user does, until the form's fields list shows the fields it loads in the background.</summary>
        /// <summary>The market data fields with the last price, read afresh: the add-in keeps the list it read in memory.</summary>
        public static void MarketDataFields(AddinFixture addin)
        {
            // Two fields in price group 5; LAST is the one the multi-history form opens with, as
            // its test expects.
            addin.WriteRecords("Info/Fields", false, new { id = 1, name = "ARCFIELD", full_name_rus = "Поле архива", visible = 1, activity = 1, id_fields_group = 5, fields_group_name = "Цены" },
                new { id = 3, name = "LAST", full_name_rus = "Последняя цена", visible = 1, activity = 1, id_fields_group = 5, fields_group_name = "Цены" });
            // Drops the field list the add-in already holds, so the records above are read.
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
        }

        /// <summary>
        /// Waits up to 30 seconds until the first list box inside listSelected holds at least one
        /// item, and fails the test if it never does.
        /// </summary>
        public static void Fields(AddinFixture addin, Control form)
            => Assert.True(addin.Host.WaitUntil(() => All(form.Controls.Find("listSelected", true)[0]).OfType<ListBox>().First().Items.Count > 0, TimeSpan.FromSeconds(30)));

        /// <summary>
        /// Lists every cell as key=formatted value, one per line.
        /// </summary>
        public static string Dump(Dictionary<string, object> sheet) => string.Join("\n", sheet.Select(c => c.Key + "=" + Host.Format(c.Value)));
    }
}
