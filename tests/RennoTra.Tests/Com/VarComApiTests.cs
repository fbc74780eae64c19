using System;
using System.Linq;
using RennoTra.Common;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>VarComApi: the VaR portfolio of a sheet range and its trading history.</summary>
    [Collection(AddinFixture.Collection)]
    public class VarComApiTests
    {
        private const string Api = "RennoTra.VarComApi";
        private readonly AddinFixture _addin;

        public VarComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void PortfolioAndItsHistory()
        {
            Seed(_addin);
            // Columns: code, code type, exchange, quantity, price.
            var portfolio = (IVarPortfolio)_addin.CallCom(Api, "GetVarPortfolio", new object[,] { { Isin1, "ISINCODE", 1.0, 10.0, 100.5 }, { Isin2, "ISINCODE", 0.0, 5.0, 98.0 } });
            Assert.Equal((2, Isin2, 5, 98.0), (portfolio.Count, portfolio.Item(1).Isin, portfolio.Item(1).Qty, portfolio.Item(1).Price));
            Assert.Null(_addin.CallCom(Api, "GetVarPortfolio", new object[,] { { Isin1, null, 1.0, 10.0 } }));
            Assert.Throws<ArgumentNullException>(() => _addin.CallCom(Api, "GetVarPortfolio", new object[] { null }));

            // The row with an exchange takes the exchange's instrument; the other one the issue (id_iss) of its bond.
            _addin.WriteRecords("Info/Fields", false);
            _addin.WriteRecords("Info/Instruments", false, new { id = 9701, fintoolId = 7701, exch = 1 });
            _addin.WriteRecords("Archive/History", false,
                new { issId = 9701, time = "2024-01-10", last = 100.5 }, new { issId = 7802, time = "2024-01-10", last = 98.0 }, new { issId = 7801, time = "2024-01-10", last = 1.0 });
            var history = (ITableResult)_addin.CallCom(Api, "GetArchiveHistory", portfolio, Date, Date);
            Assert.Equal("100.5 98.0", string.Join(" ", Enumerable.Range(0, history.Rows.Count).Select(i => Text(history.Rows.Item(i).Item("last"))).OrderBy(v => v)));
        }

        [Fact]
        public void RevaluationOfACurrencyPosition()
        {
            Seed(_addin);
            // The calendar of the exchange's days that the revaluation reads.
            _addin.WriteRecords("Info/Holidays", false, new { event_date = "2024-01-10" }, new { event_date = "2024-01-11" });
            _addin.WriteRecords("Risk/VarData", true, new { id = "USD", CUR = "USD", RF = 1, TypeRF = 1 });
            _addin.WriteRecords("Info/Instruments", false, new { id = 9801, exch = 33, name = "USD/RUB_TOM" });
            _addin.WriteRecords("Archive/History", false, new { issId = 9801, time = "2024-01-10", last = 90.0 }, new { issId = 9801, time = "2024-01-11", last = 91.8 });
            // The dollar grows by 2% on the next working day: 1000 roubles in dollars lose -1000 * ln(1.02).
            Assert.Equal(-1000 * Math.Log(1.02), (double)_addin.CallCom(Api, "GetRevaluation", new object[,] { { "USD", 1000.0 } }, Date, 0.99, 1, true), 6);
            // A position whose risk data comes with an error is left out; the rest is still revalued.
            _addin.WriteRecords("Risk/VarData", true, new { id = "USD", CUR = "USD", RF = 1, TypeRF = 1 }, new { id = "XYZ", CUR = "RUB", RF = 1, TypeRF = 1, Error = "Нет данных" });
            Assert.Equal(-1000 * Math.Log(1.02), (double)_addin.CallCom(Api, "GetRevaluation", new object[,] { { "USD", 1000.0 }, { "XYZ", 500.0 } }, Date, 0.99, 1, true), 6);

            // A portfolio of one column: the revaluation fails with the parser's message, the backtesting gives no number.
            Assert.Contains("ParsePortfolio: Ожидается два столбца", Assert.ThrowsAny<Exception>(() => _addin.CallCom(Api, "GetRevaluation", new object[,] { { "USD" } }, Date, 0.99, 1, true)).Message);
            Assert.Equal(double.NaN, _addin.CallCom(Api, "GetAdjustedVarError", new object[,] { { "USD" } }, 250, Date, 0.99, true));
        }
    }
}
