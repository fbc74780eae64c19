/*
 * Exposes an add-in facade over market-data services: it validates spreadsheet-style arguments,
 * forwards simple requests to the injected providers and assembles results for curve, spread, VaR,
 * union and market-activity calls. Synchronous members wrap async provider calls in Task.Run and
 * block on Result, while the async members await directly. GetMarketActivityAsync chains the
 * private helpers: it resolves each code through the cache, fetches listings and instrument names,
 * converts trading-day periods to calendar ranges, picks an ISS id for each site and aggregates
 * archive history into one report per site and period.
 */
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.SystemEx;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Archive;
using Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.Providers
{
    /// <summary>
    /// Holds no mutable state beyond the injected services, so calls do not depend on each other's
    /// order.
    /// </summary>
    public class BridaZoComProvider : IBridaZoComProvider
    {
        #region Fields
        private readonly IAddInLogger _logger;
        private readonly IBondCalcProvider _bondCalcProvider;
        private readonly IBondDateParamsProvider _bondDateParamsProvider;
        private readonly IGCurveProvider _gCurveProvider;
        private readonly IGSpreadProvider _gSpreadProvider;
        private readonly IInfoApi _infoApi;
        private readonly IInfoComProvider _infoProvider;
        private readonly IRatingsProvider _ratingsProvider;
        private readonly IResourceFieldsProvider _resourceFieldsProvider;
        private readonly IRiskProvider _riskProvider;
        private readonly IFinToolCache _finToolCache;
        private readonly IArchiveApi _archiveApi;
        private readonly ITradingInstrumentsProvider _tradingInstrumentsProvider;

        #endregion

        #region Constructor
        /// <summary>
        /// Stores every dependency as given; nothing is checked for null here, so a missing service
        /// only fails when a member that uses it is called.
        /// </summary>
        public BridaZoComProvider(IAddInLogger logger,
            IBondCalcProvider bondCalcProvider,
            IBondDateParamsProvider bondDateParamsProvider,
            IGCurveProvider gCurveProvider,
            IGSpreadProvider gSpreadProvider,
            IInfoApi infoApi,
            IInfoComProvider infoProvider,
            IRatingsProvider ratingsProvider,
            IResourceFieldsProvider resourceFieldsProvider,
            IRiskProvider riskProvider,
            IFinToolCache finToolCache,
            IArchiveApi archiveApi,
            ITradingInstrumentsProvider tradingInstrumentsProvider)
        {
            _logger = logger;
            _gCurveProvider = gCurveProvider;
            _bondCalcProvider = bondCalcProvider;
            _bondDateParamsProvider = bondDateParamsProvider;
            _ratingsProvider = ratingsProvider;
            _infoApi = infoApi;
            _infoProvider = infoProvider;
            _riskProvider = riskProvider;
            _gSpreadProvider = gSpreadProvider;
            _resourceFieldsProvider = resourceFieldsProvider;
            _finToolCache = finToolCache;
            _archiveApi = archiveApi;
            _tradingInstrumentsProvider = tradingInstrumentsProvider;
        }
        #endregion

        #region Methods
        public T GCurve<T>(DateTime date, double days) where T : IGCurvePoint, new()
        {
            // Runs the async curve lookup on the thread pool and blocks on Result, so a failure in
            // the provider reaches the caller wrapped in an AggregateException.
            return System.Threading.Tasks.Task.Run(async () =>
            {
                var result = await _gCurveProvider?.GetValues<T>(date, days);
                return result;
            }).Result;
        }

        public System.Threading.Tasks.Task<IEnumerable<Efir.DataHub.Models.Models.Info.EnumValuesFields>> GetEnumValuesAsync(string name)
        {
            // Always queries the ReferenceData dictionary, so only the enum name varies between
            // calls.
            return _infoProvider.GetEnumValuesAsync("ReferenceData", name);
        }

        public async System.Threading.Tasks.Task<IEnumerable<Efir.DataHub.Models.Models.Info.ClassificationFields>> GetSecQualifierAsync(int depth)
        {
            // ValueOrThrow turns a failed API response into an exception, so this method never
            // returns a partial result for a failed request.
            var result = (await _infoApi.ClassificationAsync(
                new ClassificationRequest() { dictionaryName = "ReferenceData", treeDepth = depth }))
                .ValueOrThrow();
            // Passes the classification rows through NoNulls keyed on fintooltype before returning
            // them.
            return result
                .NoNulls(v => v.fintooltype);
        }

        /// <summary>
        /// Market activity of the instruments: for each period (trading days back from the date)
        /// and each trading site where the instrument is listed, the activity report from the
        /// archive history. Sites and periods are the ids of the MarketActivityConfig and
        /// MarketActivityReportConfig resources.
        /// </summary>
        public async System.Threading.Tasks.Task<IEnumerable<MarketActivityRow>> GetMarketActivityAsync(TypedId[] instrumentsCodes, int[] sites, int[] periods, DateTime? date = null)
        {
            // Both resource configs are read on every call; sites are keyed by id in a dictionary,
            // while periods are a list searched by Id.
            var sitesConfig = _resourceFieldsProvider.GetObject<MarketActivityConfig>().TradingSites;
            var periodsConfig = _resourceFieldsProvider.GetObject<MarketActivityReportConfig>().Periods;
            // Validation runs before any remote call, so one bad site or period id rejects the
            // whole request with no partial output.
            var unknownSites = sites.Where(v => !sitesConfig.ContainsKey(v)).ToArray();
            if (unknownSites.Any())
                throw new ArgumentException("Некорректные торговые площадки: " + string.Join(", ", unknownSites), nameof(sites));
            var unknownPeriods = periods.Where(v => periodsConfig.All(p => p.Id != v)).ToArray();
            if (unknownPeriods.Any())
                throw new ArgumentException("Некорректные периоды: " + string.Join(", ", unknownPeriods), nameof(periods));

            // The time of day is dropped, so a date with a time component yields the same range as
            // the bare date.
            var dateTo = (date ?? DateTime.Today).Date;
            // The instrument of each code, null when the cache does not know it.
            var fintools = _finToolCache.FillTypes(instrumentsCodes).Select(v => v.Entity).ToArray();
            var rows = new List<MarketActivityRow>();
            // Zip pairs codes and cache results by position, relying on FillTypes returning one
            // entry per code in the same order.
            foreach (var (code, fintool) in instrumentsCodes.Zip(fintools, (c, f) => (c, f)))
            {
                if (fintool == null)
                {
                    // An unknown code still yields a row, with no nickname and no periods, so the
                    // output keeps one row for each input code.
                    rows.Add(new MarketActivityRow { Code = code.Id, Periods = Enumerable.Empty<MarketActivityRowPeriod>() });
                    continue;
                }

                // Listings and names are fetched once per instrument and reused for every period
                // and site below.
                var listings = await _infoProvider.FintoolListingAsync(new[] { code }, date, true);
                var names = await GetInstrumentNamesAsync(fintool.fintoolid);
                var rowPeriods = new List<MarketActivityRowPeriod>();
                foreach (var periodId in periods)
                {
                    // Converts the period's trading days to calendar days and counts back from
                    // dateTo inclusively; for a Wednesday and 5 trading days, GetCalendarDays
                    // returns 7, so dateFrom is the previous Thursday.
                    var dateFrom = dateTo.AddDays(1 - GetCalendarDays(dateTo, periodsConfig.First(p => p.Id == periodId).Days));
                    var reports = new List<MarketActivityReport>();
                    foreach (var siteId in sites)
                    {
                        var site = sitesConfig[siteId];
                        var issId = GetIdIssOnSite(site, listings, names);
                        // A site where the instrument cannot be matched is left out, so a period
                        // may hold fewer reports than there are sites.
                        if (issId == null)
                            continue;

                        // The archive is queried separately for each period and site, so the
                        // number of history requests is periods times matched sites per
                        // instrument.
                        var report = await GetMarketActivityReportAsync(issId.Value, dateFrom, dateTo, site.officialResults);
                        report.SiteId = siteId;
                        reports.Add(report);
                    }
                    rowPeriods.Add(new MarketActivityRowPeriod { Period = periodId, Reports = reports });
                }
                rows.Add(new MarketActivityRow { Code = code.Id, NickName = fintool.nickname, Periods = rowPeriods });
            }
            return rows;
        }

        public object[] GetVaRData(string id, DateTime date, double alpha = 0.99, int tVar = 10, bool curRisk = false, string[] fields = null, int modelId = -1, bool lastKnownData = true)
        {
            // PrepareCall receives this method's reflection info together with the raw arguments,
            // and the risk provider consumes the prepared call object.
            var call = MethodBase.GetCurrentMethod().PrepareCall(_logger, id, date, alpha, tVar, curRisk, fields, modelId, lastKnownData);
            return _riskProvider.GetVaRData(call);
        }

        public object[,] GetVaRMatrix(long? modelId, DateTime date, MatrixType matrixType, int[] riskFactors)
        {
            return _riskProvider.GetVaRMatrix(modelId, date, matrixType, riskFactors);
        }

        public decimal? GSpread(string id, DateTime calcDate, DateTime? curveDate, string yieldField)
        {
            var result = System.Threading.Tasks.Task.Run(async () =>
            {
                var gSpreadResult = await _gSpreadProvider.GetGSpread(new GSpreadRequest
                {
                    Id = id,
                    CalcDate = calcDate,
                    CurveDate = curveDate,
                    YieldField = yieldField
                });
                return gSpreadResult;
            }).Result;

            // The error is only logged; Value is returned either way, so the caller sees whatever
            // value the provider supplied alongside the error.
            if (!result.Error.IsNone())
            {
                _logger.Error($"Ошибка вычисления GSpread: {result.Error}");
            }

            return result.Value;
        }

        public bool CheckUnion(string oksmCode, string[] unions)
        {
            // Missing input is reported through the logger and a false result rather than an
            // exception.
            if (oksmCode.IsNone() || !unions.HasAny())
            {
                _logger.Error($"Не указан код страны или список объединений");
                return false;
            }

            var fields = _resourceFieldsProvider.GetFields<CountriesUnion>();
            var allOksm = fields.Select(v => v.OksmCode).Distinct();
            // The asterisk is added as an accepted union code so that it passes the existence
            // check below.
            var allUnion = fields.Select(v => v.UnionCode).Distinct().Concat(new[] { "*" });
            // A country that appears in no union row is treated as invalid, not as a plain
            // non-member.
            if (!allOksm.Any(c => c.EqualsInvariant(oksmCode)))
            {
                _logger.Error($"Указан некорректный код страны ({oksmCode}) или страна не входит ни в одно объединение");
                return false;
            }

            var notExistsUnions = unions.NotIn(allUnion);
            if (notExistsUnions.HasAny())
            {
                _logger.Error($"Указаны некорректные коды объединений: {notExistsUnions.Join(", ")}");
                return false;
            }

            // With rows (A, U1) and (B, U2), country A with unions [U2] gives false and with [U1,
            // U2] gives true; an asterisk gives true for any country that passed the checks above.
            return unions.Contains("*") || fields.Any(v => v.OksmCode.EqualsInvariant(oksmCode) && unions.Any(u => u.EqualsInvariant(v.UnionCode)));
        }

        public decimal[,] YCurve(DateTime? beginDate, DateTime endDate, string curveName = "RU", string typeYield = "Y", string typePeriod = "Y", decimal[] periods = null)
        {
            if (!periods.HasAny())
                throw new ArgumentException("Не задан массив периодов");
            if (curveName.IsNone())
                throw new ArgumentException("Не указан тип кривой");
            if (typeYield.IsNone())
                throw new ArgumentException("Не указан тип ставки");
            if (typePeriod.IsNone())
                throw new ArgumentException("Не указана единица времени");
            // Without a begin date the range is the single end date, giving a matrix with one row.
            var beginDateValue = beginDate ?? endDate;
            if (beginDateValue > endDate)
                throw new ArgumentException("Начальная дата должна быть меньше или равна конечной");

            // Upper-casing makes the curve name and both type codes case-insensitive for the
            // switch and the comparisons in YCurveRu.
            curveName = curveName.ToUpper();
            typeYield = typeYield.ToUpper();
            typePeriod = typePeriod.ToUpper();

            switch (curveName)
            {
                case "RU":
                case "RUB":
                case "GCURVE":
                    // Only the RU aliases produce data; the US and EU aliases are recognized but
                    // throw, and any other name throws a different message.
                    return System.Threading.Tasks.Task.Run<decimal[,]>(async () => await YCurveRu()).Result;
                case "US":
                case "USD":
                case "UST":
                    throw new ArgumentException("Указанный тип кривой еще не реализован");
                case "EU":
                case "EUR":
                case "ECBCURVE":
                    throw new ArgumentException("Указанный тип кривой еще не реализован");
                default:
                    throw new ArgumentException("Указанный тип кривой не поддерживается");
            }

            async System.Threading.Tasks.Task<decimal[,]> YCurveRu()
            {
                // Builds every calendar day from begin to end inclusive, weekends included; a
                // three-day range gives three rows.
                var days = Enumerable.Range(0, (endDate - beginDateValue).Days + 1).Select(d => beginDateValue.AddDays(d)).ToArray();
                decimal[,] curvData = new decimal[days.Length, periods.Length];
                for (int d = 0; d < days.Length; d++)
                {
                    for (int p = 0; p < periods.Length; p++)
                    {
                        // With period type Y each period is in years and becomes days by
                        // multiplying by 365, so 0.5 becomes 182.5; any other type passes the
                        // value through as days.
                        decimal t = typePeriod == "Y" ? periods[p] * 365 : periods[p];
                        // Points are fetched one at a time, so a matrix of D days by P periods
                        // makes D times P sequential awaits.
                        var pnt = await _gCurveProvider.GetValues<GCurvePoint>(days[d], (double)t);
                        // Yield type Y takes the y value of the point; any other type takes g.
                        curvData[d, p] = typeYield == "Y" ? pnt.y : pnt.g;
                    }
                }
                return curvData;
            }
        }

        /// <summary>
        /// Gives GetValues a concrete type that satisfies its new() constraint.
        /// </summary>
        private class GCurvePoint : IGCurvePoint
        {
            public decimal g { get; set; }
            public decimal y { get; set; }
        }

        private async System.Threading.Tasks.Task<List<(string Name, long Id)>> GetInstrumentNamesAsync(long? fintoolId)
        {
            // The id is placed into the filter text as is, so a null id produces an empty quoted
            // value.
            var filter = $"fintoolId='{fintoolId}' and VISIBLE in ('Архивный','Видимый')";
            var instruments = await _tradingInstrumentsProvider.GetInstrumentsAsync(filter);
            // A null answer from the provider becomes an empty list, so callers can search the
            // result without a null check.
            return instruments?.Select(v => (v.name, v.id)).ToList() ?? new List<(string Name, long Id)>();
        }

        private static int GetCalendarDays(DateTime endDate, int tradingDays)
        {
            // A weekend end date is moved back to Friday before counting, and the count is
            // measured from that Friday.
            if (endDate.DayOfWeek == DayOfWeek.Sunday)
                endDate = endDate.AddDays(-2);
            else if (endDate.DayOfWeek == DayOfWeek.Saturday)
                endDate = endDate.AddDays(-1);

            var beginDate = endDate;
            // Steps back one day per remaining trading day; landing on a Sunday jumps on to
            // Friday. Saturday is never reached this way, holidays are not considered, and a value
            // of 1 or less skips the loop and returns 1.
            for (var i = 0; i < tradingDays - 1; i++)
            {
                beginDate = beginDate.AddDays(-1);
                if (beginDate.DayOfWeek == DayOfWeek.Sunday)
                    beginDate = beginDate.AddDays(-2);
            }

            // The inclusive span in calendar days, e.g. Thursday to the next Wednesday gives 7.
            var result = (int)(endDate - beginDate).TotalDays + 1;
            return result;
        }

        private static long? GetIdIssOnSite(MarketActivitySiteConfig site, IEnumerable<Efir.DataHub.Models.Models.Info.FintoolListingFields> listings, List<(string Name, long Id)> nameToIdIss)
        {
            long? result = null;
            if (site.boards.HasAny() && listings.HasAny())
            {
                // Boards are tried in config order and the first board with a matching listing
                // wins.
                foreach (var board in site.boards)
                {
                    // A board that parses as an integer is first matched against the exchange tree
                    // id, and that match takes precedence over a case-insensitive board id match.
                    var boardFromExchangeTree = int.TryParse(board, out int exchangeTreeId)
                        && listings.FirstOrDefault(l => l.id_exchange_tree == exchangeTreeId) is Efir.DataHub.Models.Models.Info.FintoolListingFields fl1 ? fl1 : null;
                    var boardFromBoardId = listings.FirstOrDefault(l => string.Equals(l.boardid, board, StringComparison.OrdinalIgnoreCase)) is Efir.DataHub.Models.Models.Info.FintoolListingFields fl2 ? fl2 : null;

                    var foundListing = boardFromExchangeTree ?? boardFromBoardId;
                    if(foundListing != null)
                    {
                        result = foundListing.id_iss;
                        break;
                    }
                }
            }

            // The suffix search runs even when a board already matched, and a suffix hit replaces
            // that result.
            if(site.symbolSuffixes.HasAny())
            {
                foreach (var suffix in site.symbolSuffixes)
                {
                    // FirstOrDefault returns a default tuple when nothing matches, so a null name
                    // together with a zero id means no match.
                    if (nameToIdIss.FirstOrDefault(item => item.Name.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)) is var id && (id.Name != null || id.Id != 0))
                    {
                        result = id.Id;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Both field lists are identical; the request picks one by officialResults.
        /// </summary>
        static readonly string[] _officialResultsFields = new[] { "TIME", "AVGE_PRCE", "DEAL_ACC", "VOL_ACC", "VAL_ACC", "BID", "ASK", "LAST", "HIGHBID", "LOWOFFER" };
        static readonly string[] _archiveFields = new[] { "TIME", "AVGE_PRCE", "DEAL_ACC", "VOL_ACC", "VAL_ACC", "BID", "ASK", "LAST", "HIGHBID", "LOWOFFER" };

        async System.Threading.Tasks.Task<MarketActivityReport> GetMarketActivityReportAsync(long idIss, DateTime dateFrom, DateTime dateTo, bool officialResults)
        {
            List<decimal?> bids = new List<decimal?>();
            List<decimal?> asks = new List<decimal?>();
            List<decimal?> prices = new List<decimal?>();
            DateTime? lastPriceDate = null;
            List<decimal?> averagePrices = new List<decimal?>();
            DateTime? lastWapDate = null;
            long volumeSum = 0;
            decimal valueSum = 0;
            long tradesCount = 0;
            DateTime? lastBidAskDate = null;

            // Asks for daily rows sorted by time descending; for official results the upper bound
            // is moved back one day.
            var request = new HistoryRequestEx
            {
                issId = idIss,
                dateFrom = dateFrom,
                official = officialResults,
                step = "1D",
                sort = "TIME=D",
                dateTo = (officialResults
                    ? dateTo.AddDays(-1)
                    : dateTo),
                fields = officialResults ? _officialResultsFields : _archiveFields
            };

            var result = new MarketActivityReport();

            // Folds one history row into the running sums and lists; the totals are assigned to
            // the report after every row is processed.
            void arc(DateTime? time, decimal? bid, decimal? ask, decimal? last, decimal? avge_prce, long? vol_acc, decimal? val_acc, long? deal_acc, decimal? highbid, decimal? lowoffer)
            {
                // A row without a time is ignored completely, including its volumes and trade
                // counts.
                if (time == null)
                    return;

                if (bid != null)
                    bids.Add(bid.Value);
                if (ask != null)
                    asks.Add(ask.Value);

                if (last != null)
                {
                    prices.Add(last.Value);
                    if (lastPriceDate == null || lastPriceDate < time)
                        lastPriceDate = time;
                }
                if (avge_prce != null)
                {
                    averagePrices.Add(avge_prce.Value);
                    if (lastWapDate == null || lastWapDate < time)
                        lastWapDate = time;
                }

                volumeSum += vol_acc ?? 0L;
                valueSum += val_acc ?? 0.0m;
                tradesCount += deal_acc ?? 0L;

                // The latest-bid/ask fields come from the row with the newest time even when its
                // bid or ask is null, so a missing quote on the last day makes them null.
                if (lastBidAskDate == null || lastBidAskDate < time)
                {
                    lastBidAskDate = time;
                    result.BID_LAST = bid;
                    result.ASK_LAST = ask;

                    // High bid and low offer only exist in official results; the archive branch
                    // passes nulls for them.
                    if (officialResults)
                    {
                        result.BID_HIGH = highbid;
                        result.ASK_LOW = lowoffer;
                    }
                }
            }

            if (officialResults)
            {
                var res = await _archiveApi.HistoryOfficialAsync(request);
                // A failed request returns the fresh report without any aggregates set, and the
                // caller still assigns its site id.
                if(res.Fail)
                {
                    return result;
                }
                foreach (var row in res.Value)
                {
                    arc(row.time, row.bid, row.ask, row.last, row.avge_prce, row.vol_acc, row.val_acc, row.deal_acc, row.highbid, row.lowoffer);
                }
            }
            else
            {
                var res = await _archiveApi.HistoryAsync(request);
                if (res.Fail)
                {
                    return result;
                }
                foreach (var row in res.Value)
                {
                    arc(row.time, row.bid, row.ask, row.last, row.avge_prce, row.vol_acc, row.val_acc, row.deal_acc, null, null);
                }
            }

            // Averages are null when no value was seen; with last prices 10 and 12 and one
            // missing, PRICE_AVG is 11 and PRICE_COUNT is 2.
            result.WAP_AVG = averagePrices.Count > 0 ? averagePrices.Average() : null;
            result.WAP_COUNT = averagePrices.Count;
            result.TRADE_COUNT = tradesCount;
            result.PRICE_AVG = prices.Count > 0 ? prices.Average() : null;
            result.PRICE_COUNT = prices.Count;
            result.VOL_SUM = volumeSum;
            result.VAL_SUM = valueSum;
            result.WAP_DATE_LAST = lastWapDate;
            result.PRICE_DATE_LAST = lastPriceDate;
            result.BID_AVG = bids.Count > 0 ? (decimal?)bids.Average() : null;
            result.ASK_AVG = asks.Count > 0 ? (decimal?)asks.Average() : null;
            return result;
        }
        #endregion
    }
}
