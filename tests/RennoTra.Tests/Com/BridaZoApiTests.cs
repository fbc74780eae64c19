/*
 * Checks the BridaZo COM class end to end. Each test first writes records that the shared add-in
 * fixture serves under service paths, then calls the class by its COM name through CallCom and
 * compares the formatted answers. ComData.Seed and FlatCurve go first, so that lookups by Isin1
 * and curve readings have known results. The one private helper rounds a curve matrix so it can be
 * compared as text.
 */
using System;
using System.Linq;
using RennoTra.Common;
using RennoTra.Models;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>BridaZoApi: the G-curve, VaR data, qualifiers and market activity for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class BridaZoApiTests
    {
        /// <summary>
        /// COM class name that every CallCom in this class is made against.
        /// </summary>
        private const string Api = "RennoTra.BridaZoApi";
        /// <summary>
        /// The fixture comes from the xUnit collection, so every test class in that collection
        /// shares one instance; each test therefore writes its own records before calling.
        /// </summary>
        private readonly AddinFixture _addin;

        public BridaZoApiTests(AddinFixture addin) => _addin = addin;

        /// <summary>
        /// Covers the reference lookups, VaR data, curve readings and preloading, then an argument
        /// error.
        /// </summary>
        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            // Seed gives Isin1 fintoolid 7701 and id_iss 7801, which the VaR and yield records
            // below rely on.
            Seed(_addin);
            FlatCurve(_addin);
            _addin.WriteRecords("Info/Holidays", false);
            // Two classification levels. GetSecQualifier(1) is expected to return only the depth-1
            // row.
            _addin.WriteRecords("Info/Classification", false,
                new { treeDepth = 1, fintooltype = "Облигация", fullname_rus = "Облигации" },
                new { treeDepth = 2, fintooltype = "Облигация", securitytype = "Корпоративная", fullname_rus = "Корпоративные облигации" });
            // The second record has another fieldName, so GetEnumValues must filter on fieldName
            // and return one row under its header.
            _addin.WriteRecords("Info/EnumValues", false,
                new { fieldName = "ComBridaZoField", id = 5, val = "X", fullname_rus = "Икс" }, new { fieldName = "Other", id = 6, val = "Y", fullname_rus = "Игрек" });
            // The record id 7801 equals the id_iss of Isin1, and GetVaRData for Isin1 is expected
            // to print RO_ISIN, CUR, RF and TypeRF one per line.
            _addin.WriteRecords("Risk/VarData", true, new { id = "7801", RO_ISIN = "0.85", CUR = "RUB", RF = 3, TypeRF = 0 });
            // Only RF1-RF2 is given, not RF2-RF1, yet the expected 2x2 matrix is symmetric with
            // 0.5 in both off-diagonal cells.
            _addin.WriteRecords("Risk/VarMatrix", true, new
            {
                Elements = new[] { new { First = "RF1", Second = "RF1", Cor = 1.0 }, new { First = "RF1", Second = "RF2", Cor = 0.5 }, new { First = "RF2", Second = "RF2", Cor = 1.0 } }
            });
            // The bond's yield of 10 at a duration of 365 gives the GSpread figure worked out
            // below.
            _addin.WriteRecords("Archive/BondYields", false, new { isin = Isin1, yield_agg = 10.0, duration = 365 });

            var qualifier = (ITableResult)_addin.CallCom(Api, "GetSecQualifier", 1);
            Assert.Equal(new object[] { 1, "Облигация", "Облигации" }, new object[] { qualifier.Rows.Count }.Concat(qualifier.Rows.Item(0).Values("fintooltype", "fullname_rus")));
            Assert.Equal("id\tval\tfullname_rus\n5\tX\tИкс", Text(_addin.CallCom(Api, "GetEnumValues", "ComBridaZoField")));
            Assert.Equal("0.85\nRUB\n3\n0", Text(_addin.CallCom(Api, "GetVaRData", Isin1, Date)));
            Assert.Equal("1\t0.5\n0.5\t1", Text(_addin.CallCom(Api, "GetVaRMatrix", -1, Date)));
            var point = (IGCurvePoint)_addin.CallCom(Api, "GCurve", Date, 365);
            Assert.Equal((800m, 8.3287m), (point.g, Math.Round(point.y, 4)));
            // (10 - 8.3287) * 100 bp to the curve at the bond's duration.
            Assert.Equal(167.13m, Math.Round((decimal)_addin.CallCom(Api, "GSpread", Isin1, Date), 2));
            // The terms 1.0 and 2.0 both read 8.3287 because the curve is flat. Round brings the
            // matrix to 4 places before Text prints one value per line.
            Assert.Equal("8.3287\n8.3287", Text(Round((decimal[,])_addin.CallCom(Api, "YCurve", null, Date, "RU", "Y", "Y", new object[] { 1.0, 2.0 }))));
            // The same union is expected to hold for one code and not for "000".
            Assert.True((bool)_addin.CallCom(Api, "CheckUnion", "643", new object[] { "EAEU" }));
            Assert.False((bool)_addin.CallCom(Api, "CheckUnion", "000", new object[] { "EAEU" }));
            // One curve record serves every day of the range: each row is dated at the end of its
            // day and carries beta0val 800.
            var curve = (ITableResult)_addin.CallCom(Api, "GetGCurveParams", Date, Date.AddDays(1));
            Assert.Equal(new object[] { "2024-01-10 23:59:59", "800", "2024-01-11 23:59:59", "800" },
                curve.Rows.Item(0).Values("dt", "beta0val").Concat(curve.Rows.Item(1).Values("dt", "beta0val")));

            // Preloading is checked only through the request log, which must show a POST to the
            // instruments cache endpoint.
            _addin.CallCom(Api, "PreloadReferenceData", Isin2);
            Assert.Contains(_addin.Requests, r => r.StartsWith("POST /v2/BridaZo/SelectFintoolCache"));

            // A wrong date is the error of the call's table.
            Assert.Contains("dateFrom", ((ITableResult)_addin.CallCom(Api, "GetGCurveParams", "31.02.2024")).Errors.Item(0));
        }

        /// <summary>
        /// Sums official history for one bond on one listing, then rejects an unknown board
        /// argument.
        /// </summary>
        [Fact]
        public void MarketActivity()
        {
            Seed(_addin);
            // This listing links fintoolid 7701 (Isin1 from Seed) to board TQCB.
            _addin.WriteRecords("Info/FintoolListing", false, new { fintoolid = 7701, boardid = "TQCB", id_iss = 7901 });
            _addin.WriteRecords("Info/Instruments", false);
            // Two days of history. The expected sums are volume 10+5=15, value 1000+490=1490 and
            // deals 2+1=3. The average price is (100+98)/2=99, not the value-weighted 1490/15.
            _addin.WriteRecords("Archive/HistoryOfficial", false,
                new { time = "2024-01-09T00:00:00", vol_acc = 10, val_acc = 1000.0, deal_acc = 2, last = 100.0 },
                new { time = "2024-01-08T00:00:00", vol_acc = 5, val_acc = 490.0, deal_acc = 1, last = 98.0 });
            var table = (ITableResult)_addin.CallCom(Api, "GetMarketActivity", new object[] { Isin1 }, new object[] { 0 }, new object[] { 0 }, Date);
            var row = (MarketActivityRow)table.GetSource().Single();
            var report = row.Periods.Single().Reports.Single();
            Assert.Equal((Isin1, "ComBond1", 15L, 1490m, 3L, 99m), (row.Code, row.NickName, report.VOL_SUM, report.VAL_SUM, report.TRADE_COUNT, report.PRICE_AVG));
            // With 9 in the second array, the table carries an error that names the rejected
            // value.
            Assert.Contains("Некорректные торговые площадки: 9",
                ((ITableResult)_addin.CallCom(Api, "GetMarketActivity", new object[] { Isin1 }, new object[] { 9 }, new object[] { 0 }, Date)).Errors.Item(0));
        }

        /// <summary>
        /// Null codes return false. Real codes must be submitted through the support form before
        /// the post reaches the fixture's server.
        /// </summary>
        [Fact]
        public void SendsUnknownCodesThroughTheSupportForm()
        {
            Seed(_addin);
            Assert.False((bool)_addin.CallCom(Api, "SendUnknownCodes", null, "Коды"));
            _addin.CallCom(Api, "SendUnknownCodes", new object[] { Isin1, "XS0000000000" }, "Новые коды", "+7 000 000-00-00", "user@example.com");
            _addin.SubmitForm<RennoTra.Forms.SupportRequestForm>();
            // WaitUntil polls because the post arrives after the form is submitted. The codes
            // appear joined by an escaped CR LF.
            Assert.True(_addin.WaitUntil(() => _addin.Server.SupportPosts.Any(p => p.Contains("Новые коды") && p.Contains(Isin1 + "\\r\\nXS0000000000"))));
        }

        /// <summary>
        /// Rounds every cell to 4 places in place and returns the same array, so the output matches
        /// the expected text exactly.
        /// </summary>
        private static decimal[,] Round(decimal[,] values)
        {
            for (var i = 0; i < values.GetLength(0); i++)
                for (var j = 0; j < values.GetLength(1); j++)
                    values[i, j] = Math.Round(values[i, j], 4);
            return values;
        }
    }
}
