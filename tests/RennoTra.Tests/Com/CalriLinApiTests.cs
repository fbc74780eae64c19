/*
 * Checks the CalriLin COM class, which answers an instrument's class, beta and ratings from
 * records in the fixture's caches. Each test writes bonds, their issuers and rating aggregates
 * keyed by issuer id, then clears the instrument and company caches so the new records are read. A
 * finally block reseeds the instruments and clears the instrument cache again, so that later tests
 * in the shared collection see only the Seed bonds. The Scale helper builds a rating scale entry
 * with an empty reason list.
 */
using System;
using System.Linq;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>CalriLinApi: class, beta and ratings of an instrument for the CalriLin template.</summary>
    [Collection(AddinFixture.Collection)]
    public class CalriLinApiTests
    {
        /// <summary>
        /// Corp and Mfo are two corporate bonds that differ only in issuer and in the ISSUERIFO
        /// risk parameter.
        /// </summary>
        private const string Api = "RennoTra.CalriLin.CalriLinApi", Corp = "RU000ACOM043", Mfo = "RU000ACOM050";
        private readonly AddinFixture _addin;

        public CalriLinApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void ClassBetaAndRatingsOfAnInstrument()
        {
            Seed(_addin);
            // The issuers 7901 and 7902 link these bonds to the company, risk-parameter and rating
            // records below.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7704, isincode = Corp, fintooltype = "Облигация", securitytype = "Корпоративная", issueruid = 7901 },
                new { fintoolid = 7705, isincode = Mfo, fintooltype = "Облигация", securitytype = "Корпоративная", issueruid = 7902 });
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 7901, inn = "7700007910", shortname_rus = "Компания1" }, new { fininstid = 7902, inn = "7700007928", shortname_rus = "Компания2" });
            // ISSUERIFO is "0" for Corp and "1" for Mfo, which is what makes GetClassOfInstrument
            // answer differently for them.
            _addin.WriteRecords("BridaZo/SelectRiskParamCache", false,
                new { fintoolId = 7704, fintoolIdList = 7704, @params = new[] { new { param_name = "ISSUERIFO", param = "0" } } },
                new { fintoolId = 7705, fintoolIdList = 7705, @params = new[] { new { param_name = "ISSUERIFO", param = "1" } } });
            // These services get empty record lists, so their lookups run with nothing found.
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Risk/MarketRiskData", false);
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 840, code = "USD", activity = 1 });
            // VaR data keyed by ISIN: RO_ISIN 0.85 is the beta expected for Corp.
            _addin.WriteRecords("Risk/VarData", true, new { id = Corp, modelId = 3, RO_ISIN = "0.85" });
            // The rating code "7901" matches Corp's issuer id, so its maximum issuer rating is A+.
            _addin.WriteRecords("Rating/CompanyRatingsAgg_v2", true, new
            {
                dt = "2024-01-10", companies = new[] { new { code = "7901", company_name = "Компания1", agg_scales = new[] { Scale("A+") } } }
            });
            // The surety aggregate is keyed by Mfo's issuer 7902, with BBB.
            _addin.WriteRecords("Rating/SuretyRatingsAgg_v2", true, new
            {
                dt = "2024-01-10", companies = new[] { new { code = "7902", company_name = "Компания2", agg_scales = new[] { Scale("BBB") } } }
            });
            // Without this clear, cached lists from earlier tests would be used instead of the
            // records just written.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", new object[] { "FintoolCache", "CompaniesCache" });
            try
            {
                // The issuer of the second bond is a microfinance organisation (ISSUERIFO 1).
                Assert.Equal(new object[] { "Облигации корпоративные", "ЦБ МФО", null },
                    new[] { Corp, Mfo, "RU000A0ZZZZ5" }.Select(isin => _addin.CallCom(Api, "GetClassOfInstrument", isin, Date)));
                Assert.Equal(0.85, _addin.CallCom(Api, "GetBeta", Corp, Date));
                // A null ISIN is expected to give a beta of 1.0, not an error.
                Assert.Equal(1.0, _addin.CallCom(Api, "GetBeta", null, Date));
                Assert.Equal("A+", _addin.CallCom(Api, "GetIssuerMaxRatingByIsin", Corp, Date));
                // A field that the aggregate has not: no rating.
                Assert.Equal("NR", _addin.CallCom(Api, "GetIssuerMaxRatingByIsin", Corp, Date, "agg_l5"));
                // Expected as a three-value array: the company's INN, its short name and the BBB
                // rating.
                Assert.Equal(new[] { "7700007928", "Компания2", "BBB" }, _addin.CallCom(Api, "GetSuretyRatingAggAndName", Mfo, Date));
            }
            finally
            {
                // Runs even when an assertion fails, so the two test bonds do not remain in the
                // instruments cache for other tests.
                Seed(_addin);
                _addin.CallCom("RennoTra.AddinSystem", "ClearCache", new object[] { "FintoolCache" });
            }
        }

        /// <summary>
        /// The rating must still be read when the scale entry omits agg_reasons.
        /// </summary>
        [Fact]
        public void IssuerRatingWhoseScaleHasNoReasons()
        {
            const string Bond = "RU000ACOM068";
            Seed(_addin);
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7706, isincode = Bond, fintooltype = "Облигация", securitytype = "Корпоративная", issueruid = 7903 });
            _addin.WriteRecords("BridaZo/CompanyCache", false, new { fininstid = 7903, inn = "7700007935", shortname_rus = "Компания3" });
            // The service leaves out the reason list of the scale.
            _addin.WriteRecords("Rating/CompanyRatingsAgg_v2", true, new
            {
                dt = "2024-01-10", companies = new[] { new { code = "7903", company_name = "Компания3", agg_scales = new[] { new { scale = "AGG_10", value_l = "BB", value_n = 8 } } } }
            });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", new object[] { "FintoolCache", "CompaniesCache" });
            try
            {
                Assert.Equal("BB", _addin.CallCom(Api, "GetIssuerMaxRatingByIsin", Bond, Date));
            }
            finally
            {
                Seed(_addin);
                _addin.CallCom("RennoTra.AddinSystem", "ClearCache", new object[] { "FintoolCache" });
            }
        }

        /// <summary>
        /// Builds one AGG_10 scale with value_n 10 and an empty agg_reasons, unlike the scale in
        /// the test above.
        /// </summary>
        private static object Scale(string value) => new { scale = "AGG_10", value_l = value, value_n = 10, agg_reasons = new object[0] };
    }
}
