/*
 * Checks the capital adequacy functions by writing the records each one reads, calling it as a
 * cell would and comparing what comes back. xUnit builds a new instance for each test, so the
 * constructor gives every test the same instrument, params and currency records and a new sheet.
 * Each test then adds only the records its own function needs.
 */
using System;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.RiskFunctionsTests;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The capital adequacy worksheet functions, called from a cell through the host with the DataHub stand-in's records.</summary>
    [Collection(AddinFixture.Collection)]
    public class CapitalAdequacyFunctionsTests
    {
        /// <summary>
        /// An ISIN that no written record holds, used to reach the error for an instrument that
        /// cannot be found.
        /// </summary>
        private const string Unknown = "RU000A10RK35";
        /// <summary>
        /// A day past the switch that the repo test names, so the discount comes from the repo
        /// service record and not from the params' repoDiscount.
        /// </summary>
        private static readonly DateTime AfterSwitch = new DateTime(2025, 9, 1);
        private readonly AddinFixture _addin;

        public CapitalAdequacyFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            WriteInstruments(addin);
            // Rule types: 0 guaranteed rouble funded, 1 not guaranteed rouble funded, 2 and 3 the same funded in another currency.
            var rules = new[]
            {
                new { ruleType = 0, rule = "ПК", creditRiskRatio = 0.2, code = "8810" }, new { ruleType = 1, rule = "ПК", creditRiskRatio = 0.5, code = "8811" },
                new { ruleType = 2, rule = "ПКв", creditRiskRatio = 1.0, code = "8812" }, new { ruleType = 3, rule = "ПКв", creditRiskRatio = 1.5, code = "8813" },
            };
            // Bond carries every rule type and a repoDiscount, Abs has the same rules under
            // another document and no repoDiscount, and Share has only an error.
            _addin.WriteRecords("Risk/CapitalAdequacyParams", true,
                new { id = Bond, idDoc = 2, docShortName = "180-И", repoDiscount = 0.15, rules }, new { id = Abs, idDoc = 3, docShortName = "199-И", rules },
                new { id = Share, error = "нет данных" });
            _addin.WriteRecords("Risk/NominalCurrency", true, new { isin = Bond, currency = "RUB" }, new { isin = Abs, currency = "USD" });
            _addin.NewSheet();
        }

        [Fact]
        public void CapitalAdequacyFinalizedGivesARowPerInstrument()
        {
            _addin.WriteRecords("Risk/capital-adequacy-finalized", false, new { fintoolIds = 91001, fintoolId = 91001 }, new { fintoolIds = 91002, fintoolId = 91002 });

            // The third argument lists the output fields, so each row holds FintoolId and then the
            // requested code, in the order the codes are given.
            var rows = (object[,])_addin.Call("CapitalAdequacyFinalized", new object[,] { { Bond }, { Abs } }, Day, new object[] { "FintoolId", "RequestedCode" });

            Assert.Equal(new object[] { 91001.0, Bond, 91002.0, Abs }, new[] { Number(rows[0, 0]), rows[0, 1], Number(rows[1, 0]), rows[1, 1] });
        }

        [Fact]
        public void CapitalAdequacyFinalizedSendsTheCreditQualityGiven()
        {
            _addin.WriteRecords("Risk/capital-adequacy-finalized", false, new { fintoolIds = 91002, fintoolId = 91002, creditQuality = 3, hasDefault = true });

            // Credit quality and the default flag take the thirteenth and fourteenth arguments,
            // and the nulls fill the positions before them. One field for one code comes back as a
            // one-by-one array holding a long.
            Assert.Equal(new object[,] { { 91002L } }, _addin.Call("CapitalAdequacyFinalized", Abs, Day, "FintoolId", null, null, null, null, null, null, null, null, null, 3.0, true));
        }

        [Fact]
        public void CapitalAdequacyParamReadsTheRuleOfTheFundingAndGuarantee()
        {
            // Funded in another currency, guaranteed part by default.
            Assert.Equal(1.0, Number(_addin.Call("CapitalAdequacyParam", Bond, Day, "CREDIT_RISK_RATIO")));
            Assert.Equal("8811", _addin.Call("CapitalAdequacyParam", Bond, Day, "CODE", true, false));
            Assert.Equal("199-И", _addin.Call("CapitalAdequacyParam", Abs, Day, "DOC_SHORTNAME_RUS"));
        }

        [Fact]
        public void CapitalAdequacyParamTakesCode8815ForAPositionOpenedBefore180I()
        {
            // With the later flags set, a position opened before document 180-И gives 8815 in
            // place of the rule's 8812, while a later opening keeps 8812.
            Assert.Equal("8815", _addin.Call("CapitalAdequacyParam", Bond, Day, "CODE", false, true, true, new DateTime(2015, 1, 1)));
            Assert.Equal("8812", _addin.Call("CapitalAdequacyParam", Bond, Day, "CODE", false, true, true, new DateTime(2017, 1, 1)));
            // Only document 2 (180-И) has the exception.
            Assert.Equal("8812", _addin.Call("CapitalAdequacyParam", Abs, Day, "CODE", false, true, true, new DateTime(2015, 1, 1)));
        }

        [Theory]
        [InlineData(Share)]
        [InlineData(Unknown)]
        public void CapitalAdequacyParamGivesValueErrorForAServiceErrorOrAnUnknownInstrument(string isin)
        {
            // Here a service error record and a missing record both give #VALUE!, unlike the repo
            // discount, which shows the service's message.
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CapitalAdequacyParam", isin, Day, "RULE"));
        }

        [Fact]
        public void CapitalAdequacyRepoDiscountAsksTheRepoServiceFrom18August2025()
        {
            _addin.WriteRecords("Risk/RepoDiscount139", true, new { isin = Bond, discount = 0.22 }, new { isin = Abs, error = "нет данных" });

            Assert.Equal(0.15m, _addin.Call("CapitalAdequacyRepoDiscount", Bond, Day));
            Assert.Equal(0.22m, _addin.Call("CapitalAdequacyRepoDiscount", Bond, AfterSwitch));
            // After the switch, a service error comes back as its message text, while an
            // instrument with no record at all gives #VALUE!.
            Assert.Equal("Сервер вернул ошибку: \"нет данных\"", _addin.Call("CapitalAdequacyRepoDiscount", Abs, AfterSwitch));
            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CapitalAdequacyRepoDiscount", Unknown, AfterSwitch));
        }

        /// <summary>
        /// Bond's expected ratio works out as 0.5 × (0.08 + 0.30) + 0.5 × (0.40 + 0.90) = 0.19 +
        /// 0.65 = 0.84, and it is compared to ten decimal places.
        /// </summary>
        [Fact]
        public void CapitalAdequacyRiskRatioBlendsTheRulesByGuaranteeAndRoubleFunding()
        {
            // Bond: 40% guaranteed, half rouble funded.
            Assert.Equal(0.5 * (0.4 * 0.2 + 0.6 * 0.5) + 0.5 * (0.4 * 1.0 + 0.6 * 1.5), (double)_addin.Call("CapitalAdequacyRiskRatio", Bond, Day, 0.5), 10);
            // Abs is all guaranteed and nominated in dollars, so the rouble funding rate does not count.
            Assert.Equal(1.0, (double)_addin.Call("CapitalAdequacyRiskRatio", Abs, Day, 0.5), 10);
        }

        [Fact]
        public void CapitalAdequacyRiskRatioGivesValueErrorForAServiceError()
        {
            // Share gets a currency so that the failure can come only from its params error
            // record.
            _addin.WriteRecords("Risk/NominalCurrency", true, new { isin = Share, currency = "RUB" });

            Assert.Equal(ExcelError.ExcelErrorValue, _addin.Call("CapitalAdequacyRiskRatio", Share, Day, 0.5));
        }
    }
}
