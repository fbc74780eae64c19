/*
 * Checks ArchiveComApi's history, rate, yield and fair-value methods against DataHub records
 * written into the shared fixture. The first test seeds instruments, currencies and each archive
 * route, then calls every method once and compares selected columns, with | between columns and /
 * between rows. The second test checks that quarter steps over a long period keep each quarter's
 * last row. Dates are taken relative to ComData's Date, which the asserts show as 2024-01-10.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>ArchiveComApi: trade results, history, yields, rates and fair values for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class ArchiveComApiTests
    {
        private const string Api = "RennoTra.ArchiveComApi";
        private readonly AddinFixture _addin;

        public ArchiveComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            _addin.WriteRecords("Info/Instruments", false,
                new { id = 7801, Id_iss = 7801, fintoolId = 7701, isin = Isin1, seccode = "COM1", board = "TQCB", trade_site = "MOEX", is_main = true },
                new { id = 7803, Id_iss = 7803, fintoolId = 7703, isin = Bond, seccode = "COM3", board = "TQCB", trade_site = "MOEX", is_main = true });
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", iso_number = 840, activity = 1 }, new { id = 2, code = "RUB", iso_number = 643, activity = 1 });
            // Clearing the currency cache after writing the two currencies makes later lookups see
            // USD and RUB.
            _addin.ClearCache("CurrenciesCache");
            _addin.WriteRecords("Info/Fields", false);
            _addin.WriteRecords("Archive/EndOfDayOnExchanges", false,
                new { id = 7801, fintoolId = 7701, tradeSite = "MOEX", time = "2024-01-10T00:00:00" },
                new { id = 7801, fintoolId = 7701, tradeSite = "MOEX", time = "2024-01-09T00:00:00" });
            _addin.WriteRecords("Risk/FairValue", true, new { symbol = Isin1, value = 101.5 });
            _addin.WriteRecords("Archive/CurrencyRate", true, new { from = "USD", to = "RUB", rate = 90.3 });
            _addin.WriteRecords("Archive/CurrencyRateHistory", false,
                new { CurFrom = "USD", CurTo = "RUB", dt = "2024-01-09T00:00:00", Rate = 90.1 }, new { CurFrom = "USD", CurTo = "RUB", dt = "2024-01-10T00:00:00", Rate = 90.3 });
            _addin.WriteRecords("Archive/History", false,
                new { time = "2024-01-09T00:00:00", id_iss = 7801, last = 99.5, vol_acc = 3 }, new { time = "2024-01-10T00:00:00", id_iss = 7801, last = 100.5, vol_acc = 7 });
            _addin.WriteRecords("Archive/BondYields", false, new { isin = Isin1, yield_last = 8.5, duration = 300 });
            _addin.WriteRecords("Archive/MultiHistory", false,
                new { Id = Isin1, IdIss = 7801, SecCode = "COM1", History = new[] { new { time = "2024-01-10T00:00:00", last = 100.5, fintoolId = 7701 } } });
            _addin.WriteRecords("Archive/EndOfDay", false, new { isin = Isin1, boardid = "TQCB", lcurrentprice = 100.5 });
            _addin.WriteRecords("Archive/HistoryAgg", false, new { id_iss = 7801, vol_acc = 10 });

            // The two exchange records are written newest first but come back oldest first, with
            // time shown as a date only.
            Assert.Equal($"{Isin1}|MOEX|2024-01-09/{Isin1}|MOEX|2024-01-10",
                Rows(_addin.CallCom(Api, "EndOfDayExchanges", List(Isin1), null, null, Date.AddDays(-2), Date), "RequestedCode", "tradeSite", "time"));
            // The unknown code XX keeps its own row, with fintoolId 0 and an empty Value.
            Assert.Equal($"{Isin1}|7701|101.5/XX|0|", Rows(_addin.CallCom(Api, "FairValueOnDate", List(Isin1, "XX"), Date), "RequestedCode", "fintoolId", "Value"));
            // The rate record carries no date, so the date column shows the requested 2024-01-10.
            Assert.Equal("USD|RUB|2024-01-10|90.3", Rows(_addin.CallCom(Api, "RatesToCurOnDate", List("USD"), "RUB", Date), "from", "to", "date", "Rate"));
            // Newest first; a code that is no currency keeps a row of its own.
            Assert.Equal("USD|RUB|2024-01-10/USD|RUB|2024-01-09/EUR|RUB|",
                Rows(_addin.CallCom(Api, "RatesToCurOnPeriod", List("USD", "EUR"), "RUB", Date.AddDays(-2), Date), "CurFrom", "CurTo", "dt"));
            // The history records carry no fintoolId, so 7701 comes from the Isin1 instrument
            // record, and both days arrive in date order.
            Assert.Equal($"{Isin1}|2024-01-09|99.5|7701/{Isin1}|2024-01-10|100.5|7701",
                Rows(_addin.CallCom(Api, "GetHistory", Isin1, "MOEX", Date.AddDays(-2), Date, "1D", true), "RequestedCode", "time", "last", "fintoolId"));
            // When asked by id_iss, the number itself becomes RequestedCode and RequestedType is
            // ID_ISS.
            Assert.Equal("7801|ID_ISS|99.5/7801|ID_ISS|100.5",
                Rows(_addin.CallCom(Api, "GetHistoryByIdIss", 7801L, Date.AddDays(-2), Date, "1D", true), "RequestedCode", "RequestedType", "last"));
            // Passing 0 as the issuer id with Isin1 as the instrument code is enough to find the
            // yield record.
            Assert.Equal($"{Isin1}|8.5|300", Rows(_addin.CallCom(Api, "GetBondYields", Date, 0L, Isin1), "RequestedCode", "yield_last", "duration"));
            Assert.Equal($"{Isin1}|8.5|300", Rows(_addin.CallCom(Api, "GetBondYieldsMulti", List(Isin1), Date), "RequestedCode", "yield_last", "duration"));
            // GetMultiHistory nests each code's History as an inner table, reached through the
            // first row's History item.
            var multi = (RennoTra.Common.ITableResult)_addin.CallCom(Api, "GetMultiHistory", List(Isin1), "1D", Date, Date);
            Assert.Equal($"{Isin1}|7801|COM1", Rows(multi, "Id", "IdIss", "SecCode"));
            Assert.Equal("2024-01-10|100.5", Rows(multi.Rows.Item(0).Item("History"), "time", "last"));
            Assert.Equal($"{Isin1}|TQCB|100.5", Rows(_addin.CallCom(Api, "GetEndOfDay", List(Isin1), Date), "RequestedCode", "boardid", "lcurrentprice"));
            // vol_acc summed over the days, the highest last price.
            Assert.Equal($"{Isin1}|7801|10|100.5",
                Rows(_addin.CallCom(Api, "GetElrolorHistoryAgg", List(Isin1), Date.AddDays(-2), Date, "D", List("vol_acc.SUM", "last.MAX")), "RequestedCode", "IdIss", "vol_acc_SUM", "last_MAX"));

            // Without an issuer id or an instrument code, GetBondYields answers with an error
            // rather than an exception.
            Assert.EndsWith("Должен быть указан либо issId, либо instrumentTypedId", Error(_addin.CallCom(Api, "GetBondYields", Date)));
            // The aggregation accepts the step D but refuses 1D. The line endings are normalised
            // first: "\r\n" becomes "\r\r\n" and then "\r\n", and a bare "\n" becomes "\r\n", so
            // the "Parameter name: step" ending matches either way.
            Assert.EndsWith("Неподдерживаемый тип шага - 1D\r\nParameter name: step",
                Error(_addin.CallCom(Api, "GetElrolorHistoryAgg", List(Isin1), Date, Date, "1D", List("vol_acc.SUM"))).Replace("\n", "\r\n").Replace("\r\r", "\r"));
        }

        [Fact]
        public void HistoryByQuartersKeepsTheLastDaysOfEveryQuarter()
        {
            Seed(_addin);
            _addin.WriteRecords("Info/Instruments", false,
                new { id = 7801, Id_iss = 7801, fintoolId = 7701, isin = Isin1, seccode = "COM1", board = "TQCB", trade_site = "MOEX", is_main = true });
            _addin.WriteRecords("Info/Fields", false);
            // 30 May 2023 is the last row of the quarter ending 31 May, and 1 June is the only row
            // of the next quarter, so both are expected back.
            _addin.WriteRecords("Archive/History", false,
                new { time = "2023-05-30T00:00:00", id_iss = 7801, last = 99.5 }, new { time = "2023-06-01T00:00:00", id_iss = 7801, last = 100.5 });

            // Quarters counted from 1 March 2022: the fifth runs from 1 March to 31 May 2023.
            Assert.Equal("7801|99.5/7801|100.5",
                Rows(_addin.CallCom(Api, "GetHistoryByIdIss", 7801L, new System.DateTime(2022, 3, 1), Date, "1H", true), "RequestedCode", "last"));
        }
    }
}
