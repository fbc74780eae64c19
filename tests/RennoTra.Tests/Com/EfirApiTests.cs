/*
 * Drives the add-in's EfirApi class as a macro would, through the shared AddinFixture. Each test
 * first writes the DataHub records it needs with WriteRecords and builds a fresh workbook with
 * Book. It then calls the API by name with CallCom and reads cells back through Cells as
 * "A1=value" text, with a formula marked by "~". Every touch of Excel objects goes through
 * OnExcelThread. Modal forms are answered with SubmitForm or found among the open forms. Caches
 * and workbooks outlive a test, so tests clear caches and seed their own records before calling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NetOffice.ExcelApi;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>EfirApi, the macro API of template 511.</summary>
    [Collection(AddinFixture.Collection)]
    public class EfirApiTests
    {
        /// <summary>
        /// Every CallCom of these tests addresses this name; the cache and ribbon calls go to
        /// RennoTra.AddinSystem instead.
        /// </summary>
        private const string Api = "RennoTra.EfirApi";
        /// <summary>
        /// xUnit hands in the collection's single fixture, so records, caches and open workbooks
        /// left by one test are still there for the next.
        /// </summary>
        private readonly AddinFixture _addin;

        /// <summary>
        /// Nothing is set up here: each test seeds what it reads, because an earlier test may have
        /// left other records behind.
        /// </summary>
        public EfirApiTests(AddinFixture addin) => _addin = addin;

        /// <summary>
        /// Reference lookups, risk-type answers, option values and version checks, all on the date
        /// ComData.Date (10 January 2024).
        /// </summary>
        [Fact]
        public void ReferenceDataAndRisks()
        {
            // Seed fills the instruments cache, so Isin1 and Isin2 count as known instrument codes
            // below.
            Seed(_addin);
            // The euro's beg_date lies after Date, so IsCurrencyCode answers false for EUR, while
            // the ISO lookup below still maps 978 to EUR on the same date.
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", name_rus = "Доллар США", full_name_rus = "Доллар США", iso_number = 840, activity = 1 },
                new { id = 2, code = "EUR", name_rus = "Евро", full_name_rus = "Евро", iso_number = 978, activity = 1, beg_date = "2030-01-01" });
            // Without this clear, the lookups could answer from a currencies list that an earlier
            // test cached, not from the records just written.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache", "MemoryCache");
            // BRENT is the only user code in the dictionary, so GLD and XXX are expected to be no
            // commodity codes.
            _addin.WriteRecords("Dictionary/CommodityCodes", false, new { UserCode = "BRENT", EfirCode = "OIL", PercentRiskType = 0, HasCommodityRisk = true });
            _addin.WriteRecords("Indicator/List", false);
            // Risk answers are per ISIN and risk type. Isin1 has an interest rate risk and no
            // currency risk, so it maps to 2. Isin2's answer carries an error, so
            // GetGammaVegaRiskType gives 0 for it.
            _addin.WriteRecords("Risk/InstrumentHasRisk", true,
                new { isin = Isin1, riskType = "currency", HasRisk = false }, new { isin = Isin1, riskType = "percent", HasRisk = true },
                new { isin = Isin2, riskType = "currency", Error = "Нет данных" });
            // The futures code SiH4 has this base asset, which GetBaseAssetCode returns as it
            // stands.
            _addin.WriteRecords("Risk/PfiParams", true, new { isin = "SiH4", IsinBase = "USD000UTSTOM" });
            // The option's values come back through IPositionReportData below; a code with no
            // record gives a Delta of 0 instead of an error.
            _addin.WriteRecords("Risk/OptionValues", false, new { id = "Si90000BC4", delta = 0.4, gamma = 0.01, vega = 2.5, sigma = 0.2, d1 = 0.3, strike = 90000 });

            // The lookup matches name_rus despite the lower-case first letter and the doubled
            // space.
            Assert.Equal("USD", _addin.CallCom(Api, "GetCurrencyCodeByName", "доллар  США", Date));
            // 810 has no record of its own, yet it still yields RUB.
            Assert.Equal(new object[] { "EUR", "RUB" }, new[] { 978, 810 }.Select(code => _addin.CallCom(Api, "GetCurrencyCodeIsoCode", code, Date)));
            // The euro starts in 2030: no currency code yet on the date.
            Assert.Equal(new object[] { true, false, false }, new[] { "USD", "EUR", "XXX" }.Select(code => _addin.CallCom(Api, "IsCurrencyCode", code, Date)));
            // Only codes present in the instruments cache count; the second ISIN is in no record.
            Assert.Equal(new object[] { true, false }, new[] { Isin1, "RU000A0ZZZZ5" }.Select(code => _addin.CallCom(Api, "IsInstrumentCode", code)));
            // A code that is no precious metal, such as USD, gives an empty string rather than an
            // error.
            Assert.Equal(new object[] { "GLD", "PLT", "" }, new[] { "XAU", "А76", "USD" }.Select(code => _addin.CallCom(Api, "GetPreciousMetalCode", code)));
            Assert.Equal(new object[] { true, false, false }, new[] { "BRENT", "GLD", "XXX" }.Select(code => _addin.CallCom(Api, "IsCommodityCode", code)));
            // 1 currency, 2 interest rate, 3 equity, 4 commodity risk; an answer with an error stops at 0.
            Assert.Equal(new object[] { 2, 4, 0 }, new[] { Isin1, "BRENT", Isin2 }.Select(code => _addin.CallCom(Api, "GetGammaVegaRiskType", code, Date)));
            // The base asset is read from the PfiParams record written above.
            Assert.Equal("USD000UTSTOM", _addin.CallCom(Api, "GetBaseAssetCode", "SiH4", Date));
            // The COM result is cast to the interface to read the record's delta and strike.
            var option = (RennoTra.IPositionReportData)_addin.CallCom(Api, "OptionValues", "Si90000BC4", Date);
            Assert.Equal(("Si90000BC4", 0.4, 90000.0), (option.InstrumentCode, option.Delta, option.Strike));
            // "#N/D" has no record, and the call still returns an object whose Delta is 0.
            Assert.Equal(0.0, ((RennoTra.IPositionReportData)_addin.CallCom(Api, "OptionValues", "#N/D", Date)).Delta);

            // Leading tab and outer spaces go, and the inner space stays.
            Assert.Equal("x y", _addin.CallCom(Api, "TrimString", " \tx y "));
            // The versions are built from the add-in assembly's own version, so the checks hold
            // for any release.
            var version = typeof(EfirAddin).Assembly.GetName().Version;
            // For add-in version 3.4.x: "3.4.99" gives 0, "3.3" (older) gives -1 and "4.0" (newer)
            // gives 1. A version that differs only in its third part therefore compares as 0.
            Assert.Equal(new object[] { 0, -1, 1 }, new[] { $"{version.Major}.{version.Minor}.99", $"{version.Major}.{version.Minor - 1}", $"{version.Major + 1}.0" }
                .Select(v => _addin.CallCom(Api, "CompareWithAddinVersion", v)));
            // Text that does not parse as a version also gives 0, not an error.
            Assert.Equal(0, _addin.CallCom(Api, "CompareWithAddinVersion", "not a version"));
            // GetAddinVersion starts with the same major and minor parts as the assembly version.
            Assert.StartsWith($"{version.Major}.{version.Minor}.", (string)_addin.CallCom(Api, "GetAddinVersion"));
            // True here means the add-in reached the DataHub endpoint that the fixture serves.
            Assert.True((bool)_addin.CallCom(Api, "CheckDataHubConnection"));
        }

        /// <summary>
        /// The load on capital, the PFI breakdown into positions, deleting a PFI and cleaning up
        /// the portfolio, all on one workbook in that order.
        /// </summary>
        [Fact]
        public void PortfolioSheetsOfTemplate511()
        {
            // Seed makes the three portfolio codes known instruments.
            Seed(_addin);
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Moex/Options", false);
            // One index future. Its price, point value, lot size and expiration are what
            // ResolvePfiPositions turns into the two positions traced below.
            _addin.WriteRecords("Risk/PfiParams", true, new
            {
                isin = "RIH4", IsinBase = "RTSI", CurrencyCode = "RUB", ExpirationDate = "2024-03-15", LotSize = 1, Price = 100, Point = 2, CurrencyRate = 1, InstrumentType = 0
            });
            // The sheet names contain spaces, so formulas and range addresses quote them in single
            // quotes.
            const string portfolio = "Состав портфеля", pfi = "Биржевые ПФИ", report = "Сводный отчет";
            // Portfolio positions 10, 20 and 30 sit in B4:B6, and row 5 links to the PFI sheet
            // through E5, which marks it as a PFI row. Report A1 sums B4:B10, so it is the total
            // the load is measured on. With all rows it is 60; without row 4 it is 50, so D4 = 10,
            // and likewise D6 = 30.
            Book(new[] { portfolio, pfi, report },
                (portfolio, "A1", "Код"), (portfolio, "A4", Isin1), (portfolio, "B4", 10.0), (portfolio, "A5", Isin2), (portfolio, "B5", 20.0),
                (portfolio, "E5", $"='{pfi}'!A9"), (portfolio, "A6", Bond), (portfolio, "B6", 30.0),
                (pfi, "A1", "Код"), (pfi, "A5", "RIH4"), (pfi, "B5", 5.0), (pfi, "C5", 100000.0),
                (report, "A1", $"=SUM('{portfolio}'!B4:B10)"));
            // Columns of the portfolio: A code, B position, C expiration, D load on capital, E link to the PFI.
            _addin.CallCom(Api, "CalcLoadOnCapital", portfolio, "B", "D", "E", 4, $"'{report}'!A1", false);
            // Each row's share of the market risk: the total less the total without the row; the row of a PFI is left out.
            Assert.Equal("D4=10; D6=30; total 60", Cells(portfolio, "D4:D6") + "; total " + Text(_addin.OnExcelThread(() => _addin.Host.Excel.Range($"'{report}'!A1").Value)));
            // Breaks the PFI row starting at A5 into portfolio positions written from A7, with
            // 1000 as the dimension. Each position links back to its PFI row in column E. The PFI
            // row gets links to its positions in D and E.
            _addin.CallCom(Api, "ResolvePfiPositions", pfi, "A5", portfolio, "A7", Date, 1000.0, "D", "E", null, "Из ПФИ {0}", "E");
            // 5 contracts: the index 5 * 100 points * 2 / 1000 = 1, the currency -5 * 100000 * 2 / 1000, till the expiration.
            const string resolved = "A7=RTSI; B7=1; E7=~='Биржевые ПФИ'!$A$5; A8=RUB; B8=-1000; C8=2024-03-15; E8=~='Биржевые ПФИ'!$A$5";
            // A9 stays empty, so the contract gives exactly two positions: the index and the
            // currency leg.
            Assert.Equal(resolved, Cells(portfolio, "A7:E9"));
            // The PFI row's links point at the two new position rows, A7 and A8.
            Assert.Equal("D5=~='Состав портфеля'!$A$7; E5=~='Состав портфеля'!$A$8", Cells(pfi, "D5:E5"));
            // The second variant with "Close" writes the same two rows in place; it appends
            // nothing below them.
            _addin.CallCom(Api, "ResolvePfiPositions2", pfi, "A5", portfolio, "A7", Date, 1000.0, "D", "E", null, "Из ПФИ {0}", "E", "Close");
            Assert.Equal(resolved, Cells(portfolio, "A7:E9"));
            // The PFI parameters were fetched from the service with a POST, not taken only from a
            // cache.
            Assert.Contains(_addin.Requests, r => r.StartsWith("POST /v2/Risk/PfiParams"));
            // Columns D and E of the PFI sheet hold the links to its positions, and the result
            // goes to column F from row 5. The total with the positions is 60 + 1 - 1000 = -939,
            // and -939 - 60 gives -999.
            _addin.CallCom(Api, "CalcComplexLoadOnCapital", pfi, new object[] { "D", "E" }, 1, "F", 5, $"'{report}'!A1", true);
            // The PFI's load: the total with its two positions (60 + 1 - 1000) less the total without them.
            Assert.Equal("F5=-999", Cells(pfi, "F5"));
            // DeletePfi works on the active sheet's selection, so the PFI sheet is activated and
            // its row 5 selected first.
            _addin.OnExcelThread(() => { ((Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets[pfi]).Activate(); _addin.Host.Excel.Range($"'{pfi}'!A5").Select(); });
            // Removes the selected PFI and the portfolio rows its D and E links point to, so rows
            // 7 and 8 disappear.
            _addin.CallCom(Api, "DeletePfi", "A", "D", "E");
            // Only the three original positions remain; the resolved index and currency rows are
            // gone.
            Assert.Equal("A4=RU000ACOM019; A5=RU000ACOM027; A6=RU000ACOM035", Cells(portfolio, "A4:A9"));
            // The PFI row itself is cleared.
            Assert.Equal("", Cells(pfi, "A5:F5"));
            // Starting at row 4, a row whose E link now shows an empty cell is dropped: the former
            // row 5 that linked to PFI A9.
            _addin.CallCom(Api, "CleanupPortfolio", portfolio, "B", "E", 4);
            // The position whose PFI is gone (its link shows an empty cell) is removed.
            Assert.Equal("A4=RU000ACOM019; A5=RU000ACOM035", Cells(portfolio, "A4:A9"));

            // A zero dimension is refused with its message, before anything is read.
            _addin.CallCom(Api, "ResolvePfiPositions", pfi, "A5", portfolio, "A7", Date, 0.0, "D", "E", null, "", "E");
            // Messages collects what the add-in shows the user; the call stops with this text
            // before touching the sheets.
            Assert.Contains(_addin.Messages, m => m.EndsWith("Размерность (currencyDimension) указана неверно: она не может быть равна нулю."));
        }

        /// <summary>Deleting a PFI keeps the links of the other PFIs and their positions on the cells they moved to, so the cleanup keeps those positions.</summary>
        [Fact]
        public void DeletePfiKeepsTheLinksOfTheOtherPfis()
        {
            // Seed makes the portfolio's instrument codes known.
            Seed(_addin);
            _addin.WriteRecords("Indicator/List", false);
            _addin.WriteRecords("Moex/Options", false);
            // Two contracts on the same base, so each resolves to an RTSI and a RUB position.
            _addin.WriteRecords("Risk/PfiParams", true,
                new { isin = "RIH4", IsinBase = "RTSI", CurrencyCode = "RUB", ExpirationDate = "2024-03-15", LotSize = 1, Price = 100, Point = 2, CurrencyRate = 1, InstrumentType = 0 },
                new { isin = "RIM4", IsinBase = "RTSI", CurrencyCode = "RUB", ExpirationDate = "2024-06-14", LotSize = 1, Price = 100, Point = 2, CurrencyRate = 1, InstrumentType = 0 });
            // Sheet names without spaces still get quoted in the expected formulas, as the Cells
            // output shows.
            const string portfolio = "Позиции ПФИ", pfi = "ПФИ";
            Book(new[] { portfolio, pfi }, (portfolio, "A1", "Код"), (pfi, "A1", "Код"),
                (pfi, "A5", "RIH4"), (pfi, "B5", 5.0), (pfi, "C5", 100000.0), (pfi, "A6", "RIM4"), (pfi, "B6", 3.0), (pfi, "C6", 100000.0));
            // Both PFI rows, A5 and A6, are resolved in one call, each into its own pair of
            // position rows.
            _addin.CallCom(Api, "ResolvePfiPositions", pfi, "A5", portfolio, "A7", Date, 1000.0, "D", "E", null, "Из ПФИ {0}", "E");
            // As above, the selection on the PFI sheet tells DeletePfi which PFI to remove.
            _addin.OnExcelThread(() => { ((Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets[pfi]).Activate(); _addin.Host.Excel.Range($"'{pfi}'!A5").Select(); });

            // The links are formulas, so when rows are deleted Excel moves the references with the
            // cells they point to.
            _addin.CallCom(Api, "DeletePfi", "A", "D", "E");
            // Cleanup from row 7 keeps only positions whose link still shows a PFI; RIM4's rows
            // survive only if their links followed the move.
            _addin.CallCom(Api, "CleanupPortfolio", portfolio, "B", "E", 7);

            // RIM4 has moved up to row 5 and its positions to rows 7 and 8.
            Assert.Equal($"D5=~='{portfolio}'!$A$7; E5=~='{portfolio}'!$A$8", Cells(pfi, "D5:E6"));
            // The code column and the link column are read separately and joined, so a shifted or
            // lost row shows in either part.
            Assert.Equal($"A7=RTSI; A8=RUB; E7=~='{pfi}'!$A$5; E8=~='{pfi}'!$A$5", Cells(portfolio, "A7:A9") + "; " + Cells(portfolio, "E7:E9"));
        }

        /// <summary>
        /// Cloning OPR blocks per currency, holding back warnings during a bulk calculation, and
        /// filling the commodity list.
        /// </summary>
        [Fact]
        public void OprBlocksCommoditiesAndBulkWarnings()
        {
            // Portfolio currencies sit in column C from row 4, commodity flags in F, and the
            // report's header B1:D1 holds RUB, USD and EUR.
            const string portfolio = "Состав портфеля", report = "Сводный отчет", opr = "ОПР", template = "ОПР шаблон", commodities = "ОТР";
            // The OPR sheet already has a block in rows 1 and 2. The template's two rows are
            // copied for each new currency, and its formula =SUM(A2) is rewritten relative to the
            // row it lands on.
            Book(new[] { portfolio, report, opr, template, commodities },
                (portfolio, "A1", "Код"), (portfolio, "A4", "BRENT"), (portfolio, "C4", "USD"), (portfolio, "F4", true), (portfolio, "A5", "Сталь"), (portfolio, "C5", "EUR"),
                (portfolio, "F5", true), (portfolio, "A6", "BRENT"), (portfolio, "C6", "USD"), (portfolio, "F6", false),
                (report, "B1", "RUB"), (report, "C1", "USD"), (report, "D1", "EUR"), (opr, "A1", "ОПР"), (opr, "B2", 1.0),
                (template, "A1", "Блок"), (template, "B2", "=SUM(A2)"),
                (commodities, "A2", "Товар"), (commodities, "B2", "=LEN(A2)"), (commodities, "A3", "OLD1"), (commodities, "B3", 1.0), (commodities, "A4", "OLD2"));
            // A block of two template rows for each currency of the portfolio that the report's OPR row (3) lacks.
            Assert.Equal(2, _addin.CallCom(Api, "CloneOprBlocks", $"'{report}'!B1:D1", 3, portfolio, "C", 4, opr, "A", "B", template, 1, 2));
            // The blocks go after the existing rows at 3–4 and 5–6. Each header row links to its
            // currency's report column, and SUM(A2) becomes SUM(A4) and SUM(A6).
            Assert.Equal("A3=Блок; A4=~='Сводный отчет'!$C$1; B4=~=SUM(A4); A5=Блок; A6=~='Сводный отчет'!$D$1; B6=~=SUM(A6)", Cells(opr, "A3:B7"));
            // Report row 3 links each currency column to the B cell of its new block.
            Assert.Equal("C3=~='ОПР'!$B$4; D3=~='ОПР'!$B$6", Cells(report, "B3:D3"));
            // A second run finds every portfolio currency covered and adds no block, so repeating
            // the call changes nothing.
            Assert.Equal(0, _addin.CallCom(Api, "CloneOprBlocks", $"'{report}'!B1:D1", 3, portfolio, "C", 4, opr, "A", "B", template, 1, 2));

            // In a bulk calculation the warning about a currency the report lacks waits for its end.
            _addin.OnExcelThread(() => _addin.Host.Excel.Range($"'{portfolio}'!C5").Value = "CNY");
            // Between Start and Finish the warnings are collected instead of shown.
            _addin.CallCom(Api, "StartBulkCalculation");
            // No block is cloned for CNY, since the report has no column to link it to.
            Assert.Equal(0, _addin.CallCom(Api, "CloneOprBlocks", $"'{report}'!B1:D1", 3, portfolio, "C", 4, opr, "A", "B", template, 1, 2));
            Assert.DoesNotContain(_addin.Messages, m => m.Contains("форварды с валютами"));
            // Finishing shows the held warning, which was absent from Messages just before.
            _addin.CallCom(Api, "FinishBulkCalculation");
            Assert.Contains(_addin.Messages, m => m.StartsWith("Ошибка: В портфеле присутствуют форварды с валютами"));

            // The commodities of the flagged rows known to the dictionary replace the old list; the formula row above it is filled down.
            _addin.WriteRecords("Dictionary/CommodityCodes", false, new { UserCode = "BRENT", EfirCode = "OIL", PercentRiskType = 0, HasCommodityRisk = true });
            // The workbook name CommodityCode points at portfolio column G, where the EFIR codes
            // are written.
            _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Names.Add("CommodityCode", $"='{portfolio}'!$G:$G"));
            // Reads the portfolio from row 4, with codes in A and flags in F. Row 6's flag is
            // false, so only row 4 qualifies. The list on the commodities sheet is rewritten from
            // row 3, with column B's formula filled down.
            _addin.CallCom(Api, "FillCommodityList", portfolio, 4, "A", "B", "F", commodities, 3, "A", "B", "B");
            // Only the flagged row with a known code gets its code in G.
            Assert.Equal("G4=OIL", Cells(portfolio, "G4:G6"));
            // OLD1 and OLD2 are gone, and the header row's formula is copied to B3 as LEN(A3).
            Assert.Equal("A2=Товар; B2=~=LEN(A2); A3=OIL; B3=~=LEN(A3)", Cells(commodities, "A2:B5"));
        }

        /// <summary>
        /// One scenario row applied to a bond, a share in dollars and a PFI marked in column C.
        /// </summary>
        [Fact]
        public void StressScenarios()
        {
            // The scenario sheet's H3:I3 headers receive the position totals per type, and K3:L3
            // the PFI results per type.
            const string portfolio = "Портфель", stress = "Стресс-тест";
            // Portfolio: code, position, PFI mark, type, duration, convexity, currency; scenario: name, growth of state and corporate yields, currency and index falls.
            Book(new[] { portfolio, stress },
                (portfolio, "A4", "Bond"), (portfolio, "B4", 1000.0), (portfolio, "D4", "ГО"), (portfolio, "E4", 5.0), (portfolio, "F4", 30.0), (portfolio, "G4", "RUB"),
                (portfolio, "A5", "Share"), (portfolio, "B5", 200.0), (portfolio, "D5", "Акция"), (portfolio, "G5", "USD"),
                (portfolio, "A6", "Fwd"), (portfolio, "B6", 100.0), (portfolio, "C6", "x"), (portfolio, "D6", "Акция"), (portfolio, "G6", "RUB"),
                (stress, "H3", "ГО"), (stress, "I3", "Акция"), (stress, "K3", "Акция"), (stress, "L3", "ГО"),
                (stress, "A6", "Сценарий"), (stress, "C6", 0.02), (stress, "D6", 0.03), (stress, "E6", 0.1), (stress, "F6", -0.2));
            // Positions start at row 4 and the scenario at row 6. The four lists name the types
            // for state bonds, corporate bonds, shares and money. H4 and I4 show the totals by
            // type, and the marked PFI (100) is kept out of I4.
            _addin.CallCom(Api, "CalcStressScenarios", portfolio, 4, "B", "C", "D", "E", "F", "G", stress, 6, "C", "D", "E", "F", "H3:I3", "K3:L3",
                new object[] { "ГО" }, new object[] { "КО" }, new object[] { "Акция" }, new object[] { "Деньги" }, 4);
            // The bond: 1000 * (-5 * 0.02 + 0.5 * 30 * 0.02^2) = -94; the share in dollars: 200 * (-0.1 - 0.2) = -60; the PFI: 100 * -0.2; totals of the positions.
            Assert.Equal("H4=1000; I4=200; H6=-94; I6=-60; K6=-20; L6=0", Cells(stress, "H4:L6"));
        }

        /// <summary>
        /// Instruments described in the workbook answer risk questions without a DataHub record.
        /// </summary>
        [Fact]
        public void CustomInstrumentsOfTheWorkbook()
        {
            // Seed fills the usual caches, though neither XS code is among them.
            Seed(_addin);
            // A header row of field names and two instruments; only the bond has a risk group.
            Book(new[] { "Инструменты" }, ("Инструменты", "A1", "ISIN"), ("Инструменты", "B1", "FinToolType"), ("Инструменты", "C1", "ShortName"), ("Инструменты", "D1", "Issuer"),
                ("Инструменты", "E1", "NominalCurrency"), ("Инструменты", "F1", "TimingGroup"), ("Инструменты", "G1", "RiskGroup"),
                ("Инструменты", "A2", "XS0000000001"), ("Инструменты", "B2", "Облигация"), ("Инструменты", "E2", "USD"), ("Инструменты", "G2", "Средний риск"),
                ("Инструменты", "A3", "XS0000000002"), ("Инструменты", "B3", "Акция Обыкновенная"), ("Инструменты", "E3", "USD"));
            // The workbook name EfirCustomShares covers the header and both rows, and
            // LoadCustomInstruments reads from it.
            _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Names.Add("EfirCustomShares", "='Инструменты'!$A$1:$G$3"));
            // After the load, EfirHasPercentRisk returns 1 for the bond and 0 for the share.
            _addin.CallCom(Api, "LoadCustomInstruments");
            // The workbook's own instruments answer without the DataHub: a bond has the interest rate risk, a share not.
            Assert.Equal(new object[] { 1, 0 }, new[] { "XS0000000001", "XS0000000002" }.Select(isin => _addin.Call("EfirHasPercentRisk", isin, Date)));
        }

        /// <summary>
        /// Bulk loading of market risk data, after which the worksheet function needs no further
        /// request.
        /// </summary>
        [Fact]
        public void MarketRiskDataLoadedAhead()
        {
            // Seed puts Isin2 into the instruments cache that AddOrUpdate resolves against.
            Seed(_addin);
            _addin.WriteRecords("Indicator/List", false);
            // One active currency, USD, in the dictionary.
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 840, code = "USD", activity = 1 });
            // haspercentrisk = 2 is the value EfirHasPercentRisk returns below, read from this
            // load.
            _addin.WriteRecords("Risk/MarketRiskData", false, new { id = Isin2, fintooltype = "Облигация", haspercentrisk = 2, hasfondrisk = 0, hascommodityrisk = 0 });
            _addin.WriteRecords("Dictionary/CommodityCodes", false, new { UserCode = "BRENT", EfirCode = "OIL", PercentRiskType = 0, HasCommodityRisk = true });
            // Empty risk parameters and an empty calendar let the load finish without data for
            // them.
            _addin.WriteRecords("BridaZo/SelectRiskParamCache", false);
            _addin.WriteRecords("BridaZo/Calendar", true, new { TimeTableFields = new object[0] });
            // The workbook does without the liquidity adjustment: its data is not loaded.
            Book(new[] { "Лист" }, ("Лист", "A1", "не вычислять"));
            // The workbook name Корректировка_на_ликвидность points at a cell holding "не
            // вычислять", which turns the liquidity adjustment off.
            _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Names.Add("Корректировка_на_ликвидность", "='Лист'!$A$1"));
            // The instruments collection is created from the add-in assembly on the Excel thread
            // and filled before the load.
            var instruments = _addin.Create("RennoTra.RiskInstruments");
            _addin.Com(instruments, "AddOrUpdate", Isin2, Date);
            // Requests counted from here are the ones the load makes.
            var before = _addin.Requests.Count;
            // The load reports success with true; "511-П" is the same value the function call
            // below passes.
            Assert.True((bool)_addin.CallCom(Api, "LoadMarketRiskDataEx", instruments, Date, false, false, "511-П", 100));
            // No residual face value is requested, because the liquidity adjustment is off.
            Assert.DoesNotContain(_addin.Requests.Skip(before), r => r.StartsWith("POST /v2/Info/ResidualFaceValue"));
            // The function answers from what was loaded, without asking the service.
            var asked = _addin.Requests.Count;
            // The value 2 comes from the loaded MarketRiskData record.
            Assert.Equal(2, _addin.Call("EfirHasPercentRisk", Isin2, Date, "511-П"));
            // No InstrumentHasRisk request followed, so the answer came from memory.
            Assert.DoesNotContain(_addin.Requests.Skip(asked), r => r.StartsWith("POST /v2/Risk/InstrumentHasRisk"));
        }

        /// <summary>
        /// Formula fill-down, marks, export, copying and table refresh on the active workbook.
        /// </summary>
        [Fact]
        public void SheetHelpersAndTables()
        {
            // Column A holds the keys x, y, x in rows 2–4, and C holds 1, 2, 3. B2, D2 and E2 hold
            // the formulas to copy, D3 a typed 7 and E4 typed text.
            Book(new[] { "Расчет", "Валюты" }, ("Расчет", "A2", "x"), ("Расчет", "A3", "y"), ("Расчет", "A4", "x"), ("Расчет", "C2", 1.0), ("Расчет", "C3", 2.0),
                ("Расчет", "C4", 3.0), ("Расчет", "B2", "=SUM(C2)"), ("Расчет", "D2", "=SUM(C2,C2)"), ("Расчет", "D3", 7.0),
                ("Расчет", "E2", "=SUM(C2)"), ("Расчет", "E4", "свое"));
            // Type 4 is a string property; GetActiveWorkbookVersion returns its value "2.5".
            _addin.OnExcelThread(() => ((NetOffice.OfficeApi.DocumentProperties)_addin.Host.Excel.ActiveWorkbook.CustomDocumentProperties).Add("EfirTemplatesVersion", false, 4, "2.5"));
            Assert.Equal("2.5", _addin.CallCom(Api, "GetActiveWorkbookVersion"));

            // Keys in column A from row 2 decide which rows get B2's formula; A5 is empty, so B5
            // stays empty.
            _addin.CallCom(Api, "FillFormulas", "Расчет", "A", "B", "B", 2);
            Assert.Equal("B2=~=SUM(C2); B3=~=SUM(C3); B4=~=SUM(C4)", Cells("Расчет", "B2:B5"));
            // A value typed under an empty row is not a row to fill.
            _addin.CallCom(Api, "FillFormulas", "Расчет", "A", "E", "E", 2);
            Assert.Equal("E2=~=SUM(C2); E3=~=SUM(C3); E4=свое", Cells("Расчет", "E2:E5"));
            // The two texts are the marks left as cell comments: one for a filled formula, the
            // other for a typed value kept.
            _addin.CallCom(Api, "FillFormulasEx", "Расчет", "A", "D", "D", 2, "Авто", "Вручную");
            // The value typed over a formula stays, marked as such; the filled formula is marked as computed.
            Assert.Equal("D2=~=SUM(C2,C2); D3=7; D4=~=SUM(C4,C4) Вручную|Авто", Cells("Расчет", "D2:D5") + " "
                + _addin.OnExcelThread(() => string.Join("|", new[] { "D3", "D4" }.Select(a => _addin.Host.Excel.Range($"'Расчет'!{a}").Comment?.Text()))));

            // One cell per line, written in code page 866 and read back with it.
            var file = System.IO.Path.GetTempFileName();
            _addin.CallCom(Api, "SaveCellsToTxt", "'Расчет'!A2:A4", file, 866);
            Assert.Equal(new[] { "x", "y", "x" }, System.IO.File.ReadAllLines(file, System.Text.Encoding.GetEncoding(866)));
            // CopyAsString reads the selection, so A2:A4 is selected first.
            _addin.OnExcelThread(() => _addin.Host.Excel.Range("'Расчет'!A2:A4").Select());
            // The repeated x appears once: "x,y".
            _addin.CallCom(Api, "CopyAsString");
            Assert.Equal("x,y", _addin.OnExcelThread(() => System.Windows.Forms.Clipboard.GetText()));

            // The table that a ribbon command wrote is refreshed with the DataHub's new records.
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The fake service now lists only USD; clearing the cache makes the command read it.
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 1, code = "USD", iso_number = 840, activity = 1 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            // The command writes its table in the background, hence WaitUntil on the cells.
            var command = _addin.CallCom("RennoTra.AddinSystem", "CreateRibbonCommand", "CurrenciesDictionary");
            // Only the code field is kept, so the table is the single column A.
            _addin.Com(command, "SetParameter", "SelectedFields", new object[] { "code" });
            _addin.Com(command, "Execute", "Валюты");
            Assert.True(_addin.WaitUntil(() => Cells("Валюты", "A1:A3") == "A1=code; A2=USD"));
            // A second currency appears in the service, and the cache is cleared again so the
            // refresh sees it.
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 1, code = "USD", iso_number = 840, activity = 1 }, new { id = 3, code = "CNY", iso_number = 156, activity = 1 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            var sheet = _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Worksheets["Валюты"]);
            // RefreshListObject returns after rewriting, so the next assertion needs no wait.
            Assert.True((bool)_addin.CallCom(Api, "RefreshListObject", sheet));
            Assert.Equal("A1=code; A2=USD; A3=CNY", Cells("Валюты", "A1:A5"));
            // The records are replaced, not extended, so the refreshed table holds EUR alone.
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 4, code = "EUR", iso_number = 978, activity = 1 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CurrenciesCache");
            // RefreshAllListObjects does not finish before returning, so the result is waited for.
            _addin.CallCom(Api, "RefreshAllListObjects", Date);
            Assert.True(_addin.WaitUntil(() => Cells("Валюты", "A1:A5") == "A1=code; A2=EUR"));
            // A sheet of a new workbook has no table to refresh, and the answer is false.
            Assert.False((bool)_addin.CallCom(Api, "RefreshListObject", _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add().Worksheets[1])));
        }

        /// <summary>
        /// Each modal form the API opens is answered by SubmitForm and its result read back.
        /// </summary>
        [Fact]
        public void Dialogs()
        {
            // Seed fills the caches the time table settings form may read.
            Seed(_addin);
            // Returns a function that reads the result later, after SubmitForm has closed the form
            // the call opens.
            object Modal(string method, params object[] args)
            {
                object result = null;
                _addin.OnExcelThread(() => result = _addin.CallCom(Api, method, args));
                return new Func<object>(() => result);
            }
            // SubmitForm presses the form's default button, giving DialogResult 1 (OK) with "don't
            // ask" unchecked.
            var progress = (Func<object>)Modal("ShowProgressInterruptMsgBox", "Продолжить?", "Расчет");
            _addin.SubmitForm<RennoTra.Forms.ProgressInterruptMsgBox>();
            Assert.Equal((1, false), (((RennoTra.IProgressInterruptResult)progress()).DialogResult, ((RennoTra.IProgressInterruptResult)progress()).DontAskAnymore));

            // The default is 5 and the type Integer, so the typed "42" comes back as a boxed int.
            var query = (Func<object>)Modal("ShowQueryValueMsgBox", "Сколько?", "Ввод", 5, "Integer");
            _addin.SubmitForm<RennoTra.UI.Controls.QueryValueMsgBox>(f => Controls(f).OfType<System.Windows.Forms.TextBox>().First().Text = "42");
            Assert.Equal((1, (object)42), (((RennoTra.IQueryValueResult)query()).DialogResult, ((RennoTra.IQueryValueResult)query()).Value));
            // A value type the box does not know: its error is shown and the answer is Cancel.
            Assert.Equal(2, ((RennoTra.IQueryValueResult)_addin.CallCom(Api, "ShowQueryValueMsgBox", "Сколько?", "Ввод", 5, "Nope")).DialogResult);
            Assert.Contains(_addin.Messages, m => m.Contains("Неизвестный тип значения \"Nope\""));

            // Submitting without a choice returns 20 February 2024.
            var date = (Func<object>)Modal("ShowCalendar", new DateTime(2024, 2, 1), new DateTime(2024, 2, 20));
            (bool Covers, int DayPixels) calendar = default;
            _addin.SubmitForm<RennoTra.Forms.CalendarForm>(f => calendar = Calendar(f));
            Assert.Equal(new DateTime(2024, 2, 20), date());
            // The month leaves the buttons free and draws its days.
            Assert.False(calendar.Covers);
            Assert.True(calendar.DayPixels > 0);

            // The field list is passed by reference; reflection's Invoke writes the changed value
            // back into args[1].
            object[] args = { "Bond", "ID,NickName", "CPN", false };
            object chosen = null;
            // Called by reflection on a new EfirApi because the changed argument is read from the
            // array.
            _addin.OnExcelThread(() => chosen = typeof(EfirApi).GetMethod("ShowTimeTableSettingsForm").Invoke(new EfirApi(), args));
            _addin.SubmitForm<System.Windows.Forms.Form>();
            // Of the chosen fields the form keeps those of the bonds' calendar.
            Assert.Equal((true, "ID,EventType,EventDate"), ((bool)chosen, args[1]));
        }

        /// <summary>
        /// Whether the form's calendar covers its buttons, and the dark pixels it paints between its day names and its
        /// "today" line (the day numbers).
        /// </summary>
        private static (bool Covers, int DayPixels) Calendar(System.Windows.Forms.Form form)
        {
            // The form holds exactly one MonthCalendar, and Single fails otherwise.
            var calendar = form.Controls.OfType<System.Windows.Forms.MonthCalendar>().Single();
            // The protected OnPaint is invoked directly to draw the month into a bitmap the size
            // of the control.
            using var month = new System.Drawing.Bitmap(calendar.Width, calendar.Height);
            using (var graphics = System.Drawing.Graphics.FromImage(month))
                typeof(System.Windows.Forms.Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(calendar, new object[] { new System.Windows.Forms.PaintEventArgs(graphics, calendar.ClientRectangle) });
            // Counts pixels with red, green and blue all below 80 in the band from a third to
            // three quarters of the height. For a height of 300 that is rows 100 to 224.
            var days = Enumerable.Range(0, month.Width).SelectMany(x => Enumerable.Range(month.Height / 3, month.Height * 3 / 4 - month.Height / 3).Select(y => month.GetPixel(x, y)))
                .Count(p => p.R < 80 && p.G < 80 && p.B < 80);
            // Covers is true when the OK/Cancel/Help control's bounds overlap the calendar's.
            return (form.Controls.OfType<RennoTra.UI.Controls.OkCancelHelp>().Single().Bounds.IntersectsWith(calendar.Bounds), days);
        }

        /// <summary>
        /// Imports a portfolio file chosen in the file dialog into the template sheet and lists
        /// unknown codes on an errors sheet.
        /// </summary>
        [Fact]
        public void LoadCftFilesWritesTheChosenFilesPortfolio()
        {
            // Seed makes Isin1 known, while XX0000000001 stays unknown.
            Seed(_addin);
            _addin.WriteRecords("Dictionary/Currencies", false);
            // The file is written into the fixture server's data folder.
            var file = System.IO.Path.Combine(_addin.Server.DataFolder, "cft.xlsx");
            // NPOI writes the .xlsx without Excel.
            var source = new NPOI.XSSF.UserModel.XSSFWorkbook();
            var page = source.CreateSheet("Портфель");
            // Zero-based row 1 and column 1 is B2, the cell and date format passed to
            // LoadCftFiles.
            page.CreateRow(1).CreateCell(1).SetCellValue("10.01.2024");
            // Zero-based rows 3 and 4 are sheet rows 4 and 5, with the code in A and the quantity
            // in B.
            foreach (var (row, code, quantity) in new[] { (3, Isin1, 5.0), (4, "XX0000000001", 7.0) })
            {
                page.CreateRow(row).CreateCell(0).SetCellValue(code);
                page.GetRow(row).CreateCell(1).SetCellValue(quantity);
            }
            using (var fs = System.IO.File.Create(file))
                source.Write(fs);
            // Mono's file dialog opens in the folder it used last, or else on the desktop, which a fresh machine may not have.
            System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // The template rows hold stale codes, which the import replaces.
            Book(new[] { "Портфель" }, ("Портфель", "A4", "old"), ("Портфель", "A6", "stale"));
            // The book's name is kept because the import adds sheets and the active workbook can
            // change.
            var book = _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Name);

            // The file dialog is modal: the call returns once it is shown, and the import goes on once a file is chosen.
            _addin.CallCom(Api, "LoadCftFiles", "Портфель", 4, "ПФИ", 5, "B2", "dd.MM.yyyy", "dd.MM.yyyy", "B3", false, false);
            // The dialog is found by its title, the editable combo gets the path and Open is
            // clicked.
            _addin.OnExcelThread(() =>
            {
                var dialog = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().Last(f => f.Visible && f.Text == "Загрузка подасчётного портфеля в RennoTra");
                // Only the plain ComboBox with DropDown style is the file name box.
                Controls(dialog).OfType<System.Windows.Forms.ComboBox>().Single(c => c.GetType() == typeof(System.Windows.Forms.ComboBox) && c.DropDownStyle == System.Windows.Forms.ComboBoxStyle.DropDown).Text = file;
                // Button text may carry a "&" accelerator, so it is removed before comparing.
                Controls(dialog).OfType<System.Windows.Forms.Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            });
            string Sheet(string name, string range) => _addin.OnExcelThread(() => string.Join("; ", ((Worksheet)_addin.Host.Excel.Workbooks[book].Worksheets[name]).Range(range)
                .Cast<Range>().Where(c => c.Value != null).Select(c => c.AddressLocal(false, false) + "=" + Text(c.Value))));
            // Watched from this thread: a call queued while the dialog's loop ends would wait for a loop that no longer runs.
            // The Excel thread may change the books' list meanwhile: that read is retried.
            System.Threading.SpinWait.SpinUntil(() =>
            {
                // A second sheet appears once the import has written its errors sheet.
                try { return _addin.Host.Excel.Workbooks[book].Worksheets.Count > 1; }
                catch (InvalidOperationException) { return false; }
            }, 10000);
            // Extra time lets the import finish writing after the errors sheet appears.
            System.Threading.Thread.Sleep(1000);

            // The known code replaces the template's rows; the unknown one is listed on the errors sheet.
            Assert.Equal($"A4={Isin1}; B4=5", Sheet("Портфель", "A4:B6"));
            // The errors row names the file, the sheet, the unknown code and the reason.
            Assert.Equal("A2=cft.xlsx; B2=Портфель; C2=XX0000000001; D2=Инструмент не найден", Sheet("Ошибки загрузки ЦФТ", "A2:D2"));
        }

        /// <summary>
        /// Walks the control tree depth-first, each control followed by its descendants.
        /// </summary>
        private static IEnumerable<System.Windows.Forms.Control> Controls(System.Windows.Forms.Control c) =>
            c.Controls.Cast<System.Windows.Forms.Control>().SelectMany(ch => new[] { ch }.Concat(Controls(ch)));

        /// <summary>A new workbook with the sheets and the values of their cells (text starting with "=" is a formula).</summary>
        private void Book(string[] sheets, params (string Sheet, string Cell, object Value)[] cells) => _addin.OnExcelThread(() =>
        {
            // The new workbook becomes the active one, which Cells and the API calls read.
            var book = _addin.Host.Excel.Workbooks.Add();
            ((Worksheet)book.Worksheets[1]).Name = sheets[0];
            // Each further sheet is added after the last one, so sheets keep the given order.
            foreach (var name in sheets.Skip(1))
                ((Worksheet)book.Worksheets.Add(After: book.Worksheets[book.Worksheets.Count])).Name = name;
            // A string starting with "=" is set as a formula and anything else as a value, so
            // numbers stay numbers.
            foreach (var (sheet, cell, value) in cells)
                if (value is string f && f.StartsWith("="))
                    ((Worksheet)book.Worksheets[sheet]).Range(cell).Formula = f;
                else
                    ((Worksheet)book.Worksheets[sheet]).Range(cell).Value = value;
            ((Worksheet)book.Worksheets[1]).Activate();
            ((Worksheet)book.Worksheets[1]).Range("A1").Select();
        });

        /// <summary>The filled cells of a range of the active workbook: "A1=value" (a formula after "~").</summary>
        private string Cells(string sheet, string range) => _addin.OnExcelThread(() => string.Join("; ",
            ((Worksheet)_addin.Host.Excel.ActiveWorkbook.Worksheets[sheet]).Range(range).Cast<Range>().Where(c => c.Value != null || c.HasFormula is true)
                .Select(c => c.AddressLocal(false, false) + "=" + (c.HasFormula is true ? "~" + c.Formula : Text(c.Value)))));
    }
}
