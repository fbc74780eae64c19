/*
 * Exercises the bond, yield-curve, dividend and market-risk worksheet functions through the shared
 * add-in fixture. The constructor writes the instrument cache (two bonds and a share) and opens an
 * empty sheet. Each test writes the records its function reads, calls it by name and checks the
 * returned value or array and any spilled cells. Helper methods write the shared field list, flat
 * yield curves and risk rates. The theory writes error records and checks which inputs give
 * #VALUE! and which give another value.
 */
using System;
using System.Linq;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The bond worksheet functions, called from a cell through the host with the DataHub stand-in's records.</summary>
    [Collection(AddinFixture.Collection)]
    public class BondFunctionsTests
    {
        /// <summary>
        /// Unknown is missing from the cache, and Share has the share type, not the bond type.
        /// </summary>
        private const string Bond1 = "RU000A0BND15", Bond2 = "RU000A0BND23", Share = "RU000A0SHR18", Unknown = "RU000A0BND49";
        private static readonly DateTime Day = new DateTime(2024, 1, 10), NextDay = new DateTime(2024, 1, 11);
        private readonly AddinFixture _addin;

        public BondFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9101, isincode = Bond1, fintooltype = "Облигация", nickname = "Bond 1" },
                new { fintoolid = 9102, isincode = Bond2, fintooltype = "Облигация", nickname = "Bond 2" },
                new { fintoolid = 9103, isincode = Share, fintooltype = "Акция", nickname = "Share" });
            _addin.NewSheet();
        }

        [Fact]
        public void BondCalcWritesMaturityAndOfferRows()
        {
            // Bond1 has one row for maturity (is_offer false) and one for an offer, so BondCalc
            // spills two data rows for it.
            _addin.WriteRecords("Bond/CalculateBondEx", false,
                new { id = Bond1, is_offer = false, price_pct = 98.5, yield = 9.1 },
                new { id = Bond1, is_offer = true, offer_id = 5, price_pct = 98.5, yield = 9.5 },
                new { id = Bond2, is_offer = false, price_pct = 101.0, yield = 7.5 });

            // The first field's header is the result and the second sits in B1. Row 2 is the
            // maturity calculation, row 3 the offer.
            Assert.Equal("PRICE%", _addin.Call("BondCalc", Bond1, Day, 98.5, 0.0, null, new object[] { "PRICE%", "YIELD" }));
            var sheet = _addin.Sheet();
            Assert.Equal("YIELD", sheet["B1"]);
            Assert.Equal(new[] { 98.5, 9.1, 98.5, 9.5 }, new[] { "A2", "B2", "A3", "B3" }.Select(c => Number(sheet[c])));
            // With 2.0 and false after the fields the call returns the array itself, without a
            // header. Bond2 has no offer record, so there is one row, as decimals.
            Assert.Equal(new object[,] { { 101m, 7.5m } }, _addin.Call("BondCalc", Bond2, Day, 101.0, 0.0, null, new object[] { "PRICE%", "YIELD" }, 2.0, false));
        }

        [Fact]
        public void BondCalcAdvSendsItsSwitches()
        {
            _addin.WriteRecords("Bond/CalculateBondEx", false,
                new { id = Bond2, usePayDate = false, yield = 7.5 },
                new { id = Bond2, usePayDate = true, taxModel = 1, yield = 7.7 });

            // The two calls differ only in true vs false and 1.0 vs 0.0. The first picks the
            // record with usePayDate true and taxModel 1 (7.7); the second picks the plain one
            // (7.5).
            Assert.Equal(new object[,] { { 7.7m } }, _addin.Call("BondCalcAdv", Bond2, NextDay, 101.0, 0.0, null, new object[] { "YIELD" }, 2.0, true, false, 1.0, null, false));
            Assert.Equal(new object[,] { { 7.5m } }, _addin.Call("BondCalcAdv", Bond2, NextDay, 101.0, 0.0, null, new object[] { "YIELD" }, 2.0, false, false, 0.0, null, false));
        }

        [Fact]
        public void BondCalcMultiWritesARowPerBond()
        {
            // Each bond's results sit in a dataList, and each entry becomes one row.
            _addin.WriteRecords("Bond/CalculateBondMulti", false,
                new { id = Bond1, dataList = new[] { new { yield = 9.1, durmd = 1.8 } } },
                new { id = Bond2, dataList = new[] { new { yield = 7.5, durmd = 2.5 } } });

            // ISINs and prices are paired by position; the theory shows three prices for two bonds
            // give #VALUE!. The result is the "Id" header in A1, with the requested fields as the
            // other headers.
            Assert.Equal("Id", _addin.Call("BondCalcMulti", new object[] { Bond1, Bond2 }, Day, new object[] { 98.5, 101.0 }, null, null, null, null, null,
                new object[] { "yield", "durmd" }, null, null, null, 1.0));
            var sheet = _addin.Sheet();
            Assert.Equal(new object[] { "yield", "durmd", Bond1, Bond2 }, new[] { sheet["B1"], sheet["C1"], sheet["A2"], sheet["A3"] });
            Assert.Equal(new[] { 9.1, 1.8, 7.5, 2.5 }, new[] { "B2", "C2", "B3", "C3" }.Select(c => Number(sheet[c])));
        }

        [Fact]
        public void BondDateFieldsListsTheFieldsInTheLanguage()
        {
            DateOptionsFields();

            // "RUS" fills the name columns with the _rus texts. Each row holds group, codename,
            // short name and full name.
            Assert.Equal("Группа", _addin.Call("BondDateFields", "RUS"));
            var sheet = _addin.Sheet();
            Assert.Equal(new object[] { "Market", "sum_mktval", "Объём", "Объём торгов", "sum_mktvol" }, new[] { sheet["A2"], sheet["B2"], sheet["C2"], sheet["D2"], sheet["B3"] });
            _addin.NewSheet();
            // "ENG" switches the short and full names to the _eng texts.
            _addin.Call("BondDateFields", "ENG");
            Assert.Equal(new object[] { "Value", "Market value" }, new[] { _addin.Sheet()["C2"], _addin.Sheet()["D2"] });
        }

        [Fact]
        public void BondDateParamsWritesTheBondsValuesOnTheDate()
        {
            DateOptionsFields();
            _addin.WriteRecords("Bond/DateOptionsTable", false,
                new { symbol = Bond1, date = "2024-01-10", sum_mktval = 1500.5, sum_mktvol = 12 },
                new { symbol = Bond1, date = "2024-01-11", sum_mktval = 1600.5, sum_mktvol = 13 },
                new { symbol = Bond2, date = "2024-01-11", sum_mktval = 700.0, sum_mktvol = 3 });

            // With true and 1.0 the first row holds the fields' short names, so the result is
            // "Объём", with B1 "Кол-во", and the values follow in row 2.
            Assert.Equal("Объём", _addin.Call("BondDateParams", Bond1, Day, new object[] { "sum_mktval", "sum_mktvol" }, true, 1.0));
            var sheet = _addin.Sheet();
            Assert.Equal("Кол-во", sheet["B1"]);
            Assert.Equal(new[] { 1500.5, 12 }, new[] { Number(sheet["A2"]), Number(sheet["B2"]) });
            // Without those arguments no header row is written, so Bond2's value on NextDay is the
            // result.
            Assert.Equal(700.0, Number(_addin.Call("BondDateParams", Bond2, NextDay, new object[] { "sum_mktval" })));
        }

        [Fact]
        public void BondDateOffersGivesTheNextOfferOfEachBond()
        {
            // Literas of id_litertype 3 link a letter to a shortname that matches the offers'
            // operation_type.
            _addin.WriteRecords("Dictionary/LiterList", false,
                new { id = 31, id_litertype = 3, litera = "P", shortname_rus = "Оферта" },
                new { id = 32, id_litertype = 3, litera = "C", shortname_rus = "Колл" });
            // Bond1 has offers in 2024 and 2025 and an earlier call. They are written out of date
            // order.
            _addin.WriteRecords("Bond/offers", false,
                new { id_fintool = 9101, id_offer = 2, operation_type = "Оферта", offer_date = "2025-03-01", end_offer_date = "2025-03-05" },
                new { id_fintool = 9101, id_offer = 1, operation_type = "Оферта", offer_date = "2024-03-01", end_offer_date = "2024-03-05" },
                new { id_fintool = 9101, id_offer = 3, operation_type = "Колл", offer_date = "2024-02-01", end_offer_date = "2024-02-05" });

            // "P" keeps only operations named like P's shortname, so the February call is skipped.
            // The next offer after Day is id_offer 1 on 2024-03-01. Bond2 has no offers and gets a
            // row of nulls after its code.
            var result = (object[,])_addin.Call("BondDateOffers", _addin.Column("K1", Bond1, Bond2), Day, "Offer", "P", new object[] { "RequestedCode", "offer_date", "id_offer", "litera" });

            Assert.Equal(new object[,] { { Bond1, new DateTime(2024, 3, 1), 1L, "P" }, { Bond2, null, null, null } }, result);
        }

        [Fact]
        public void EfirAccruedInterestIsInCurrencyOrPercentOfTheFaceValue()
        {
            _addin.WriteRecords("Bond/DateOptions", true,
                new { symbol = Bond1, date = "2024-01-10", accruedInterest = 12.34, currentFacevalue = 800 },
                new { symbol = Bond2, date = "2024-01-10", accruedInterest = 5.5, currentFacevalue = 1000 });

            Assert.Equal(12.34, Number(_addin.Call("EfirAccruedInterest", Day, Bond1)));
            // With false and true the interest is a percent of the current face value: 5.5 / 1000
            // × 100 = 0.55.
            Assert.Equal(0.55, Number(_addin.Call("EfirAccruedInterest", Day, Bond2, false, true)));
        }

        [Fact]
        public void EfirCpnYieldIsTheBondsCouponYieldForTheEdition()
        {
            _addin.WriteRecords("Risk/CouponYield", true,
                new { id = Bond1, date = "2024-01-10", edition = "387-П", value = 7.75 },
                new { id = Bond2, date = "2024-01-10", edition = "511-П", value = 6.5 },
                new { id = Bond2, date = "2024-01-10", edition = "387-П", value = 6.25 });

            Assert.Equal(7.75, Number(_addin.Call("EfirCpnYield", Bond1, Day)));
            // Bond2 has two editions on the same day; naming "511-П" picks 6.5 over 6.25.
            Assert.Equal(6.5, Number(_addin.Call("EfirCpnYield", Bond2, Day, "511-П")));
        }

        [Fact]
        public void EfirMoneyFlowIsAskedByTheBondsFintoolId()
        {
            // The records are keyed by fintoolid as text, while the calls pass ISINs, so the
            // function turns the ISIN into the id through the cache.
            _addin.WriteRecords("Info/MoneyFlow", true,
                new { id = "9101", date1 = "2024-01-10", date2 = "2024-12-31", moneyFlow = 77.5 },
                new { id = "9102", date1 = "2024-01-10", date2 = "2024-12-31", useOffer = true, moneyFlow = 33.0 });

            Assert.Equal(77.5, Number(_addin.Call("EfirMoneyFlow", Bond1, Day, new DateTime(2024, 12, 31))));
            // The extra true matches the record with useOffer true.
            Assert.Equal(33.0, Number(_addin.Call("EfirMoneyFlow", Bond2, Day, new DateTime(2024, 12, 31), true)));
        }

        [Fact]
        public void EfirResidualFaceValueIsInCurrencyOrPercent()
        {
            _addin.WriteRecords("Info/ResidualFaceValue", true,
                new { id = Bond1, date = "2024-01-10", isPercent = false, faceValue = 800 },
                new { id = Bond2, date = "2024-01-10", isPercent = true, faceValue = 50 });

            // Bond1 is asked in currency and gets 800; Bond2's call with false and true matches
            // the isPercent record.
            Assert.Equal(800.0, Number(_addin.Call("EfirResidualFaceValue", Day, Bond1)));
            Assert.Equal(50.0, Number(_addin.Call("EfirResidualFaceValue", Day, Bond2, false, true)));
        }

        [Fact]
        public void DiffYearsCountsYearsByTheBasis()
        {
            // 2024 is a leap year: 366 days over 365.
            Assert.Equal(366 / 365.0, Number(_addin.Call("DiffYears", new DateTime(2024, 1, 1), new DateTime(2025, 1, 1), "act/365")), 12);
            // 30/360 counts one year and six months: 540 / 360 = 1.5.
            Assert.Equal(1.5, Number(_addin.Call("DiffYears", new DateTime(2024, 1, 31), new DateTime(2025, 7, 31), "30/360")), 12);
            // Every 29 February in between is left out, and a leap year in between counts by 366 days.
            Assert.Equal((2041 - 2) / 365.0, Number(_addin.Call("DiffYears", new DateTime(2019, 6, 1), new DateTime(2025, 1, 1), "NL/365")), 12);
            // 184 days of 2019 / 365 + 366 / 366 for 2020 + 181 days of 2021 / 365 = 365 / 365 + 1
            // = 2.0.
            Assert.Equal(2.0, Number(_addin.Call("DiffYears", new DateTime(2019, 7, 1), new DateTime(2021, 7, 1), "act/act ISDA")), 12);
        }

        [Fact]
        public void GCurveGivesTheCurvesRateAndYield()
        {
            GCurves();

            // On a flat curve the default output is beta0 itself, 800, at any term.
            Assert.Equal(800.0, Number(_addin.Call("GCurve", Day, 365.0)), 9);
            // "y" reads 800 as a continuous rate of 8% and gives the annual yield 100 × (e^0.08 −
            // 1), about 8.3287.
            Assert.Equal(100 * (Math.Exp(0.08) - 1), Number(_addin.Call("GCurve", Day, 365.0, "y")), 9);
            // NextDay's curve has beta0 700, so "g" gives 700 at 730 days as well.
            Assert.Equal(700.0, Number(_addin.Call("GCurve", NextDay, 730.0, "g")), 9);
        }

        [Fact]
        public void GSpreadIsTheYieldOverTheCurveAtTheDuration()
        {
            GCurves();
            // Bond1 has only yield_agg and Bond2 only yield_bid, so each call picks its yield
            // kind.
            _addin.WriteRecords("Archive/BondYields", false,
                new { isin = Bond1, date = "2024-01-10", duration = 365, yield_agg = 9.5 },
                new { isin = Bond2, date = "2024-01-10", duration = 730, yield_bid = 9.0 });

            // The spread is (yield − curve yield at the duration) × 100: (9.5 − 8.3287) × 100 ≈
            // 117.13.
            Assert.Equal((9.5 - 100 * (Math.Exp(0.08) - 1)) * 100, Number(_addin.Call("GSpread", Bond1, Day)), 6);
            // Bond2's yield is from Day, while the curve comes from the NextDay argument (700, a
            // yield of about 7.2508), and "BID" picks yield_bid: ≈ 174.92.
            Assert.Equal((9.0 - 100 * (Math.Exp(0.07) - 1)) * 100, Number(_addin.Call("GSpread", Bond2, Day, NextDay, "BID")), 6);
        }

        [Fact]
        public void EfirYieldsGivesTheRequestedYields()
        {
            _addin.WriteRecords("Archive/BondYields", false,
                new { isin = Bond1, date = "2024-01-11", duration = 360, yield_last = 9.4 },
                new { isin = Bond2, date = "2024-01-11", duration = 720, yield_last = 8.1 });

            // Fields come back in the requested order as decimals.
            Assert.Equal(new object[,] { { 9.4m, 360m } }, _addin.Call("EfirYields", Bond1, NextDay, new object[] { "yield_last", "duration" }));
            Assert.Equal(new object[,] { { 8.1m } }, _addin.Call("EfirYields", Bond2, NextDay, new object[] { "yield_last" }));
        }

        [Fact]
        public void DividendDateParamsPicksTheCurrentOrPreviousPeriod()
        {
            // The main periods end on 2023-12-31 (cutoff 2024-01-05) and 2024-06-30; the non-main
            // one ends on 2024-03-31.
            _addin.WriteRecords("Info/ShareDividend", false,
                new { fintoolid = 9103, is_main = true, period_date = "2023-12-31", registry_cutoff_date = "2024-01-05" },
                new { fintoolid = 9103, is_main = true, period_date = "2024-06-30", registry_cutoff_date = "2024-07-10" },
                new { fintoolid = 9103, is_main = false, period_date = "2024-03-31", registry_cutoff_date = "2024-04-10" });

            // By default the first period_date after Day wins, even though that period is not
            // main: 2024-03-31.
            Assert.Equal(new object[,] { { Share, new DateTime(2024, 3, 31) } }, _addin.Call("DividendDateParams", Share, Day, null, null, null, new object[] { "ISIN", "period_date" }));
            // true in the fourth argument keeps main periods only, so 2024-06-30 is the next one.
            Assert.Equal(new object[,] { { new DateTime(2024, 6, 30) } }, _addin.Call("DividendDateParams", Share, Day, null, true, null, new object[] { "period_date" }));
            // Keying on registry_cutoff_date with false looks backward: 2024-01-05 is the last
            // cutoff before Day, which gives its period 2023-12-31.
            Assert.Equal(new object[,] { { new DateTime(2023, 12, 31) } }, _addin.Call("DividendDateParams", Share, Day, "registry_cutoff_date", null, false, new object[] { "period_date" }));
        }

        [Fact]
        public void FondMarketRatesGivesTheLatestRatesOfTheRangeOrQuantity()
        {
            NccMarketRisk();

            // With no quantity, the latest date's (2024-01-10) range 0–1000 gives RateDown 0.17,
            // and RateUp 0.18 is spilled to B1.
            Assert.Equal(0.17, Number(_addin.Call("FondMarketRates", Share, Day, null, null, null, new object[] { "RateDown", "RateUp" })));
            Assert.Equal(0.18, Number(_addin.Sheet()["B1"]));
            // A quantity of 5000 falls in the range that begins at 1000, so RateDown is 0.2.
            Assert.Equal(0.2, Number(_addin.Call("FondMarketRates", Share, Day, 5000.0, null, null, new object[] { "RateDown" })));
        }

        /// <summary>Rules the bond functions check before or after asking the service, each giving its error value.</summary>
        [Theory]
        [MemberData(nameof(Mistakes))]
        public void AMistakeGivesTheFunctionsErrorValue(string function, object[] args, object expected)
        {
            DateOptionsFields();
            GCurves();
            NccMarketRisk();
            // The date picks the error text: the first text turns into 0, the second into #VALUE!.
            _addin.WriteRecords("Bond/DateOptions", true,
                new { symbol = Bond1, date = "2026-10-01", error = "Облигация погашена" },
                new { symbol = Bond1, date = "2024-02-10", error = "Нет данных" });
            _addin.WriteRecords("Info/MoneyFlow", true, new { id = "9101", date1 = "2024-02-10", error = "Нет данных" });
            // The record has a yield_last but no duration, which is why GSpread and an unknown
            // field both fail on that date.
            _addin.WriteRecords("Archive/BondYields", false, new { isin = Bond1, date = "2024-02-10", yield_last = 9.6 });
            _addin.WriteRecords("Dictionary/LiterList", false, new { id = 31, id_litertype = 3, litera = "P", shortname_rus = "Оферта" });

            Assert.Equal(expected, _addin.Call(function, args));
        }

        /// <summary>
        /// The redeemed-bond row expects the decimal 0m rather than an error value.
        /// </summary>
        public static TheoryData<string, object[], object> Mistakes => new TheoryData<string, object[], object>
        {
            // An instrument the cache does not know.
            { "BondCalc", new object[] { Unknown, Day, 98.5 }, ExcelError.ExcelErrorValue },
            { "EfirMoneyFlow", new object[] { Unknown, Day, NextDay }, ExcelError.ExcelErrorValue },
            { "EfirResidualFaceValue", new object[] { Day, Unknown }, ExcelError.ExcelErrorValue },
            { "FondMarketRates", new object[] { Unknown, Day }, ExcelError.ExcelErrorValue },
            // Parameters of a bond only.
            { "BondDateParams", new object[] { Share, Day }, ExcelError.ExcelErrorValue },
            // The service's error text: a redeemed bond has no accrued interest, any other error is #VALUE!.
            { "EfirAccruedInterest", new object[] { new DateTime(2026, 10, 1), Bond1 }, 0m },
            { "EfirAccruedInterest", new object[] { new DateTime(2024, 2, 10), Bond1 }, ExcelError.ExcelErrorValue },
            { "EfirMoneyFlow", new object[] { Bond1, new DateTime(2024, 2, 10), NextDay }, ExcelError.ExcelErrorValue },
            // Argument values the functions reject.
            { "BondCalc", new object[] { Bond1, Day, 98.5, 0.0, null, new object[] { "NOPE" } }, ExcelError.ExcelErrorValue },
            { "BondCalcMulti", new object[] { new object[] { Bond1, Bond2 }, Day, new object[] { 98.5, 101.0, 99.0 } }, ExcelError.ExcelErrorValue },
            { "BondDateOffers", new object[] { Bond1, Day, "Offer", "Z" }, ExcelError.ExcelErrorValue },
            { "DiffYears", new object[] { Day, NextDay, "bad" }, ExcelError.ExcelErrorValue },
            { "GCurve", new object[] { Day, 365.0, "z" }, ExcelError.ExcelErrorValue },
            { "GCurve", new object[] { new DateTime(2024, 2, 10), 365.0 }, ExcelError.ExcelErrorValue },
            { "FondMarketRates", new object[] { Share, Day, 0.0, 0.0 }, ExcelError.ExcelErrorValue },
            // A yield or duration the record lacks.
            { "GSpread", new object[] { Bond1, new DateTime(2024, 2, 10) }, ExcelError.ExcelErrorValue },
            { "EfirYields", new object[] { Bond1, new DateTime(2024, 2, 10), new object[] { "nope" } }, ExcelError.ExcelErrorValue },
        };

        /// <summary>
        /// Two fields of one group, with Russian and English short and full names.
        /// </summary>
        private void DateOptionsFields() => _addin.WriteRecords("Bond/DateOptionsFields", false,
            new { group = "Market", codename = "sum_mktval", shortname_rus = "Объём", fullname_rus = "Объём торгов", shortname_eng = "Value", fullname_eng = "Market value" },
            new { group = "Market", codename = "sum_mktvol", shortname_rus = "Кол-во", fullname_rus = "Количество", shortname_eng = "Volume", fullname_eng = "Market volume" });

        /// <summary>Flat curves: with beta1 = beta2 = 0 and no humps the rate is beta0 at every term.</summary>
        private void GCurves() => _addin.WriteRecords("BridaZo/g-curve-ofz", true,
            new { date = "2024-01-10", beta0val = 800, beta1val = 0, beta2val = 0, tauval = 1, g1val = 0, g2val = 0, g3val = 0, g4val = 0, g5val = 0, g6val = 0, g7val = 0, g8val = 0, g9val = 0 },
            new { date = "2024-01-11", beta0val = 700, beta1val = 0, beta2val = 0, tauval = 1, g1val = 0, g2val = 0, g3val = 0, g4val = 0, g5val = 0, g6val = 0, g7val = 0, g8val = 0, g9val = 0 });

        /// <summary>
        /// Range 3 spans 0 to 1000 on two dates, and range 1 starts at 1000 with no end, on the
        /// later date only.
        /// </summary>
        private void NccMarketRisk() => _addin.WriteRecords("Moex/NccMarketRisk", false,
            new { fintoolid = 9103, dt = "2024-01-09", fix_date = "2024-01-09", range_id = 3, begin_range = 0, end_range = 1000, risk_fall_rate = 0.15, risk_grow_rate = 0.16 },
            new { fintoolid = 9103, dt = "2024-01-10", fix_date = "2024-01-10", range_id = 3, begin_range = 0, end_range = 1000, risk_fall_rate = 0.17, risk_grow_rate = 0.18 },
            new { fintoolid = 9103, dt = "2024-01-10", fix_date = "2024-01-10", range_id = 1, begin_range = 1000, risk_fall_rate = 0.2, risk_grow_rate = 0.21 });
    }
}
