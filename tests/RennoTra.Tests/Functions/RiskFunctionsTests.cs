/*
 * Calls the market-risk worksheet functions through the add-in against records written for three
 * instruments: Bond, Abs and Share. The constructor writes the instrument dictionaries, then one
 * record set per risk service, in which Share only ever carries an error text. Each function is
 * therefore expected to give the service's value for Bond and Abs and #VALUE! for Share. Tests
 * that need other services (fair value, option values, risk groups, timing groups, VaR) write
 * those records before calling. Each call starts on a new workbook from A1 with the memory cache
 * emptied.
 */
using System;
using ExcelDna.Integration;
using Xunit;
using static RennoTra.Tests.Functions.Sheets;

namespace RennoTra.Tests.Functions
{
    /// <summary>The market risk worksheet functions, called from a cell through the host with the DataHub stand-in's records.</summary>
    [Collection(AddinFixture.Collection)]
    public class RiskFunctionsTests
    {
        /// <summary>
        /// Abs144A is the 144A code recorded on Abs, so a lookup by it resolves to Abs's records.
        /// </summary>
        internal const string Bond = "RU000A10RK19", Abs = "RU000A10RK27", Share = "RU000A10RK43", Abs144A = "US000A10RK25";
        /// <summary>
        /// The calculation date passed to every call. Bond's amortisations are measured from it:
        /// 2024-05-01 is 2 months later, 2025-01-01 is 10 and 2027-01-01 is 34.
        /// </summary>
        internal static readonly DateTime Day = new DateTime(2024, 3, 1);
        /// <summary>
        /// Shorthand for the #VALUE! error, which most failure cases expect.
        /// </summary>
        private static readonly ExcelError Value = ExcelError.ExcelErrorValue;
        private readonly AddinFixture _addin;

        public RiskFunctionsTests(AddinFixture addin)
        {
            _addin = addin;
            // Writes the dictionaries first, so the services below can resolve the instruments.
            WriteInstruments(addin);
            // Share's records carry the service's error text.
            _addin.WriteRecords("Risk/InstrumentHasRisk", true,
                new { isin = Bond, riskType = "percent", hasRiskValue = 2 }, new { isin = Bond, riskType = "fond", hasRisk = false }, new { isin = Bond, riskType = "commodity", hasRisk = false },
                new { isin = Abs, riskType = "percent", hasRisk = true }, new { isin = Abs, riskType = "fond", hasRisk = true }, new { isin = Abs, riskType = "commodity", hasRiskValue = 1 },
                new { isin = Share, error = "нет данных" });
            // Bond has a record for each edition of the rule, and a call with no edition reads the
            // "old" one (Ур2А, 12 days). Abs's single record has no edition and no day count.
            _addin.WriteRecords("Risk/Rule421", true,
                new { isin = Bond, vla_edition = "old", rule = "Ур2А", daysAfterBreakingRule = 12 }, new { isin = Bond, vla_edition = "new", rule = "Ур3" },
                new { isin = Abs, rule = "Ур1" }, new { isin = Share, error = "нет данных" });
            _addin.WriteRecords("Risk/NominalCurrency", true, new { isin = Bond, currency = "RUB" }, new { isin = Abs, currency = "USD" }, new { isin = Share, error = "нет данных" });
            // The service's rates come back as decimals, so the tests compare with 0.08m and
            // 0.12m.
            _addin.WriteRecords("Risk/EquityRiskRate", true, new { isin = Bond, riskRate = 0.08 }, new { isin = Abs, riskRate = 0.12 }, new { isin = Share, error = "нет данных" });
            // Only Bond has amortisations: parts 50, 30 and 20 paid on the three dates, in percent
            // of the nominal.
            _addin.WriteRecords("Risk/Amortisations", true, new { isin = Bond, dates = new[] { "2024-05-01", "2025-01-01", "2027-01-01" }, parts = new[] { 50, 30, 20 } });
            // No caller is given, so the calls come from A1.
            _addin.NewSheet();
        }

        /// <summary>
        /// Bond is a rouble bond amortised in parts, Abs a bond with a 144A issue, Share a share; the dictionaries the
        /// risk providers look through (currencies, indexes, market risk data, risk parameters) know them as such.
        /// </summary>
        internal static void WriteInstruments(AddinFixture addin)
        {
            // Empty lists for these two paths, so lookups in them find nothing.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            addin.WriteRecords("Indicator/List", false);
            addin.WriteRecords("Dictionary/Currencies", false, new { id = 840, code = "USD", activity = 1 });
            // Bond's id_iss 7001 is the id EfirVaRData sends for it, and Abs carries the 144A code
            // that maps back to it.
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 91001, isincode = Bond, fintooltype = "Облигация", faceftname = "RUB", listing_level = 1, amortisedmty = 1, id_iss = 7001, nickname = "Bond" },
                new { fintoolid = 91002, isincode = Abs, isin144a = Abs144A, fintooltype = "Облигация", faceftname = "RUB", listing_level = 2, nickname = "Abs" },
                new { fintoolid = 91003, isincode = Share, fintooltype = "Акция", nickname = "Share" });
            // The market risk data types Bond and Abs as bonds and Share as a share.
            addin.WriteRecords("Risk/MarketRiskData", false,
                new { id = Bond, fintooltype = "Облигация" }, new { id = Abs, fintooltype = "Облигация" }, new { id = Share, fintooltype = "Акция" });
            // Parameters are keyed by fintool id. Bond has a guaranteed percentage and an
            // expiration date, while Abs has only the percentage, so asking for Abs's expiration
            // date gives #VALUE!.
            addin.WriteRecords("BridaZo/SelectRiskParamCache", false,
                new { fintoolId = 91001, fintoolIdList = 91001, @params = new[] { new { param_name = "GUARANTEEDAMOUNTPCT", param = "40" }, new { param_name = "EXPIRATIONDATE", param = "2027-06-15" } } },
                new { fintoolId = 91002, fintoolIdList = 91002, @params = new[] { new { param_name = "GUARANTEEDAMOUNTPCT", param = "100" } } });
        }

        [Fact]
        public void DaysAfterBreakingRules421GivesTheServicesDays()
        {
            Assert.Equal(12, _addin.Call("DaysAfterBreakingRules421", Bond, Day));
            // Abs's record has no day count, and an absent value comes back as an empty string.
            Assert.Equal("", _addin.Call("DaysAfterBreakingRules421", Abs, Day));
        }

        [Fact]
        public void Efir421QualifierGivesTheServicesRule()
        {
            Assert.Equal("Ур2А", _addin.Call("Efir421Qualifier", Bond, Day));
            Assert.Equal("Ур1", _addin.Call("Efir421Qualifier", Abs, Day));
        }

        [Fact]
        public void Rule421AsksForTheNewEditionAndRejectsABadCountry()
        {
            Assert.Equal("Ур3", _addin.Call("Efir421Qualifier", Bond, Day, null, "ru", "421-П (New)"));
            // The country is the fourth argument. "ru" is accepted above, and "RUS" gives #VALUE!.
            Assert.Equal(Value, _addin.Call("Efir421Qualifier", Bond, Day, null, "RUS"));
        }

        [Fact]
        public void EfirFairValueGivesTheValueOfTheInstrumentOrOfItsMainIssue()
        {
            // Share's record holds only a warning, so its value below is an empty string instead
            // of an error.
            _addin.WriteRecords("Risk/FairValue", true, new { symbol = Bond, value = 101.5 }, new { symbol = Abs, value = 99.25 }, new { symbol = Share, warning = "нет сделок" });

            Assert.Equal(101.5m, _addin.Call("EfirFairValue", Day, Bond));
            // Asked by the 144A code, the function gives the value recorded for Abs's main code,
            // 99.25.
            Assert.Equal(99.25m, _addin.Call("EfirFairValue", Day, Abs144A));
            Assert.Equal("", _addin.Call("EfirFairValue", Day, Share));
        }

        [Fact]
        public void EfirHasCommodityRiskGivesTheServicesLevel()
        {
            // A numeric hasRiskValue is returned as it stands (Abs 1), and a false hasRisk becomes
            // 0 (Bond).
            Assert.Equal(0, _addin.Call("EfirHasCommodityRisk", Bond, Day));
            Assert.Equal(1, _addin.Call("EfirHasCommodityRisk", Abs, Day));
        }

        [Fact]
        public void EfirHasFondRiskGivesTheServicesAnswer()
        {
            Assert.Equal(0, _addin.Call("EfirHasFondRisk", Bond, Day));
            // A true hasRisk becomes 100, and false becomes 0.
            Assert.Equal(100, _addin.Call("EfirHasFondRisk", Abs, Day));
        }

        [Fact]
        public void EfirHasPercentRiskGivesTheServicesLevel()
        {
            // Bond's hasRiskValue 2 is returned as is, and Abs's true becomes 100.
            Assert.Equal(2, _addin.Call("EfirHasPercentRisk", Bond, Day));
            Assert.Equal(100, _addin.Call("EfirHasPercentRisk", Abs, Day));
        }

        [Theory]
        [InlineData("EfirHasCommodityRisk")]
        [InlineData("EfirHasFondRisk")]
        [InlineData("EfirHasPercentRisk")]
        [InlineData("EfirNominalCurrency")]
        [InlineData("DaysAfterBreakingRules421")]
        public void AServiceErrorOrABadDateGivesValueError(string function)
        {
            Assert.Equal(Value, _addin.Call(function, Share, Day));
            // 31 February is no date, so the date check fails before any service is asked.
            Assert.Equal(Value, _addin.Call(function, Bond, "31.02.2024"));
        }

        [Fact]
        public void EfirHasPrivilegeIsTrueOnceThePrivilegeIsGranted()
        {
            // Codes that no other test grants.
            const string privilege = "POST /Risk/HasPrivilegeTest1";
            // Before the grant, the privilege is reported as missing.
            Assert.Equal(false, _addin.Call("EfirHasPrivilege", privilege));

            _addin.GrantPrivilege(privilege);

            Assert.Equal(true, _addin.Call("EfirHasPrivilege", privilege));
            // Only the granted code turns true, and a similar code stays false.
            Assert.Equal(false, _addin.Call("EfirHasPrivilege", "POST /Risk/HasPrivilegeTest2"));
        }

        [Fact]
        public void EfirNominalCurrencyGivesTheServicesCurrency()
        {
            Assert.Equal("RUB", _addin.Call("EfirNominalCurrency", Bond, Day));
            Assert.Equal("USD", _addin.Call("EfirNominalCurrency", Abs, Day));
            // A null instrument gives #VALUE!.
            Assert.Equal(Value, _addin.Call("EfirNominalCurrency", null, Day));
        }

        [Fact]
        public void EfirOptionValuesGivesTheRequestedFields()
        {
            // The option records are keyed by futures code, and their numbers come back as
            // decimals.
            _addin.WriteRecords("Risk/OptionValues", false, new { id = "SBH4", delta = 0.55, strike = 260 }, new { id = "SBM4", delta = -0.4, strike = 240 });

            // Requested fields come back in order as a one-row array, and a single field name may
            // be passed as a plain string.
            Assert.Equal(new object[,] { { 0.55m, 260m } }, _addin.Call("EfirOptionValues", "SBH4", Day, new object[] { "delta", "strike" }));
            Assert.Equal(new object[,] { { -0.4m } }, _addin.Call("EfirOptionValues", "SBM4", Day, "delta"));
        }

        [Fact]
        public void EfirPfiParamsGivesTheFieldOfAFuturesCode()
        {
            // The record fields are camel-cased, while the requested names start with a capital;
            // the match still succeeds, and LotSize comes back as a double.
            _addin.WriteRecords("Risk/PfiParams", true, new { isin = "SBH4", lotSize = 100, currencyCode = "RUB" }, new { isin = "SBM4", lotSize = 10, currencyCode = "USD" });

            Assert.Equal(100.0, _addin.Call("EfirPfiParams", "SBH4", Day, "LotSize"));
            Assert.Equal("USD", _addin.Call("EfirPfiParams", "SBM4", Day, "CurrencyCode"));
            // A code that is no futures or options code is not sent.
            Assert.Equal(Value, _addin.Call("EfirPfiParams", Bond, Day, "LotSize"));
        }

        [Fact]
        public void AFieldTheModelLacksGivesValueError()
        {
            Assert.Equal(Value, _addin.Call("EfirOptionValues", "SBH4", Day, "theta"));
            Assert.Equal(Value, _addin.Call("EfirPfiParams", "SBH4", Day, "Theta"));
            // Names that none of the services' records carry give #VALUE! in each of the three
            // functions.
            Assert.Equal(Value, _addin.Call("EfirVaRData", Bond, Day, null, null, null, "Theta"));
        }

        [Fact]
        public void EfirRateForEquityRiskGivesTheServicesRate()
        {
            Assert.Equal(0.08m, _addin.Call("EfirRateForEquityRisk", Bond));
            Assert.Equal(0.12m, _addin.Call("EfirRateForEquityRisk", Abs));
            // Share's record holds only an error, so its rate is #VALUE!.
            Assert.Equal(Value, _addin.Call("EfirRateForEquityRisk", Share));
        }

        [Fact]
        public void EfirRateForRiskGroupWeighsTheGroup()
        {
            // Group 2 has a fixed rate with no instrument needed.
            Assert.Equal(0.0025m, _addin.Call("EfirRateForRiskGroup", 2.0));
            // Group 7 weighs the parts still to be paid: 50 within 6 months, 30 within 24, 20 later.
            Assert.Equal(0.5m * 0.0025m + 0.3m * 0.01m + 0.2m * 0.016m, _addin.Call("EfirRateForRiskGroup", 7.0, Bond, Day));
            // Groups 10 and above are weighed by the kind of percent risk: Bond's 2 is a simple securitisation.
            Assert.Equal(0.016m, _addin.Call("EfirRateForRiskGroup", 10.0, Bond, Day));
        }

        [Fact]
        public void EfirRateForRiskGroupRejectsAnUnknownGroupOrAMissingInstrument()
        {
            // Group 8 has no rate, and group 7 needs an instrument to weigh, so a null one fails.
            Assert.Equal(Value, _addin.Call("EfirRateForRiskGroup", 8.0, Bond, Day));
            Assert.Equal(Value, _addin.Call("EfirRateForRiskGroup", 7.0, null, Day));
            // Abs's percent risk is no securitisation, which group 10 has no rate for.
            Assert.Equal(Value, _addin.Call("EfirRateForRiskGroup", 10.0, Abs, Day));
            // An empty group gives an empty string instead of an error.
            Assert.Equal("", _addin.Call("EfirRateForRiskGroup", ""));
        }

        [Fact]
        public void EfirRiskGroupGivesTheServicesGroup()
        {
            // Bond has a record for each funding value. Abs's single record has no funding field,
            // and it answers funding 1.0 but not 2.0.
            _addin.WriteRecords("Risk/RiskGroup", true, new { isin = Bond, funding = 1, group = 3 }, new { isin = Bond, funding = 0, group = -2 }, new { isin = Abs, group = 5 });

            Assert.Equal(3, _addin.Call("EfirRiskGroup", Bond, Day, 1.0));
            // The service's -2 is shown as group 0.
            Assert.Equal(0, _addin.Call("EfirRiskGroup", Bond, Day, 0.0));
            Assert.Equal(5, _addin.Call("EfirRiskGroup", Abs, Day, 1.0));
            Assert.Equal(Value, _addin.Call("EfirRiskGroup", Abs, Day, 2.0));
        }

        [Fact]
        public void EfirRiskGroupParamGivesTheTypedParameter()
        {
            // The parameter name matches the record's upper-case name regardless of case. With no
            // type the string "40" comes back as the double 40.0.
            Assert.Equal(40.0, _addin.Call("EfirRiskGroupParam", Bond, Day, "GuaranteedAmountPct"));
            Assert.Equal(100.0, _addin.Call("EfirRiskGroupParam", Abs, Day, "GuaranteedAmountPct", null, "Number"));
            // The "Date" type turns the stored string into a DateTime.
            Assert.Equal(new DateTime(2027, 6, 15), _addin.Call("EfirRiskGroupParam", Bond, Day, "ExpirationDate", null, "Date"));
            Assert.Equal(Value, _addin.Call("EfirRiskGroupParam", Abs, Day, "ExpirationDate"));
        }

        [Fact]
        public void EfirRiskGroupRuleGivesTheServicesRule()
        {
            // Abs's record has no funding field and still answers funding 0.0.
            _addin.WriteRecords("Risk/RiskGroupRule", true, new { isin = Bond, funding = 1, rule = "ОФЗ" }, new { isin = Abs, rule = "Ипотечные" });

            Assert.Equal("ОФЗ", _addin.Call("EfirRiskGroupRule", Bond, Day, 1.0));
            Assert.Equal("Ипотечные", _addin.Call("EfirRiskGroupRule", Abs, Day, 0.0));
        }

        [Fact]
        public void EfirTimingGroupGivesTheGroupOrItsName()
        {
            TimingGroupRecords();

            Assert.Equal(5, _addin.Call("EfirTimingGroup", Bond, Day));
            // The fifth argument 1.0 returns the group's name instead of its id.
            Assert.Equal("от 3 до 5 лет", _addin.Call("EfirTimingGroup", Bond, Day, null, null, 1.0));
            Assert.Equal(2, _addin.Call("EfirTimingGroup", Abs, Day));
        }

        [Fact]
        public void EfirTimingGroupFractionSharesTheAmortisationsOutToTheGroups()
        {
            TimingGroupRecords();

            // Of the parts still to be paid the 2027 one falls in group 5, the 2025 one in group 4.
            Assert.Equal(0.2m, _addin.Call("EfirTimingGroupFraction", Bond, Day, null, 5.0));
            // The 2024-05-01 part is paid within these groups' horizons in neither case, so only
            // 0.3 and 0.2 show up here.
            Assert.Equal(0.3m, _addin.Call("EfirTimingGroupFraction", Bond, Day, null, 4.0));
            // Without amortisations the whole risk is in the instrument's own group.
            Assert.Equal(new object[] { 1, 0 }, new[] { _addin.Call("EfirTimingGroupFraction", Abs, Day, null, 2.0), _addin.Call("EfirTimingGroupFraction", Abs, Day, null, 3.0) });
            // Group 16 is outside the groups the function knows, which gives #VALUE!.
            Assert.Equal(Value, _addin.Call("EfirTimingGroupFraction", Bond, Day, null, 16.0));
        }

        private void TimingGroupRecords()
        {
            // An empty calendar, so no holidays shift the dates.
            _addin.WriteRecords("BridaZo/Calendar", false);
            // Coupon yields are written for Bond and Abs, whose risk-date rules differ.
            _addin.WriteRecords("Risk/CouponYield", true, new { id = Bond, value = 12.5 }, new { id = Abs, value = 9.0 });
            // The service's own dates for these rules are taken as they are; the stand-in echoes the calculation date.
            _addin.WriteRecords("Risk/RiskDate", true,
                new { isin = Bond, rule = "MBD_CBRF", date = "2024-03-01", hasAmortisations = true, timingGroupName = "от 3 до 5 лет", timingGroupId = 5 },
                new { isin = Abs, rule = "AVERAGE_FLOATINGRATE", date = "2024-03-01", hasAmortisations = false, timingGroupName = "до 1 года", timingGroupId = 2 });
        }

        [Fact]
        public void EfirVaRDataAsksForTheInstrumentsIssIdAndGivesTheFields()
        {
            // Bond's record is keyed by its id_iss "7001", while the currency USD is asked for by
            // its own code.
            _addin.WriteRecords("Risk/VarData", true, new { id = "7001", cur = "RUB", rf = 17 }, new { id = "USD", cur = "USD", rf = 3 });

            // Row converts non-string cells to double, so the service's integer 17 compares as
            // 17.0.
            Assert.Equal(new object[] { "RUB", 17.0 }, Row(_addin.Call("EfirVaRData", Bond, Day, null, null, null, new object[] { "CUR", "RF" })));
            Assert.Equal(new object[] { 3.0 }, Row(_addin.Call("EfirVaRData", "USD", Day, null, null, null, "RF")));
        }

        [Fact]
        public void EfirVaRMatrixMirrorsTheServicesTriangle()
        {
            // Only the diagonal and the upper pairs are sent. The function mirrors each pair and
            // leaves missing pairs null, so RF1–RF3 is null in both corners.
            _addin.WriteRecords("Risk/VarMatrix", true, new
            {
                elements = new[]
                {
                    new { first = "RF1", second = "RF1", cor = 1.0 }, new { first = "RF1", second = "RF2", cor = 0.3 },
                    new { first = "RF2", second = "RF2", cor = 1.0 }, new { first = "RF2", second = "RF3", cor = -0.2 }, new { first = "RF3", second = "RF3", cor = 1.0 },
                },
            });

            Assert.Equal(new object[,] { { 1.0, 0.3, null }, { 0.3, 1.0, -0.2 }, { null, -0.2, 1.0 } }, _addin.Call("EfirVaRMatrix", Day));
            // The factor numbers pick rows and columns in the given order, so 3 then 2 yields RF3
            // and RF2 with their -0.2 correlation off the diagonal.
            Assert.Equal(new object[,] { { 1.0, -0.2 }, { -0.2, 1.0 } }, _addin.Call("EfirVaRMatrix", Day, new object[] { 3.0, 2.0 }));
        }

        /// <summary>
        /// Takes the first row of a 2D result. Strings are kept, and any other value is turned into
        /// a double, so int and decimal cells compare alike.
        /// </summary>
        private static object[] Row(object values)
        {
            var array = (object[,])values;
            var row = new object[array.GetLength(1)];
            for (var i = 0; i < row.Length; i++)
                row[i] = array[0, i] is string s ? s : (object)Number(array[0, i]);
            return row;
        }
    }
}
