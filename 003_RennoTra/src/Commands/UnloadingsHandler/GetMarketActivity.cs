/*
 * Builds an Excel market-activity report for a list of instrument codes, in two phases.
 * GetUpdateOptionsAsync resolves the codes through the instrument cache and fills one
 * MarketActivityRow per instrument. Each row holds bond market sums, listings and a daily-history
 * summary for every selected period and site, stored under a "period_site" key. CustomUpdate then
 * reads the saved settings and writes the report onto the bound worksheet: a date cell, an
 * optional period table, two header rows, and one data row per instrument. GetIdIssOnSite picks
 * the site's issue id in both phases, from the row's listings and a name lookup by ISIN.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.Caches;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Info;
using Common;

namespace RennoTra.Commands.UnloadingsHandler
{
    // The entire historical data will not be placed onto the worksheet, 
    // but only data for limited time ranges and user-selected fields from calculations displayed on Settings Form.
    internal class GetMarketActivity : BaseNonmodalCommand<IMarketActivitySettingsForm, MarketActivitySettings, CompanyGroupChainsFieldsCmd>, ICustomUpdateCommand
    {
        /// <summary>
        /// Services injected through the constructor and only read afterwards; the parallel lambdas
        /// in GetUpdateOptionsAsync share them.
        /// </summary>
        private readonly IAddInLogger _log;
        private readonly IBondApi _bondApi;
        private readonly IInfoApi _infoApi;
        private readonly IArchiveApi _archiveApi;
        private readonly IFinToolCache _finToolCache;
        private readonly ISubscriptionProvider _subscriptionProvider;
        private readonly ITradingInstrumentsProvider _instrumentsProvider;
        private readonly IResourceFieldsProvider _resourceFieldsProvider;

        public GetMarketActivity(IAddInLogger log, IInfoApi infoApi, IBondApi bondApi, IArchiveApi archiveApi, IFinToolCache finToolCache
            , ISubscriptionProvider subscriptionProvider, ITradingInstrumentsProvider instrumentsProvider, IResourceFieldsProvider resourceFieldsProvider)
        {
            _log = log;
            _infoApi = infoApi;
            _bondApi = bondApi;
            _archiveApi = archiveApi;
            _finToolCache = finToolCache;
            _subscriptionProvider = subscriptionProvider;
            _instrumentsProvider = instrumentsProvider;
            _resourceFieldsProvider = resourceFieldsProvider;
        }

        /// <summary>
        /// This override only checks the reference-data privilege. It blocks on the async check
        /// through Task.Run(...).Result and throws when the check returns false, leaving the form
        /// and settings untouched.
        /// </summary>
        protected override void SetForm(IMarketActivitySettingsForm form, MarketActivitySettings settings, NetOffice.ExcelApi.Worksheet worksheet)
        {
            if(!Task.Run(async () => await _subscriptionProvider.HasPrivilegeToViewReferenceDataAsync()).Result)
            {
                throw new Exception("Отсутствует подписка на справочник глобальных инструментов. Обратитесь в службу поддержки.");
            }
        }

        /// <summary>
        /// Defaults to today's date and Russian headers; every other setting keeps its type
        /// default.
        /// </summary>
        protected override MarketActivitySettings GetDefaultSettings(NetOffice.ExcelApi.Worksheet worksheet)
        {
            return new MarketActivitySettings
            {
                ReportDate = DateTime.Today.ToUnspecified()
                , Headers = Language.RUS
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(MarketActivitySettings settings)
        {
            // When TryFindItems fails, an empty option set is returned and no remote call is made.
            if(!_finToolCache.TryFindItems(settings.Codes, out var instruments))
            {
                return new ListObjectUpdateOptions(Enumerable.Empty<ListObjectUpdateOptions>());
            }

            MarketActivityReportConfig configSection = _resourceFieldsProvider.GetObject<MarketActivityReportConfig>();

            // Shared by the concurrent per-instrument lambdas and keyed through TypedIdComparer;
            // TryAdd keeps the first row stored for a key.
            ConcurrentDictionary<TypedId, MarketActivityRow> bondParams = new ConcurrentDictionary<TypedId, MarketActivityRow>(new TypedIdComparer());
            // The report date is relabelled as UTC without shifting the clock time; every period
            // start is counted back from it.
            var dateTo = DateTime.SpecifyKind(settings.ReportDate.Value, DateTimeKind.Utc);

            // Each instrument's row is built locally and added to bondParams only after all of its
            // fetches have completed.
            await instruments.Item1.ForEachAsync(async (instr, token) => {
                var row = new MarketActivityRow
                {
                    Id = instr.Key,
                    Instrument = instr.Value
                };

                // For bonds, market volume and value come from the first row of the date options
                // table. If ReportDate is null, that request uses today's UTC date.
                if(instr.Value.IsBond())
                {
                    DateParamsTableFieldsEx dateParamsTableFields = (await _bondApi.DateOptionsTableAsync(new DateOptionsTableRequestEx
                    {
                        symbol = instr.Key.Id,
                        date = settings.ReportDate ?? DateTime.UtcNow.Date,
                        FintoolId = instr.Value.fintoolid
                    }))
                        .Value?.FirstOrDefault();
                    if(dateParamsTableFields != null)
                    {
                        row.SumMarketVal = dateParamsTableFields.sum_mktval;
                        row.SumMarketVol = dateParamsTableFields.sum_mktvol;
                    }
                }

                // The listings, requested with statistics, feed GetIdIssOnSite when boards are
                // matched.
                var r = await _infoApi.FintoolListingAsync(new FintoolListingRequestEx
                {
                    id = instr.Value.fintoolid.Value.ToString(),
                    idType = "FINTOOLID",
                    date = settings.ReportDate,
                    withStat = 1
                });
                row.Listings = r.Value;

                // These trading-instrument names for the ISIN are what the site symbol suffixes
                // are matched against.
                List<(string NameRus, long IssId)> nameToIdIss = await GetInstrumentNamesAsync(instr.Key.Id);
                for(int p = 0; p < settings.SelectedPeriods.Length; p++)
                {
                    int periodId = settings.SelectedPeriods[p];
                    for(int s = 0; s < settings.SelectedSites.Length; s++)
                    {
                        int siteId = settings.SelectedSites[s];

                        // CalendarDays is indexed [site, period]. With CalendarDays[1, 0] = 30,
                        // site 1 in period 0 starts 30 days before dateTo.
                        DateTime dateFrom = dateTo.AddDays(-settings.CalendarDays[siteId, periodId]);

                        // Selected site ids index TradingSites directly, so each one must be a
                        // valid index into the config array.
                        TradingSite site = configSection.TradingSites[siteId];
                        long? issId = GetIdIssOnSite(site, row.Listings, nameToIdIss);
                        // When no issue id is found, the site is logged and skipped, and the row
                        // gets no report for this period and site.
                        if(issId == null)
                        {
                            _log.Warn($"Торговый инструмент для ISIN = '{instr.Key.Id}' на площадке '{site.NameRus}' не найден");
                            continue;
                        }

                        // Sites with official results end one day before the report date.
                        DateTime dateToSite = site.OfficialResults ? dateTo.AddDays(-1) : dateTo;
                        var report = await GetMarketActivityReportAsync(issId.Value, dateFrom, dateToSite, site.OfficialResults);
                        // The key joins period and site ids; period 2 with site 0 gives "2_0", the
                        // same key CustomUpdate builds to look the report up.
                        row.Reports.TryAdd($"{periodId}_{siteId}", report);
                    }
                }

                bondParams.TryAdd(instr.Key, row);

                return true;
            }, default(CancellationToken), 4);

            // Output follows the order of the distinct, typed codes. A code with no stored row
            // yields null, and CustomUpdate's OfType filter drops it.
            IEnumerable<MarketActivityRow> resultOptions = settings.Codes.FillTypesDistinct(_finToolCache).Select(code => bondParams.TryGetValue(code, out MarketActivityRow bondParameters) ? bondParameters : null);

            return new ListObjectUpdateOptions(resultOptions);
        }

        public void CustomUpdate(ListObjectBinding binding, ListObjectUpdateOptions options)
        {
            // Worksheet layout comes from the resource config; period and site ids in the settings
            // index its Periods and TradingSites arrays.
            MarketActivityReportConfig configSection = _resourceFieldsProvider.GetObject<MarketActivityReportConfig>();

            MarketActivitySettings settings = GetSettings(binding, null);
            var workSheet = binding.Worksheet;
            // The used rows are deleted first, unless new-sheet selection is explicitly true.
            if(binding.AllowNewSheetSelection != true)
            {
                workSheet.UsedRange.Rows.Delete();
            }

            var dateTo = DateTime.SpecifyKind(settings.ReportDate.Value, DateTimeKind.Utc);
            // Cell A1 holds the report date, and the layout continues from row 2.
            workSheet.Cells[1, 1].SetDate(dateTo);
            int row = 2;

            // The optional block has three parts: a row of site names starting in column B, then
            // one row per period with its day count and each site's start date, then a blank row.
            if(settings.ShowPeriods == true)
            {
                int col = 2;
                foreach(var site in settings.SelectedSites)
                {
                    var tradingSite = configSection.TradingSites[site];
                    workSheet.Cells[row, col].SetHeader(tradingSite.GetName(settings.Headers));
                    col++;
                }
                row++;

                foreach(var period in settings.SelectedPeriods)
                {
                    var reportPeriod = configSection.Periods[period];
                    var cell = workSheet.Cells[row, 1];
                    // A period of 30 days is labelled "period 30 days" with English headers.
                    cell.Value = settings.Headers == Language.RUS ? $"период {reportPeriod.Days} дней" : $"period {reportPeriod.Days} days";
                    cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignRight;

                    col = 2;
                    foreach(var site in settings.SelectedSites)
                    {
                        workSheet.Cells[row, col].SetDate(dateTo.AddDays(-settings.CalendarDays[site, period]));
                        col++;
                    }
                    row++;
                }
                row++;
            }

            int column = 1;
            // Common fields take the leading columns, each with a header merged over two rows.
            // After this loop, column points at the first period/site column.
            foreach(string commonField in configSection.CommonFields)
            {
                string name = configSection.GetField(commonField).GetName(settings.Headers);
                NetOffice.ExcelApi.Range cell = workSheet.Cells[row, column].Resize(rowSize: 2);
                cell.Merge();
                cell.Value = name;
                cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter;
                cell.VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter;
                column++;
            }

            // Each period and site pair gets one column per site field. The second header row
            // holds the field names, with the period's days filled into the {0} placeholder, and
            // the first row is merged across the block. A site with three fields starting at
            // column 3 merges columns 3 to 5, and the next block starts at 6.
            foreach(var period in settings.SelectedPeriods)
            {
                var reportPeriod = configSection.Periods[period];

                foreach(var site in settings.SelectedSites)
                {
                    int columnSite = column;
                    var tradingSite = configSection.TradingSites[site];

                    foreach(var fieldPath in tradingSite.Fields)
                    {
                        var reportField = configSection.GetField(fieldPath);
                        NetOffice.ExcelApi.Range range = workSheet.Cells[row + 1, column];
                        string fieldName = string.Format(reportField.GetName(settings.Headers), reportPeriod.Days);
                        range.SetHeader(fieldName);
                        range.ColumnWidth = 13;
                        column++;
                    }

                    string header = $"{reportPeriod.GetName(settings.Headers)} {tradingSite.GetName(settings.Headers)}";
                    NetOffice.ExcelApi.Range cell = workSheet.Cells[row, columnSite].Resize(columnSize: column - columnSite);
                    cell.Merge();
                    cell.Value = header;
                    cell.HorizontalAlignment = NetOffice.ExcelApi.Enums.XlHAlign.xlHAlignCenter;
                    cell.VerticalAlignment = NetOffice.ExcelApi.Enums.XlVAlign.xlVAlignCenter;
                }
            }

            // Only the row of field names is autofitted, because those names can wrap.
            workSheet.Rows[row + 1].AutoFit();

            // Data begins just below the two header rows.
            int r = row + 2;
            int c = 1;
            List<int> fillIndices = new List<int>();
            foreach(MarketActivityRow marketActivityRow in options.Data.OfType<MarketActivityRow>())
            {
                c = 1;
                {
                    string[] arrayCommonFields = configSection.CommonFields;
                    for(int index = 0; index < arrayCommonFields.Length; index++, c++)
                    {
                        string name = arrayCommonFields[index];
                        // Only ISIN and NAME get values. Any other common field leaves its cell
                        // empty but still advances c, which keeps the columns aligned with the
                        // headers.
                        switch(name.ToUpper())
                        {
                            case "ISIN":
                                workSheet.Cells[r, c].Value = marketActivityRow.Id.Id;
                                fillIndices.Add(c);
                                break;
                            case "NAME":
                                workSheet.Cells[r, c].Value = marketActivityRow.Instrument?.nickname ?? "(неизвестен)";
                                fillIndices.Add(c);
                                break;
                        }
                    }
                }

                // Period columns are written, and r is advanced, only for instruments whose
                // nickname is known.
                if(marketActivityRow.Instrument?.nickname != null)
                {
                    // Bond date-table sums take precedence; the instrument's own market sums are
                    // the fallback.
                    decimal? sumMarketVol = marketActivityRow.SumMarketVol ?? marketActivityRow.Instrument?.summarketvol;
                    decimal? sumMarketVal = marketActivityRow.SumMarketVal ?? marketActivityRow.Instrument?.summarketval;
                    var listings = marketActivityRow.Listings;
                    // The ISIN name list is fetched again here, blocking, because rows do not
                    // store it.
                    var nameToIdIss = Task.Run(async () => await GetInstrumentNamesAsync(marketActivityRow.Id.Id)).Result;

                    foreach(var period in settings.SelectedPeriods)
                    {
                        foreach(var site in settings.SelectedSites)
                        {
                            TradingSite tradingSite = configSection.TradingSites[site];

                            long? issId = GetIdIssOnSite(tradingSite, listings, nameToIdIss);
                            // When the site has no issue id, all of the site's columns are skipped
                            // so the next block stays under its header.
                            if(issId == null) { c += tradingSite.Fields.Length; continue; }

                            if(!marketActivityRow.Reports.TryGetValue($"{period}_{site}", out var report))
                                continue;

                            foreach(string periodFieldName in tradingSite.Fields)
                            {
                                var fieldDefinition = configSection.GetField(periodFieldName);
                                // Issue and market fields come from the instrument and are the
                                // same for every period. Any other field is read from the report
                                // by its name, so config names must match report members such as
                                // VOL_SUM. A missing value falls back to the field's NullValue,
                                // then to an empty string.
                                var value = periodFieldName switch
                                {
                                    "ISSUE_VOL" => marketActivityRow.Instrument.sumissuevol,
                                    "ISSUE_VAL" => marketActivityRow.Instrument.sumissueval,
                                    "MARKET_VOL" => sumMarketVol,
                                    "MARKET_VAL" => sumMarketVal,
                                    _ => report.GetPropertyValue(periodFieldName) ?? fieldDefinition.NullValue
                                } ?? "";

                                using(var tmp = workSheet.Cells[r, c])
                                {
                                    // Values that are not dates get text format before they are
                                    // written; date values keep the cell's existing format.
                                    if(!value.GetType().IsDate())
                                        tmp.NumberFormat = ExcelNumberFormat.Text;
                                    tmp.Value = value;
                                }
                                c++;
                            }
                        }
                    }

                    r++;
                }
            }

            // Only the ISIN and NAME columns recorded above are autofitted. fillIndices gains
            // entries on every row, so it holds repeats.
            workSheet.AutoFitColumns(fillIndices);
        }

        /// <summary>
        /// Embedded single quotes are doubled in the filter, and a null ISIN becomes ISIN=''.
        /// Instruments that are either of the two listed visibility states match. A null provider
        /// result gives an empty list.
        /// </summary>
        private async Task<List<(string NameRus, long IssId)>> GetInstrumentNamesAsync(string isin)
        {
            string whereCondition = $"ISIN='{isin?.Replace("'", "''")}' and VISIBLE in ('Архивный','Видимый')";
            var instruments = await _instrumentsProvider.GetInstrumentsAsync(whereCondition);
            return instruments?
                .Select(v => (NameRus: v.name, IssId: v.id))
                .ToList() ?? new List<(string NameRus, long IssId)>();
        }

        /// <summary>
        /// Boards are tried in config order. A numeric board is compared with id_exchange_tree, and
        /// any other board with boardid, ignoring case; the first listing found supplies id_iss.
        /// Symbol suffixes are checked afterwards, and a suffix match replaces the board result.
        /// For example, board "5" selects the listing whose id_exchange_tree is 5.
        /// </summary>
        private static long? GetIdIssOnSite(TradingSite site, IEnumerable<FintoolListingFields> listings, List<(string NameRus, long IssId)> nameToIdIss)
        {
            long? issId = null;

            if(site.Boards != null && site.Boards.Length > 0)
            {
                foreach(string board in site.Boards)
                {
                    FintoolListingFields listing;
                    if(int.TryParse(board, out int exchangeTreeId))
                    {
                        listing = listings.FirstOrDefault(l => l.id_exchange_tree == exchangeTreeId);
                    }
                    else
                    {
                        listing = listings.FirstOrDefault(l => string.Equals(l.boardid, board, StringComparison.OrdinalIgnoreCase));
                    }

                    if(listing is not null)
                    {
                        issId = listing.id_iss;
                        break;
                    }
                }
            }

            if(site.SymbolSuffixes != null && site.SymbolSuffixes.Length > 0)
            {
                foreach(string suffix in site.SymbolSuffixes)
                {
                    var item = nameToIdIss.FirstOrDefault(item => item.NameRus.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                    // A default tuple (null name, zero id) means FirstOrDefault found no name
                    // ending with the suffix.
                    if(item.NameRus != null || item.IssId != default)
                    {
                        issId = item.IssId;
                        break;
                    }
                }
            }

            return issId;
        }

        /// <summary>
        /// Daily history for one issue and date range is reduced to averages, sums, counts and the
        /// latest dates. Official history adds the high bid and low offer.
        /// </summary>
        private async Task<MarketActivityReport> GetMarketActivityReportAsync(long idIss, DateTime dateFrom, DateTime dateTo, bool officialResults)
        {
            List<decimal> bids = new List<decimal>();
            List<decimal> asks = new List<decimal>();
            List<decimal> prices = new List<decimal>();
            List<decimal> averagePrices = new List<decimal>();
            long volumeSum = 0;
            decimal valueSum = 0;
            long tradesCount = 0;
            DateTime? lastPriceDate = null;
            DateTime? lastWapDate = null;
            DateTime? lastBidAskDate = null;

            var request = new HistoryRequestEx
            {
                issId = idIss,
                dateFrom = dateFrom,
                dateTo = dateTo,
                step = "1D",
                official = officialResults,
                fields = officialResults ? Official : Anonymous,
                sort = "TIME=D"
            };

            MarketActivityReport result = new MarketActivityReport();

            // The local function updates the captured lists and totals for one history point.
            // Points without a time are ignored. Bid and ask are added only when present, but
            // BID_LAST and ASK_LAST copy the latest point's values even when those are null.
            void processField(DateTime? time, decimal? bid, decimal? ask, decimal? last, decimal? avge_prce,
                long? vol_acc, decimal? val_acc, long? deal_acc, decimal? highbid, decimal? lowoffer)
            {
                if(time == null) return;

                if(bid != null) bids.Add(bid.Value);
                if(ask != null) asks.Add(ask.Value);
                if(last != null)
                {
                    prices.Add(last.Value);
                    if(lastPriceDate == null || lastPriceDate < time)
                        lastPriceDate = time;
                }
                if(avge_prce != null)
                {
                    averagePrices.Add(avge_prce.Value);
                    if(lastWapDate == null || lastWapDate < time)
                        lastWapDate = time;
                }
                // Missing volume, value or deal counts add zero.
                volumeSum += vol_acc ?? 0;
                valueSum += val_acc ?? 0;
                tradesCount += deal_acc ?? 0;

                // Rows arrive sorted by time, newest first, so the first timed point normally sets
                // these values; later points replace them only when their time is later.
                if(lastBidAskDate == null || lastBidAskDate < time)
                {
                    lastBidAskDate = time;
                    result.BID_LAST = bid;
                    result.ASK_LAST = ask;

                    if(officialResults)
                    {
                        result.BID_HIGH = highbid;
                        result.ASK_LOW = lowoffer;
                    }
                }
            }

            // When the request fails, the fresh report is returned with no fields set.
            if(officialResults)
            {
                var response = await _archiveApi.HistoryOfficialAsync(request);
                if(response.Fail)
                    return result;

                foreach(var point in response.Value)
                {
                    processField(point.time, point.bid, point.ask, point.last, point.avge_prce, point.vol_acc, point.val_acc, point.deal_acc, point.highbid, point.lowoffer);
                }
            }
            else
            {
                var response = await _archiveApi.HistoryAsync(request);
                if(response.Fail)
                    return result;

                foreach(var point in response.Value)
                {
                    processField(point.time, point.bid, point.ask, point.last, point.avge_prce, point.vol_acc, point.val_acc, point.deal_acc, null, null);
                }
            }

            // Each average is a plain mean over the points that had the value, or null when none
            // did. Prices of 100.5 and 101.5 average to 101.
            result.WAP_AVG = averagePrices.Count > 0 ? averagePrices.Average() : default(decimal?);
            result.WAP_COUNT = averagePrices.Count;
            result.TRADE_COUNT = tradesCount;
            result.PRICE_AVG = prices.Count > 0 ? prices.Average() : default(decimal?);
            result.PRICE_COUNT = prices.Count;
            result.VOL_SUM = volumeSum;
            result.VAL_SUM = valueSum;
            result.WAP_DATE_LAST = lastWapDate;
            result.PRICE_DATE_LAST = lastPriceDate;
            result.BID_AVG = bids.Count > 0 ? bids.Average() : default(decimal?);
            result.ASK_AVG = asks.Count > 0 ? asks.Average() : default(decimal?);

            return result;
        }

        /// <summary>
        /// Holds one instrument's data between the two phases, built in GetUpdateOptionsAsync and
        /// read in CustomUpdate.
        /// </summary>
        private class MarketActivityRow
        {
            public TypedId Id { get; set; }
            public FintoolFieldsReduced Instrument { get; set; }
            public decimal? SumMarketVal { get; set; }
            public decimal? SumMarketVol { get; set; }

            public IEnumerable<FintoolListingFields> Listings { get; set; }
            /// <summary>
            /// Reports are keyed "period_site" and written concurrently, so a concurrent dictionary
            /// is used.
            /// </summary>
            public ConcurrentDictionary<string, MarketActivityReport> Reports { get; } = new ConcurrentDictionary<string, MarketActivityReport>();
        }

        /// <summary>
        /// Possible fields for history query
        /// </summary>
        internal static string[] Official => new string[] {
            "TIME", "AVGE_PRCE", "DEAL_ACC", "VOL_ACC", "VAL_ACC", "BID", "ASK", "LAST", "HIGHBID", "LOWOFFER"
        };

        /// <summary>
        /// Without HIGHBID and LOWOFFER in the field list, non-official reports leave BID_HIGH and
        /// ASK_LOW unset.
        /// </summary>
        internal static string[] Anonymous => new string[] {
            "TIME", "AVGE_PRCE", "DEAL_ACC", "VOL_ACC", "VAL_ACC", "BID", "ASK", "LAST"
        };
    }
}
