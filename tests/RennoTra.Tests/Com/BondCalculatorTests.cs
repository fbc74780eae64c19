/*
 * Prices ComBond3 offline from written bond options, the curve written by FlatCurve and a
 * three-event calendar, then checks yield, duration and G-spread. BondPriceFactory then builds
 * prices of four kinds: full or net, each in money or in percent. All four give the same 10% yield
 * and carry their own value type code. An unknown ISIN gives NaN, and an unknown code gives an
 * error row.
 */
using System;
using System.Linq;
using RennoTra.BondCalculator;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>The offline bond calculator (BondCalculator) with the prices of BondPriceFactory.</summary>
    [Collection(AddinFixture.Collection)]
    public class BondCalculatorTests
    {
        private const string Calc = "RennoTra.BondCalculator.BondCalculator", Prices = "RennoTra.BondCalculator.BondPriceFactory";
        private readonly AddinFixture _addin;

        public BondCalculatorTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void YieldOfAParBondFromEachKindOfPrice()
        {
            // Two yearly coupons of 100 and the face value 1000 of ComBond3: at the full price 1000 the yield is 10%.
            var date = new DateTime(2025, 1, 1);
            Seed(_addin);
            FlatCurve(_addin);
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Bond/DateOptions", true, new { AccruedInterest = 15.0, CurrentFacevalue = 1000.0 });
            _addin.WriteRecords("BridaZo/Calendar", true, new
            {
                TimeTableFields = new object[]
                {
                    new { FinToolID = 7703, ID = 1, EventType = "CPN", EventDate = "2026-01-01", PayDate = "2026-01-01", Pay1Bond = 100.0, Value = 10.0 },
                    new { FinToolID = 7703, ID = 2, EventType = "CPN", EventDate = "2027-01-01", PayDate = "2027-01-01", Pay1Bond = 100.0, Value = 10.0 },
                    new { FinToolID = 7703, ID = 3, EventType = "MTY", TypeOperation = "OM", EventDate = "2027-01-01", PayDate = "2027-01-01", Pay1Bond = 1000.0 }
                }
            });

            // Type 11 marks 1000 as a full price in money, matching the Full kind's ValueType
            // below.
            var bond = (RennoTra.Models.CalculatedBond)((RennoTra.Common.ITableResult)_addin.CallCom(Calc, "CalcBondFromPrice", Bond, date, 1000.0, 11)).GetSource().Single();
            // 100 / 1.1 + 1100 / 1.1^2 = 1000; duration (90.91 + 2 * 909.09) / 1000; G-spread 1000 * (10 - 8.3287) bp.
            Assert.Equal((10, 1.9091, 167.13, 1000, 100), (Math.Round(bond.Yield, 6), Math.Round(bond.Dur, 4), Math.Round(bond.G_spread, 2), bond.FullPrCur, bond.FullPrPrc));
            // y0 is passed unchanged to every YieldToMaturity call, along with 1e-6.
            var y0 = _addin.CallCom(Prices, "YieldToMaturityPct", 5.0, date);
            // Net 985 is the full 1000 less the accrued 15 written to Bond/DateOptions, and 100
            // and 98.5 are the same prices per 100 of the 1000 face value, so all four describe
            // one price.
            foreach (var (kind, value, type) in new[] { ("Full", 1000.0, 11), ("FullPct", 100.0, 1), ("Net", 985.0, 10), ("NetPct", 98.5, 0) })
            {
                var price = (IBondPrice)_addin.CallCom(Prices, kind, value, date);
                Assert.Equal((type, date), (price.ValueType(), (DateTime)price.Date()));
                Assert.Equal(10.0, (double)_addin.CallCom(Calc, "YieldToMaturity", Bond, price, y0, 1e-6), 4);
            }
            Assert.Equal(3, ((IBondPrice)_addin.CallCom(Prices, "YieldToOfferPct", 7.0, date)).ValueType());
            // A code with no bond data gives NaN instead of an exception.
            Assert.Equal(double.NaN, _addin.CallCom(Calc, "YieldToMaturity", "RU0000000000", _addin.CallCom(Prices, "Full", 1000.0, date), y0, 1e-6));
            // An unknown code yields an error row rather than an exception.
            Assert.Equal("Не удалось получить данные облигации", ((RennoTra.Common.ITableResult)_addin.CallCom(Calc, "CalcBondFromPrice", "XX", date, 1000.0)).Errors.Item(0));
        }
    }
}
