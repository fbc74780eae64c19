/*
 * Checks that the MOEX COM API, called as a macro through the shared add-in fixture, answers from
 * the Moex, Risk, Info and Archive records written first. The board tree, snapshot and stock
 * records tie Isin1 to fintool 7701, security COM1 and board TQCB, and several calls are checked
 * against these links. One call runs twice, once directly and once through the host's command line
 * with a worksheet range, and both runs must match. The second test checks how base assets are
 * filtered by dates and how PFI codes are validated after the cache is cleared.
 */
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>MoexComApi: MOEX official results, derivatives, stocks and NCC risk parameters for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class MoexComApiTests
    {
        private const string Api = "RennoTra.MoexComApi";
        private readonly AddinFixture _addin;

        public MoexComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            // These two lists are written with no records, so they exist but are empty.
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Indicator/List", false);
            // Engine, market, board group and board nest in that order. GetStocks later reports
            // stock, bonds and stock_bonds for board TQCB from this tree.
            _addin.WriteRecords("Moex/Boards", true, new { engines = new[] { new { name = "stock", title = "Фондовый", markets = new[] { new { name = "bonds", title = "Облигации",
                boardGroups = new[] { new { name = "stock_bonds", title = "Облигации", boards = new[] { new { boardId = "TQCB", title = "Т+ Облигации" } } } } } } } } });
            _addin.WriteRecords("Moex/History", false, new { secid = "COM1", shortname = "ComBond1", engine = "stock", market = "bonds", tradedate = "2024-01-10T00:00:00", tradingsession = 2 });
            _addin.WriteRecords("Info/FintoolClassification", false, new { fintoolid = 7701 });
            _addin.WriteRecords("Archive/MoexCurrentSnapshot", false, new { isin = Isin1, fintoolId = 7701, boardid = "TQCB", seccode = "COM1" });
            _addin.WriteRecords("Risk/OptionValues", false, new { IdIss = 501, sigma = 0.3, strike = 90000 });
            // Two futures with March and June expiries. Only SiH4 is expected from GetFuturesList
            // below.
            _addin.WriteRecords("Moex/Futures", false, new { id_iss = 601, secid = "SiH4", short_name = "Si-3.24", expiration_date = "2024-03-21T00:00:00" },
                new { id_iss = 602, secid = "SiM4", short_name = "Si-6.24", expiration_date = "2024-06-20T00:00:00" });
            _addin.WriteRecords("Moex/Options", false, new { id_options = 501, secid = "Si90000BC4", underlying_symbol = "SiH4", option_type = "C", strike_price = 90000,
                start_option_exp = "2023-12-01T00:00:00", end_option_exp = "2024-03-21T00:00:00" });
            _addin.WriteRecords("Risk/PfiParams", true, new { FintoolId = -1, IsinBase = "USD", Price = 91.5 });
            _addin.WriteRecords("Info/BaseFuturesList", false, new { SecId = "SiH4", Type = "BaseFuturesList", StatParamFuturesId = 77, bcontract_fintool = 9001, short_name = "Si-3.24" });
            _addin.WriteRecords("Moex/Stocks", false, new { fintoolId = 7701, secid = "COM1", primary_boardid = "TQCB", grp = "bonds", type = "corporate_bond" });
            _addin.WriteRecords("Moex/StockBoards", false, new { fintoolId = 7701, secid = "COM1", boardid = "TQCB", is_primary = true });
            // Quantity 50 fits only the first row's band 1-100. The other two rows, a day later,
            // start at 100 and 1000.
            _addin.WriteRecords("Moex/NccMarketRisk", false,
                new { fintoolid = 7701, dt = "2024-01-09T00:00:00", fix_date = "2024-01-09T00:00:00", range_id = 3, begin_range = 1, end_range = 100, risk_fall_rate = 0.1 },
                new { fintoolid = 7701, dt = "2024-01-10T00:00:00", fix_date = "2024-01-10T00:00:00", range_id = 3, begin_range = 100, risk_fall_rate = 0.2 },
                new { fintoolid = 7701, dt = "2024-01-10T00:00:00", fix_date = "2024-01-10T00:00:00", range_id = 1, begin_range = 1000, risk_fall_rate = 0.3 });
            // One-ISIN list reused by the calls that take a list of codes.
            var sec = List(Isin1);

            Assert.Equal("COM1|bonds|2024-01-10|2", Rows(_addin.CallCom(Api, "GetMoexTradeHistory", "stock", "bonds", List("TQCB"), Date, Date), "secid", "market", "tradedate", "tradingsession"));
            // Asked by ISIN on TQCB, the answer is the History row of COM1, the security code
            // paired with Isin1 in the snapshot and stock records.
            Assert.Equal("COM1|ComBond1|2024-01-10", Rows(_addin.CallCom(Api, "GetMoexOfficialResult", sec, "TQCB", Date, Date), "secid", "shortname", "tradedate"));
            Assert.Equal($"{Isin1}|7701|TQCB|COM1", Rows(_addin.CallCom(Api, "GetCurrentSnapshot", "stock", "bonds", sec), "RequestedCode", "fintoolId", "boardid", "seccode"));
            Assert.Equal("SiH4|Si-3.24", Rows(_addin.CallCom(Api, "GetFuturesList", Date, Date.AddMonths(3)), "secid", "short_name"));
            Assert.Equal("Si90000BC4|SiH4|90000", Rows(_addin.CallCom(Api, "GetOptionsList", Date, Date), "secid", "underlying_symbol", "strike_price"));
            // RequestedCode echoes SiH4, and the other columns come straight from the PfiParams
            // record.
            Assert.Equal("SiH4|-1|USD|91.5", Rows(_addin.CallCom(Api, "GetPfiParams", List("SiH4"), Date), "RequestedCode", "FintoolId", "IsinBase", "Price"));
            Assert.Equal("501|0.3|90000", Rows(_addin.CallCom(Api, "GetOptionValues", List("Si90000BC4"), Date), "IdIss", "sigma", "strike"));
            // The option is found by its secid in Moex/Options, and end_option_exp is cut to its
            // date.
            Assert.Equal("Si90000BC4|501|C|2024-03-21", Rows(_addin.CallCom(Api, "GetOptionParams", List("Si90000BC4"), Date), "RequestedCode", "id_options", "option_type", "end_option_exp"));
            Assert.Equal($"{Isin1}|7701|TQCB|stock|bonds|stock_bonds", Rows(_addin.CallCom(Api, "GetStocks", sec), "RequestedCode", "fintoolId", "primary_boardid", "EngineName", "MarketName", "BoardsGroup"));
            Assert.Equal($"{Isin1}|7701|bonds|corporate_bond", Rows(_addin.CallCom(Api, "GetStockBoards", sec), "RequestedCode", "fintoolId", "BoardsGroup", "InstrumentType"));
            // 50 lies in the band 1-100; without a quantity the latest row of the two-year range.
            Assert.Equal($"{Isin1}|0.1|2024-01-09", Rows(_addin.CallCom(Api, "GetNccMarketRisk", Date, new object[,] { { Isin1, 50.0 } }), "RequestedCode", "risk_fall_rate", "dt"));
            // From the host's command line a range goes as a macro's Range(...).Value.
            _addin.OnExcelThread(() => _addin.Host.Excel.Range("A1:B1").Value = new object[,] { { Isin1, 50.0 } });
            // The command line passes the date and the range address as text. A1:B1 is read back
            // from the cells just written and gives the same row as the direct call.
            Assert.Equal($"{Isin1}|0.1|2024-01-09", _addin.Steps(new[] { "--com", Api, "GetNccMarketRisk", "2024-01-10", "A1:B1" }, "RequestedCode", "risk_fall_rate", "dt"));
            // From the three NCC rows only the 0.2 row, range 3 dated 2024-01-10, is expected.
            Assert.Equal($"{Isin1}|0.2|2024-01-10", Rows(_addin.CallCom(Api, "GetFondMarketRates", sec, Date), "RequestedCode", "risk_fall_rate", "dt"));
            // SiH4 is not a known global instrument, so its row carries only the asked code and
            // the not-found text.
            Assert.Equal("SiH4|Не найден в категории \"Глобальные инструменты\"", Rows(_addin.CallCom(Api, "GetNccStatParamsFutures", List("SiH4"), Date, Date), "RequestedCode", "RequestedCodeError"));
            // An unknown code validates to -1.
            Assert.Equal(-1, _addin.CallCom(Api, "ValidatePfiCode", "XX"));

            // A quantity of 0 is refused, and the message names the ISIN it was paired with.
            Assert.Contains("некорректное количество: " + Isin1, Error(_addin.CallCom(Api, "GetNccMarketRisk", Date, new object[,] { { Isin1, 0.0 } })));
            // The futures code filter takes only two-character codes, and "SiH" has three.
            Assert.Contains("только коды длиной 2 символа", Error(_addin.CallCom(Api, "GetFuturesList", Date, Date.AddMonths(3), List("SiH"))));
            // A dateTo one day before dateFrom is rejected.
            Assert.Contains("dateTo должен быть больше или равен", Error(_addin.CallCom(Api, "DerivativeBaseAssets", Date, Date.AddDays(-1))));
        }

        /// <summary>
        /// Writes two underlying assets and clears the memory cache, then checks the date filter of
        /// DerivativeBaseAssets and the kinds ValidatePfiCode returns for four code shapes.
        /// </summary>
        [Fact]
        public void DerivativeBaseAssetsAndPfiCodesFollowTheUnderlyingAssets()
        {
            // The records of ExchangeCommandsTests: the list is saved locally once read, so both tests see the same one in either order.
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false,
                new { bcontract_fintoolid = 11, basset_code = "Si", bcontract_ticker = "USD/RUB", fut_min_exp_date = "2024-03-15T00:00:00" },
                new { bcontract_fintoolid = 12, basset_code = "BR", bcontract_ticker = "BRENT" });
            // Clears the add-in's in-memory cache through the AddinSystem COM class, so the asset
            // list just written is read rather than any list held in memory.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");

            // An asset without dates is always kept; Si has only its first expiry, so no futures range covers the dates.
            Assert.Equal("12|BR", Rows(_addin.CallCom(Api, "DerivativeBaseAssets", Date, Date), "bcontract_fintoolid", "basset_code"));
            // The validator keeps the assets it read first; GM and SB are among the codes it always knows.
            Assert.Equal(new object[] { 1, 2, 6, 9 }, new[] { "GMH5", "GMH5GMM5", "GM250000BA5", "SB250CM5" }.Select(code => _addin.CallCom(Api, "ValidatePfiCode", code)));
        }
    }
}
