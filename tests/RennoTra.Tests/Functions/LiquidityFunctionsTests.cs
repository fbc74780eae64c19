/*
 * Checks the liquidity functions: the table of rating fields, rows of rating values per
 * instrument, a single value per call, and the liquidity params of a date. The constructor writes
 * the instruments, a holiday, and liquidity rating records for Bond and Abs only, so Share has
 * none.
 */
using System;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.RiskFunctionsTests;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The liquidity worksheet functions, called from a cell through the host with the DataHub stand-in's records.</summary>
    [Collection(AddinFixture.Collection)]
    public class LiquidityFunctionsTests
    {
        private readonly AddinFixture _addin;

        public LiquidityFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            WriteInstruments(addin);
            _addin.WriteRecords("Info/Holidays", false, new { event_date = "2024-03-08" });
            // With activ_m3 1 the maximum impairment is (0.96 + duration) / 100.
            _addin.WriteRecords("Risk/LiquidityRating", false,
                new { fintoolid = 91001, id = "91001", isincode = Bond, nickname = "Bond", dt = "2024-03-01", duration = 2.5, activ_m3 = 1, summarketvol = 1000000 },
                new { fintoolid = 91002, id = "91002", isincode = Abs, nickname = "Abs", dt = "2024-03-01", duration = 1.0, activ_m3 = 1, summarketvol = 500000 });
            _addin.NewSheet();
        }

        [Fact]
        public void LiqRatingFieldsWritesTheFieldsTable()
        {
            // The call returns the table's top-left title and writes the rest. Column F marks
            // whether a field is among the defaults: true for nickname, false for duration.
            Assert.Equal("Code", _addin.Call("LiqRatingFields"));

            var sheet = _addin.Sheet();
            Assert.Equal(new object[] { "IsDefault", "nickname", "Краткое наименование", "Short name", true, "duration", false },
                new[] { sheet["F1"], sheet["A2"], sheet["B2"], sheet["D2"], sheet["F2"], sheet["A8"], sheet["F8"] });
        }

        [Fact]
        public void LiqRatingParamsWritesARowPerInstrumentAndLeavesOutAShare()
        {
            // The first row's nickname comes back to the calling cell.
            Assert.Equal("Bond", _addin.Call("LiqRatingParams", new object[,] { { Bond }, { Abs }, { Share } }, Day));

            // With activ_m3 1, column F works out as (0.96 + 2.5) / 100 = 0.0346 for Bond and
            // (0.96 + 1.0) / 100 = 0.0196 for Abs. Share has no rating record, so its row stops
            // after its nickname and ISIN.
            var sheet = _addin.Sheet();
            // Default fields: nickname, isincode, dt, HLQ, LiqAdjustment, Dlt; HLQ and LiqAdjustment need a position.
            Assert.Equal(new object[] { Bond, Day, 0.0346 }, new[] { sheet["B1"], sheet["C1"], Number(sheet["F1"]) });
            Assert.Equal(new object[] { "Abs", Abs, Day, 0.0196 }, new[] { sheet["A2"], sheet["B2"], sheet["C2"], Number(sheet["F2"]) });
            Assert.Equal(new object[] { "Share", Share }, new[] { sheet["A3"], sheet["B3"] });
            Assert.False(sheet.ContainsKey("F3"));
        }

        [Fact]
        public void LiquidityParamReadsOrCalculatesTheParam()
        {
            // A field stored in the record comes back as a decimal, while Dlt is worked out,
            // 0.0196 for Abs as above.
            Assert.Equal(1000000m, _addin.Call("LiquidityParam", Bond, Day, "summarketvol"));
            Assert.Equal(0.0196, (double)_addin.Call("LiquidityParam", Abs, Day, "Dlt"), 10);
        }

        [Fact]
        public void LiquidityParamRejectsANegativePositionAndANonBond()
        {
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("LiquidityParam", Bond, Day, "Dlt", -1.0));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("LiquidityParam", Share, Day, "Dlt"));
        }

        [Fact]
        public void LiquidityParamsGivesTheParamsOfThePreviousWorkingDay()
        {
            // Both records are for the working day before the holiday, which is the day each
            // request below falls back to.
            _addin.WriteRecords("Risk/LiquidityParams", false,
                new { id = Bond, date = "2024-03-07", operation = -1, omega = 1.5, ro = 0.2, gamma = 0.1, volmax = 5000 },
                new { id = Abs, date = "2024-03-07", operation = 1, omega = 2.5, ro = 0.3, gamma = 0.2, volmax = 7000 });

            // 8 March is a holiday, 10 March a Sunday.
            Assert.Equal(new object[,] { { 1.5m, 0.2m, 0.1m, 5000m } }, _addin.Call("LiquidityParams", Bond, new DateTime(2024, 3, 8), null, false));
            _addin.NewSheet("B3");
            // With 1.0 as the third argument, the params are written down the sheet from the
            // calling cell B3, names in column B and values in column C, from OMEGA in row 3 to
            // VOLMAX in row 6, and the first name is returned. With null and false, they come back
            // instead as a one-row array of decimals.
            Assert.Equal("OMEGA", _addin.Call("LiquidityParams", Abs, new DateTime(2024, 3, 10), 1.0));
            var sheet = _addin.Sheet();
            Assert.Equal(new object[] { 2.5, "VOLMAX", 7000.0 }, new[] { Number(sheet["C3"]), sheet["B6"], Number(sheet["C6"]) });
        }
    }
}
