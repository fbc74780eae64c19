/*
 * Writes DataHub records for each route BondComApi reads, calls every method once and compares
 * selected columns as text joined with | and /. The fintool cache rows map Isin1 to 7701, Bond to
 * 7703, Prog to a bond pointing at programme 7750 and Share to a share. That mapping lets lookups
 * by ISIN, requests for non-bonds and programme lookups all be checked. The host's command-line
 * path is checked through Steps. The test ends with input checks on the curve call and the
 * missing-programme error.
 */
using Xunit;
using static RennoTra.Tests.Com.ComData;
using static RennoTra.Tests.Com.ControllerData;

namespace RennoTra.Tests.Com
{
    /// <summary>BondComApi: bond reference data, cash flows, offers, defaults, accrued interest and bond calculations for a macro.</summary>
    [Collection(AddinFixture.Collection)]
    public class BondComApiTests
    {
        private const string Api = "RennoTra.BondComApi";
        /// <summary>
        /// A bond whose cache row points at programme 7750.
        /// </summary>
        private const string Prog = "RU000ACOM068";
        /// <summary>
        /// A share, used where only bonds are accepted.
        /// </summary>
        private const string Share = "RU000ACOM076";
        private readonly AddinFixture _addin;

        public BondComApiTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void AnswersFromTheDataHubRecords()
        {
            Seed(_addin);
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 7701, id_iss = 7801, isincode = Isin1, nickname = "ComBond1", fintooltype = "Облигация", status = "В обращении" },
                new { fintoolid = 7703, id_iss = 7803, isincode = Bond, nickname = "ComBond3", fintooltype = "Облигация", status = "В обращении" },
                new { fintoolid = 7741, isincode = Prog, nickname = "ComBond4", fintooltype = "Облигация", status = "В обращении", progfintoolid = 7750 },
                new { fintoolid = 7751, isincode = Share, nickname = "ComShare", fintooltype = "Акция", status = "В обращении" });
            _addin.WriteRecords("Info/Holidays", false);
            _addin.WriteRecords("Bond/Covenants", false, new { fintoolId = 7701, covenants = new[] { new { id = 1, name = "Кросс-дефолт", type = 2 }, new { id = 3, name = "Смена контроля", type = 1 } } });
            _addin.WriteRecords("Bond/Programs", false, new { id = 7750, nickname = "Программа" });
            _addin.WriteRecords("Bond/EmissionDocs", false, new { id_fintool = 7750, link = "http://doc", caption = "Проспект" });
            _addin.WriteRecords("Bond/AuctionData", false, new { id_fintool = 7701, ISINCode = Isin1, begdist_date = "2024-01-10T00:00:00" });
            _addin.WriteRecords("Bond/FloaterData", false, new { fintoolId = 7701, beg_period = "2024-01-01T00:00:00", bases = new[] { new { fintoolId = 7701, base_no = 2 }, new { fintoolId = 7701, base_no = 1 } } });
            _addin.WriteRecords("Bond/DefaultsTable", false, new { id_fintool = 7701, FintoolId = 7701, pay_date = "2024-01-05T00:00:00" });
            _addin.WriteRecords("AccruedInterest/AccruedInterestOnDate", false, new { FintoolId = 7701, AccruedInterest = 12.5 });
            _addin.WriteRecords("AccruedInterest/AccruedInterestOnPeriod", false, new { FintoolId = 7701, AccruedInterest = 12.5 });
            _addin.WriteRecords("AccruedInterest/floaters-on-period", false, new { FintoolId = 7701, AccruedInterest = 3.5 });
            _addin.WriteRecords("Bond/CashFlowCalendar", false, new { FintoolId = 7701, EventDate = "2024-07-10T00:00:00" });
            _addin.WriteRecords("Bond/OfferorsGuarants", false, new { fintoolId = 7701 });
            _addin.WriteRecords("Bond/offers", false, new { id_fintool = 7701, id_offer = 1, offer_date = "2024-06-10T00:00:00" });
            _addin.WriteRecords("Bond/CalculateBondEx", false, new { FintoolId = 7703, price_pct = 100, yield = 8.5 });
            _addin.WriteRecords("Bond/CalculateBondMulti", false, new { id = "7703", dataList = new[] { new { price_pct = 100, yield = 8.5 } } });
            _addin.WriteRecords("Bond/search-analogs", true, new { fintoolAnalogs = new[] { new { Fintoolid = 7701, AnalogsYieldWa = 8.5, AnalogList = new[] { new { Fintoolid = 7703 } } } } });
            _addin.WriteRecords("Indicator/curve-rates-ext", true, new { date = "2024-01-10T00:00:00", curveRates = new[] { new { term = 1.0, curveRate = 8.1 }, new { term = 2.0, curveRate = 8.4 } }, qualityCriteria = new { R2 = 0.99 } });
            _addin.WriteRecords("Bond/DateOptionsTable", false, new { FintoolId = 7701, sum_mktval = 1000 });
            // sec lists bare codes; bond pairs a code with its code type, which is the form the
            // Multi calculations take.
            var sec = List(Isin1);
            var bond = new object[,] { { Bond, "isincode" } };

            Assert.Equal($"{Isin1}|7701|1|2/{Isin1}|7701|3|1", Rows(_addin.CallCom(Api, "GetCovenants", sec), "RequestedCode", "FintoolId", "CovenantId", "CovenantType"));
            // The programme of the bond with its emission documents.
            Assert.Equal("7750|http://doc|Проспект", Rows(_addin.CallCom(Api, "GetPrograms", Prog), "id", "link", "caption"));
            // NickName comes from the cache row for 7701, not from the auction record.
            Assert.Equal($"{Isin1}|ComBond1|2024-01-10", Rows(_addin.CallCom(Api, "AuctionData", Date, Date), "ISINCode", "NickName", "begdist_date"));
            // One row a base of the floater, by base number.
            Assert.Equal($"{Isin1}|2024-01-01|1/{Isin1}|2024-01-01|2", Rows(_addin.CallCom(Api, "GetFloaterData", sec, Date), "RequestedCode", "beg_period", "base_no"));
            // EndDate is the requested end, and EventPeriod counts the days from pay_date 5
            // January to 10 January: 5.
            Assert.Equal($"{Isin1}|ComBond1|2024-01-05|2024-01-10|5", Rows(_addin.CallCom(Api, "GetDefaults", sec, Date.AddDays(-30), Date), "RequestedCode", "NickName", "pay_date", "EndDate", "EventPeriod"));
            Assert.Equal($"{Isin1}|7701|12.5", Rows(_addin.CallCom(Api, "GetAccruedInterestOnDate", sec, Date), "RequestedCode", "FintoolId", "AccruedInterest"));
            Assert.Equal($"{Isin1}|7701|12.5", Rows(_addin.CallCom(Api, "GetAccruedInterestOnPeriod", sec, Date, Date.AddDays(-5)), "RequestedCode", "FintoolId", "AccruedInterest"));
            Assert.Equal($"{Isin1}|7701|3.5", Rows(_addin.CallCom(Api, "GetAccruedInterestFloatersOnPeriod", sec, Date.AddDays(-5), Date), "RequestedCode", "FintoolId", "AccruedInterest"));
            Assert.Equal($"{Isin1}|7701|2024-07-10", Rows(_addin.CallCom(Api, "GetCashFlowCalendar", sec), "RequestedCode", "FintoolId", "EventDate"));
            Assert.Equal($"{Isin1}|7701", Rows(_addin.CallCom(Api, "GetOfferorsGuarantors", sec, Date), "RequestedCode", "fintoolId"));
            Assert.Equal($"{Isin1}|1|2024-06-10", Rows(_addin.CallCom(Api, "GetOffers", sec), "RequestedCode", "id_offer", "offer_date"));
            // GetBondCalc and GetBondCalcAdv both take a single code, and each answers with the
            // same row as the written calculation record.
            Assert.Equal($"{Bond}|7703|100|8.5", Rows(_addin.CallCom(Api, "GetBondCalc", Bond, Date, 100.0), "RequestedCode", "FintoolId", "price_pct", "yield"));
            Assert.Equal($"{Bond}|7703|100|8.5", Rows(_addin.CallCom(Api, "GetBondCalcAdv", Bond, Date, 100.0), "RequestedCode", "FintoolId", "price_pct", "yield"));
            // The scalar arguments go with one-element lists: 8.0 and the date six months ahead.
            Assert.Equal("7703|100|8.5", Rows(_addin.CallCom(Api, "GetBondCalcMulti", bond, Date, 100.0, 0, 0, List(8.0), List(Date.AddMonths(6))), "FintoolId", "price_pct", "yield"));
            Assert.Equal("7703|100|8.5", Rows(_addin.CallCom(Api, "GetBondCalcMultiAdv", bond, Date, 100.0, 0, 0, List(8.0), List(Date.AddMonths(6))), "FintoolId", "price_pct", "yield"));
            // A code that is not a bond gets its row with the error.
            Assert.Equal($"|7703|100|/{Share}|0||Не является облигацией", Rows(_addin.CallCom(Api, "GetBondCalcMulti", new object[,] { { Bond, "isincode" }, { Share, "isincode" } },
                Date, 100.0, 0, 0, List(8.0), List(Date.AddMonths(6))), "RequestedCode", "FintoolId", "price_pct", "RequestedCodeError"));
            // From the host's command line {{...}} goes as a macro's two-dimensional array.
            Assert.Equal("7703|100|8.5", _addin.Steps(new[] { "--com", Api, "GetBondCalcMulti", "{{\"" + Bond + "\",\"isincode\"},{\"" + Isin1 + "\",\"isincode\"}}", "2024-01-10", "100", "0", "0", "{8}", "{2024-07-10}" },
                "FintoolId", "price_pct", "yield"));
            // A single pair gives the same row. With the pair above, the Isin1 pair added no row,
            // whereas the Share pair earlier added an error row.
            Assert.Equal("7703|100|8.5", _addin.Steps(new[] { "--com", Api, "GetBondCalcMulti", "{{\"" + Bond + "\",\"isincode\"}}", "2024-01-10", "100", "0", "0", "{8}", "{2024-07-10}" },
                "FintoolId", "price_pct", "yield"));
            // The bond first, then its analogs.
            Assert.Equal($"{Isin1}|7701|TRUE|8.5/{Isin1}|7703|FALSE|", Rows(_addin.CallCom(Api, "SearchAnalogs", sec, Date), "RequestedCode", "Fintoolid", "IsOriginal", "AnalogsYieldWa"));
            // GetBondParams answers from Bond/DateOptionsTable, keyed by fintool id.
            Assert.Equal("7701|1000", Rows(_addin.CallCom(Api, "GetBondParams", sec, Date), "FintoolId", "sum_mktval"));
            // Terms come back with one decimal, and each row repeats the fit's R2.
            Assert.Equal("1.0|8.1|0.99/2.0|8.4|0.99", Rows(_addin.CallCom(Api, "GetCalcCurveRatesOnDate", Date, "MOEX_RUB_ZCYC", List(1.0, 2.0)), "Term", "CurveRate", "R2"));

            // Only MOEX_RUB_ZCYC is accepted as the curve name.
            Assert.Contains("ожидается MOEX_RUB_ZCYC", Error(_addin.CallCom(Api, "GetCalcCurveRatesOnDate", Date, "RUGBI", List(1.0))));
            // A term of 101 returns the term-validation error, matched by its opening words.
            Assert.Contains("Срок должен быть больше нуля", Error(_addin.CallCom(Api, "GetCalcCurveRatesOnDate", Date, "MOEX_RUB_ZCYC", List(101.0))));
            // Isin1's cache row has no programme id, so GetPrograms reports that no programme was
            // found.
            Assert.Contains("не удалось найти программу облигации", Error(_addin.CallCom(Api, "GetPrograms", Isin1)));
        }
    }
}
