/*
 * Exercises the archive, market and price-centre worksheet functions through the shared add-in
 * fixture. The constructor writes the record sets the instrument and field lookups read and opens
 * an empty sheet. Each test then writes any further records a function reads, calls the function
 * by name and checks its result. Functions that spill a table return only the top-left value, so
 * the tests also read the cells written to the sheet. The theory runs rejected inputs against
 * their expected error values after writing the boards, securities and currency records they need.
 */
using System;
using System.Linq;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The archive and market worksheet functions, called from a cell through the host with the DataHub stand-in's records.</summary>
    [Collection(AddinFixture.Collection)]
    public class ArchiveFunctionsTests
    {
        /// <summary>
        /// Arc1 is tied in the records to fintoolid 7201 and id_iss 7101, and Arc2 to 7202 and
        /// 7102. Tests pass either the ISIN or the numeric id, so both sets of numbers have to stay
        /// in step.
        /// </summary>
        private const string Arc1 = "RU000A0ARC13", Arc2 = "RU000A0ARC21";
        private static readonly DateTime Day = new DateTime(2024, 1, 10), MonthEnd = new DateTime(2024, 1, 31);
        /// <summary>
        /// The period string is ";"-separated KEY=dd.MM.yyyy pairs; the theory shows that an
        /// unknown key such as "FOO=1" gives #VALUE!.
        /// </summary>
        private const string January = "BEGDATE=01.01.2024;ENDDATE=31.01.2024";
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so the constructor's writes and
        /// NewSheet run again before every test on the one fixture the collection shares.
        /// </summary>
        private readonly AddinFixture _addin;

        public ArchiveFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The instrument cache maps each ISIN to its fintoolid and id_iss; lookups by ISIN and
            // by number both go through these two rows.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7201, isincode = Arc1, id_iss = 7101, fintooltype = "Облигация", nickname = "Arc 1" },
                new { fintoolid = 7202, isincode = Arc2, id_iss = 7102, fintooltype = "Акция", nickname = "Arc 2" });
            // ARCHIDDEN has visible = 0, which is why EfirFields lists only ARCFIELD and LAST.
            _addin.WriteRecords("Info/Fields", false,
                new { id = 1, name = "ARCFIELD", full_name_rus = "Поле архива", comment_rus = "Для теста", visible = 1, activity = 1 },
                new { id = 2, name = "ARCHIDDEN", full_name_rus = "Скрытое", comment_rus = "", visible = 0, activity = 1 },
                new { id = 3, name = "LAST", full_name_rus = "Последняя цена", comment_rus = "", visible = 1, activity = 1 });
            // A fresh sheet per test keeps cells spilled by one test from being read by another.
            _addin.NewSheet();
        }

        [Fact]
        public void EfirFieldsListsTheVisibleFields()
        {
            // "name" is the header in A1; the field rows start in row 2.
            Assert.Equal("name", _addin.Call("EfirFields"));
            var sheet = _addin.Sheet();
            // Row 2 carries name, full_name_rus and comment_rus of ARCFIELD, and row 3 begins with
            // LAST.
            Assert.Equal(new object[] { "ARCFIELD", "Поле архива", "Для теста", "LAST" }, new[] { sheet["A2"], sheet["B2"], sheet["C2"], sheet["A3"] });
            // No row 4, so exactly the two visible fields were written.
            Assert.False(sheet.ContainsKey("A4"));
        }

        [Fact]
        public void EfirEndOfDayGivesTheInstrumentsFields()
        {
            EndOfDay();

            // Upper-case names in the ";" list match the lower-case record keys. The short name
            // comes back as the result and the price goes to B1.
            Assert.Equal("Arc one", _addin.Call("EfirEndOfDay", null, Day, "SHORTNAME_RUS;LCURRENTPRICE", null, null, Arc1));
            Assert.Equal(98.7, Number(_addin.Sheet()["B1"]));
            // C1 holds the record's time as a DateTime, although the call asked for only two
            // fields.
            Assert.Equal(new DateTime(2024, 1, 10, 18, 39, 0), _addin.Sheet()["C1"]);
            // Here the instrument is the number 7102.0 (Arc2's id_iss) and the ISIN is null. With
            // false as the last argument the price itself is the result.
            Assert.Equal(270.5, Number(_addin.Call("EfirEndOfDay", 7102.0, Day, "LCURRENTPRICE", null, null, null, null, false)));
        }

        [Fact]
        public void EfirEndOfDayMultiWritesARowPerInstrument()
        {
            EndOfDay();

            // Column writes both ISINs into a cell range and passes that range. One row is written
            // per ISIN, in the range's order.
            Assert.Equal("Arc one", _addin.Call("EfirEndOfDayMulti", _addin.Column("K1", Arc1, Arc2), Day, new object[] { "shortname_rus", "lcurrentprice" },
                null, null, null, false, null, null, 0.0));
            var sheet = _addin.Sheet();
            Assert.Equal("Arc two", sheet["A2"]);
            Assert.Equal(new[] { 98.7, 270.5 }, new[] { Number(sheet["B1"]), Number(sheet["B2"]) });
        }

        [Fact]
        public void EfirHistoryWritesTheSortedHistory()
        {
            // Both days are written in ascending order, so the descending result below comes from
            // the sort argument.
            _addin.WriteRecords("Archive/History", false,
                new { issId = 7101, isin = Arc1, time = "2024-01-10", last = 98.7 },
                new { issId = 7101, isin = Arc1, time = "2024-01-11", last = 99.0 });

            // "TIME=D" sorts descending by TIME: the 11th lands in row 2 and the 10th in row 3,
            // under the header row.
            Assert.Equal("TIME", _addin.Call("EfirHistory", 7101.0, January, new object[] { "TIME", "LAST" }, "TIME=D"));
            var sheet = _addin.Sheet();
            // The time strings arrive on the sheet as DateTime values.
            Assert.Equal(new object[] { "LAST", new DateTime(2024, 1, 11), new DateTime(2024, 1, 10) }, new[] { sheet["B1"], sheet["A2"], sheet["A3"] });
            Assert.Equal(new[] { 99.0, 98.7 }, new[] { Number(sheet["B2"]), Number(sheet["B3"]) });
            // The sort written with spaces around "=", as the format message shows it.
            Assert.Equal("TIME", _addin.Call("EfirHistory", 7101.0, January, new object[] { "TIME", "LAST" }, "TIME = D"));
            // The same order as before, so the spaces around "=" are ignored.
            Assert.Equal(new object[] { new DateTime(2024, 1, 11), new DateTime(2024, 1, 10) }, new[] { _addin.Sheet()["A2"], _addin.Sheet()["A3"] });

            // By ISIN alone: the add-in sends issId 0, its "no id", beside the ISIN.
            _addin.WriteRecords("Archive/History", false, new { issId = 7102, isin = Arc2, time = "2024-01-10", last = 270.5 });
            // The id is null and the ISIN comes last. The call returns 270.5 rather than the
            // "LAST" header, so the false argument drops the header row.
            Assert.Equal(270.5, Number(_addin.Call("EfirHistory", null, January, new object[] { "LAST" }, "TIME=A", false, Arc2)));
        }

        [Fact]
        public void EfirHistoryAggAggregatesTheHistory()
        {
            _addin.WriteRecords("Archive/History", false,
                new { issId = 7102, time = "2024-01-10", last = 270.5, bid = 270.1 },
                new { issId = 7102, time = "2024-01-11", last = 272.0, bid = 271.5 });
            _addin.WriteRecords("Archive/HistoryOfficial", false,
                new { issId = 7102, time = "2024-01-10", last = 270.4, val_acc = 1000 },
                new { issId = 7102, time = "2024-01-11", last = 271.9, val_acc = 3000 });

            // "D" aggregates the daily history. LAST.MAX = max(270.5, 272.0) = 272.0 and BID.AVG =
            // (270.1 + 271.5) / 2 = 270.8. The result is flattened row by row.
            var daily = (object[,])_addin.Call("EfirHistoryAgg", null, Day, MonthEnd, "D", "LAST.MAX;BID.AVG", null, 7102.0);
            Assert.Equal(new[] { 272.0, 270.8 }, daily.Cast<object>().Select(Number));
            // "DO" reads the official history instead. VAL_ACC.SUM = 1000 + 3000 = 4000 and
            // LAST.FIRST takes the earliest day, 270.4.
            var official = (object[,])_addin.Call("EfirHistoryAgg", null, Day, MonthEnd, "DO", "VAL_ACC.SUM;LAST.FIRST", null, 7102.0);
            Assert.Equal(new[] { 4000.0, 270.4 }, official.Cast<object>().Select(Number));
            // The volume-weighted mean skips the leading days without trades (volume 0).
            _addin.WriteRecords("Archive/History", false,
                new { issId = 7102, time = "2024-01-10", last = 270.5, bid = 270.1, vol_acc = 0 },
                new { issId = 7102, time = "2024-01-11", last = 272.0, bid = 271.5, vol_acc = 3 });
            // With vol_acc 0 on the 10th and 3 on the 11th, BID.AVR weighs only the 11th: 271.5 ×
            // 3 / 3 = 271.5. The end date is one day earlier than in the calls above.
            var weighted = (object[,])_addin.Call("EfirHistoryAgg", null, Day, MonthEnd.AddDays(-1), "D", "LAST.MAX;BID.AVR", null, 7102.0);
            Assert.Equal(new[] { 272.0, 271.5 }, weighted.Cast<object>().Select(Number));
        }

        [Fact]
        public void MoexOfficialResultGivesTheBoardsResults()
        {
            MoexBoards();
            _addin.WriteRecords("Moex/History", false,
                new { instruments = new[] { "ARCA" }, secid = "ARCA", shortname = "Arc A", engine = "stock", market = "shares", boardid = "TQBR", tradedate = "2024-01-10", tradingsession = 3 },
                new { instruments = new[] { "ARCB" }, secid = "ARCB", shortname = "Arc B", engine = "stock", market = "shares", boardid = "TQBR", tradedate = "2024-01-10", tradingsession = 3 });

            // One SECID gives a single row holding the requested SECID and SHORTNAME.
            Assert.Equal(new object[,] { { "ARCA", "Arc A" } }, _addin.Call("MoexOfficialResult", "ARCA", "TQBR", new object[] { "SECID", "SHORTNAME" }, Day));
            // A comma-separated list gives one row per security, in the list's order.
            Assert.Equal(new object[,] { { "ARCA" }, { "ARCB" } }, _addin.Call("MoexOfficialResult", "ARCA,ARCB", "TQBR", new object[] { "SECID" }, Day));
        }

        [Fact]
        public void PriceCenterHistoryFieldsListsTheColumnsByGroup()
        {
            PriceCenterColumns();

            // fintoolid (group 1) comes before calcdate (group 2), though its sort_order is 2.
            // Each row holds codename, fullname_rus and the group's name.
            Assert.Equal(new object[,] { { "fintoolid", "ИД инструмента", "Идентификаторы" }, { "calcdate", "Дата расчёта", "Даты" } }, _addin.Call("PriceCenterHistoryFields"));
            // The filter "id_group = 2" keeps only calcdate.
            Assert.Equal(new object[,] { { "calcdate", "Дата расчёта", "Даты" } }, _addin.Call("PriceCenterHistoryFields", "id_group = 2"));
        }

        [Fact]
        public void PriceCenterHistoryWritesEachInstrumentsHistory()
        {
            PriceCenterSecurities();
            _addin.WriteRecords("RuPrice/History", false,
                new { fintoolid = 7201, calcdate = "2024-01-11" },
                new { fintoolid = 7201, calcdate = "2024-01-10" },
                new { fintoolid = 7202, calcdate = "2024-01-12" });

            // 7201's two days were written out of order, yet the first cell is 2024-01-10, so each
            // instrument's rows come back sorted by calcdate. The first cell is a date, not a
            // header.
            Assert.Equal(new DateTime(2024, 1, 10), _addin.Call("PriceCenterHistory", _addin.Column("K1", Arc1, Arc2), Day, MonthEnd, new object[] { "calcdate", "fintoolid" }, false));
            var sheet = _addin.Sheet();
            Assert.Equal(new object[] { new DateTime(2024, 1, 11), new DateTime(2024, 1, 12) }, new[] { sheet["A2"], sheet["A3"] });
            // Column B keeps each row's fintoolid: two rows for 7201, then 7202.
            Assert.Equal(new[] { 7201.0, 7201.0, 7202.0 }, new[] { "B1", "B2", "B3" }.Select(c => Number(sheet[c])));
        }

        /// <summary>Rules the archive functions check, each giving its error value.</summary>
        [Theory]
        [MemberData(nameof(Mistakes))]
        public void AMistakeGivesTheFunctionsErrorValue(string function, object[] args, object expected)
        {
            MoexBoards();
            PriceCenterSecurities();
            // The only rate record is USD to RUB, so EUR to JPY finds none.
            _addin.WriteRecords("Archive/CurrencyRate", true, new { from = "USD", to = "RUB", date = "2024-01-10", rate = 90.0 });

            // The args array is spread as the function's arguments.
            Assert.Equal(expected, _addin.Call(function, args));
        }

        /// <summary>
        /// Each row gives the function name, its arguments and the expected value; most rows expect
        /// ExcelError.ExcelErrorValue.
        /// </summary>
        public static TheoryData<string, object[], object> Mistakes => new TheoryData<string, object[], object>
        {
            // A rate of a currency to itself needs no record; a pair without one is #VALUE!.
            { "EfirCurrencyRate", new object[] { "EUR", "EUR", Day }, 1.0 },
            { "EfirCurrencyRate", new object[] { "EUR", "JPY", Day }, ExcelError.ExcelErrorValue },
            // No instrument, or one the caches do not know.
            { "EfirEndOfDay", new object[] { null, Day, "LAST" }, ExcelError.ExcelErrorValue },
            { "EfirHistory", new object[] { null, January, new object[] { "LAST" }, "TIME=A", false, "RU000A0BND49" }, ExcelError.ExcelErrorValue },
            { "PriceCenterHistory", new object[] { "RU000A0BND49", Day, MonthEnd, new object[] { "calcdate" }, false }, ExcelError.ExcelErrorValue },
            // Parameters, fields, aggregations, boards and periods the functions reject.
            { "EfirHistory", new object[] { 7101.0, "FOO=1", new object[] { "LAST" }, "TIME=A" }, ExcelError.ExcelErrorValue },
            { "EfirHistory", new object[] { 7101.0, January, new object[] { "NOPE" }, "TIME=A" }, ExcelError.ExcelErrorValue },
            { "EfirHistory", new object[] { 7101.0, January, new object[] { "LAST" }, "TIME" }, ExcelError.ExcelErrorValue },
            { "EfirHistoryAgg", new object[] { null, Day, MonthEnd, "D", "NOPE.SUM", null, 7102.0 }, ExcelError.ExcelErrorValue },
            { "EfirHistoryAgg", new object[] { null, Day, MonthEnd, "D", "LAST.XXX", null, 7102.0 }, ExcelError.ExcelErrorValue },
            { "MoexOfficialResult", new object[] { "ARCA", "NOPE", new object[] { "SECID" }, Day }, ExcelError.ExcelErrorValue },
            { "PriceCenterHistory", new object[] { Arc1, MonthEnd, Day, new object[] { "calcdate" }, false }, ExcelError.ExcelErrorValue },
        };

        /// <summary>
        /// Each record gives time and time_dt the same moment; the prices are 98.7 for Arc1 and
        /// 270.5 for Arc2.
        /// </summary>
        private void EndOfDay() => _addin.WriteRecords("Archive/EndOfDay", false,
            new { isin = Arc1, issId = 7101, boardid = "TQOB", shortname_rus = "Arc one", time = "2024-01-10T18:39:00", time_dt = "2024-01-10T18:39:00", lcurrentprice = 98.7 },
            new { isin = Arc2, issId = 7102, boardid = "TQBR", shortname_rus = "Arc two", time = "2024-01-10T18:45:00", time_dt = "2024-01-10T18:45:00", lcurrentprice = 270.5 });

        /// <summary>
        /// Writes the classification codes and board tree MoexOfficialResult reads. TQBR is the
        /// only board, which is why "NOPE" is rejected.
        /// </summary>
        private void MoexBoards()
        {
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Moex/Futures", false);
            // Classification id_code 82 maps the exchange codes ARCA and ARCB to fintoolids 7201
            // and 7202.
            _addin.WriteRecords("Info/FintoolClassification", false,
                new { id_code = 82, code = "ARCA", fintoolid = 7201, from_date = "2000-01-01" },
                new { id_code = 82, code = "ARCB", fintoolid = 7202, from_date = "2000-01-01" });
            // The boards form a nested tree: engine, market, board group, board.
            _addin.WriteRecords("Moex/Boards", true, new
            {
                engines = new[] { new { id = 1, name = "stock", title = "Фондовый рынок", markets = new[] { new { id = 1, name = "shares", title = "Рынок акций",
                    boardGroups = new[] { new { id = 57, name = "stock_shares_tplus", title = "Т+", boards = new[] { new { id = 129, boardId = "TQBR", title = "Т+: Акции" } } } } } } } },
            });
        }

        private void PriceCenterColumns()
        {
            // The sort_order values run opposite to the group order, which lets the listing test
            // show which of the two orders wins.
            _addin.WriteRecords("RuPrice/HistoryColumns", false,
                new { id = 1, id_group = 2, codename = "calcdate", shortname_rus = "Дата", fullname_rus = "Дата расчёта", sort_order = 1 },
                new { id = 2, id_group = 1, codename = "fintoolid", shortname_rus = "ИД", fullname_rus = "ИД инструмента", sort_order = 2 });
            _addin.WriteRecords("RuPrice/HistoryColumnGroups", false,
                new { id = 1, codename = "ids", shortname_rus = "Идентификаторы", fullname_rus = "Идентификаторы" },
                new { id = 2, codename = "dates", shortname_rus = "Даты", fullname_rus = "Даты" });
        }

        /// <summary>
        /// Links each fintoolid to its id_iss and ISIN in the same way as the instrument cache.
        /// </summary>
        private void PriceCenterSecurities() => _addin.WriteRecords("RuPrice/Securities", false,
            new { fintoolid = 7201, id_iss = 7101, isin = Arc1, shortname_rus = "Arc 1" },
            new { fintoolid = 7202, id_iss = 7102, isin = Arc2, shortname_rus = "Arc 2" });
    }
}
