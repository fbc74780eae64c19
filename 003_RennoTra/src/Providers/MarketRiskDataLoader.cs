/*
 * Warms the add-in's caches before a market risk calculation. LoadMarketRiskDataAsync first
 * fetches market risk records for all non-custom instruments in one batch and pushes each record
 * into several function caches. It then starts a set of warmup requests in parallel: PFI
 * parameters, option values, bond calendars, risk parameters, amortisations and option
 * underlyings, plus liquidity-related data when asked. The caller's thread is blocked until they
 * finish, while the Excel status bar shows progress. The shared IMemoryCache count is compared
 * before and after to log how many items the load added.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra;
using RennoTra.Caches;
using RennoTra.EfirFunctions;
using RennoTra.Log;
using RennoTra.Models;
using ExcelDna.Integration;
using NetOffice.ExcelApi;

namespace RennoTra.Providers
{
    internal partial class MarketRiskDataLoader
    {
        #region Private members

        private readonly IRiskApi _riskApi;
        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IOptionsCache _optionsCache;
        private readonly IClientAdapter _sessionProvider;
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly ICalendarProvider _calendarProvider;
        private readonly IMarketRiskDataProvider _marketRiskDataProvider;
        private readonly IEfirHistoryAggProvider _efirHistoryAggProvider;
        private readonly ILiqRatingParamsProvider _liqRatingParamsProvider;
        private readonly IFintoolsRiskGroupParamsProvider _fintoolsRiskGroupParamsProvider;
        private readonly IMemoryCache _memoryCache;
        private readonly IAddInLogger _logger;
        /// <summary>
        /// Risk parameter codes that CacheMissingRiskParamsAsync requests twice, once with false
        /// and once with true as the fourth argument of GetRiskParamsAsync.
        /// </summary>
        private static readonly string[] _riskParamsToWarmup = {"ISSUECUR", "ISSUERCUR", "ISSUERATE", "ISSUEDIVID", "ISSUERBANK", "ISSUERGOV", "ISSUERJURISD", "GUARANTEEDAMOUNTPCT"};

        #endregion Private members

        #region Public methods

        /// <summary>
        /// Only stores the dependencies. Every warmup below goes through these providers and
        /// caches, so their results are visible to later calculations.
        /// </summary>
        public MarketRiskDataLoader(IRiskApi riskApi, IInfoApi infoApi, IFinToolCache finToolCache, IOptionsCache optionsCache,
            IClientAdapter sessionProvider, IRiskGroupParamsProvider riskGroupParamsProvider, ICalendarProvider calendarProvider,
            IMarketRiskDataProvider marketRiskDataProvider,
            IEfirHistoryAggProvider efirHistoryAggProvider, ILiqRatingParamsProvider liqRatingParamsProvider,
            IFintoolsRiskGroupParamsProvider fintoolsRiskGroupParamsProvider, IMemoryCache memoryCache, IAddInLogger logger)
        {
            _riskApi = riskApi;
            _infoApi = infoApi;
            _finToolCache = finToolCache;
            _optionsCache = optionsCache;
            _sessionProvider = sessionProvider;
            _riskGroupParamsProvider = riskGroupParamsProvider;
            _calendarProvider = calendarProvider;
            _marketRiskDataProvider = marketRiskDataProvider;
            _efirHistoryAggProvider = efirHistoryAggProvider;
            _liqRatingParamsProvider = liqRatingParamsProvider;
            _fintoolsRiskGroupParamsProvider = fintoolsRiskGroupParamsProvider;
            _memoryCache = memoryCache;
            _logger = logger;
        }

        /// <summary>
        /// Returns false if the batch load yields null, a warmup task fails, or the user cancels;
        /// otherwise it returns true. The cancellation argument is an object: only a
        /// CancellationTokenSource passed in lets the caller stop the wait. Any other value gets a
        /// private source that nothing cancels.
        /// </summary>
        public async Task<bool> LoadMarketRiskDataAsync(RiskInstruments allInstruments, DateTime calcDate, bool offerEnable, bool useFrozenDates, string edition, bool hasLiquidity, string statusBarPrefix = null,
            string bankNormEdition = null, object positionOpenDate = null, object cancellation = null)
        {
            // Without connection settings nothing is loaded, yet the result is true, so callers
            // carry on as if the caches were warm.
            if (!_sessionProvider.IsConnectionSettingsAvailable())
            {
                _logger.Warn($"LoadMarketRiskData: {RS.NoDataHubParameters}");
                return true;
            }

            // Status bar updates happen only when statusBarPrefix passes Is(). The finally block
            // clears the bar under the same condition.
            var showStatus = statusBarPrefix.Is();
            var cancelSource = GetCancelSource(cancellation);
            var cancellationToken = cancelSource.Token;
            // positionOpenDate arrives as a raw object and becomes null when BaseParamsParser
            // cannot produce a date. It is then passed unchanged to every PutToCache that takes
            // it.
            var positionOpenDateNullable = BaseParamsParser.Parse<DateTime?>(positionOpenDate);
            var editions = new Editions
            {
                MarketRisk = edition,
                BankNorm = bankNormEdition
            };

            try
            {
                if (showStatus)
                    AppStatusBar(statusBarPrefix);

                // Custom instruments are skipped. The query is lazy, so Count() here and the ISIN
                // selection in LoadBatchMarketRiskDataAsync each enumerate it again.
                var instruments = allInstruments.Items.Where(v => !v.IsCustom);

                _logger.Info($"Начало пакетной загрузки справочников для {instruments.Count()} из {allInstruments.Count} инструментов");

                var countBefore = _memoryCache.Count;

                var marketRiskData = await LoadBatchMarketRiskDataAsync(instruments, calcDate, useFrozenDates, editions, positionOpenDateNullable);

                if (marketRiskData == null)
                    return false;

                var fintools = GetFintools(marketRiskData);

                // Only records that have a fintooltype and no error feed the liquidity and
                // risk-parameter requests. Ids are distinct and ordered.
                var codes = marketRiskData.Where(data => data.fintooltype != null && data.error.IsNone()).Select(s => s.id).AsDistinctOrderedList();

                //cache SelectFintoolCacheFieldsEx._RISKGROUP cache
                CachePfiParametrisation(marketRiskData);

                // Both warmup methods are iterators, so each request is started only when this
                // List constructor and AddRange enumerate them. All tasks are therefore already
                // running before the wait loop.
                var marketTasks = new List<Task>(WarmupMarketTasks(marketRiskData, fintools, codes));

                if (hasLiquidity)
                    marketTasks.AddRange(WarmupLiquidityTasks(marketRiskData, fintools, codes));

                var tasksArray = marketTasks.ToArray();

                // WaitAll returns false after each 1000 ms timeout, which refreshes the progress
                // text. It throws when the token is cancelled or when any task faults, and the
                // catch below handles both.
                while (!Task.WaitAll(tasksArray, 1000, cancellationToken)) // simpler WaitAny(tasks.ToArray()) don't wait all
                {
                    if (showStatus && !cancelSource.IsCancellationRequested)
                    {
                        // Progress counts only tasks that ran to completion. With 3 of 11 done it
                        // shows 3 / 11m = 27.3% under the P1 format. The decimal total avoids
                        // integer division.
                        var completed = tasksArray.Count(t => t.Status == TaskStatus.RanToCompletion);
                        var total = (decimal) tasksArray.Length;
                        AppStatusBar($"{statusBarPrefix}: {(completed / total):P1}");
                    }
                }

                _logger.Info($"Окончание пакетной загрузки справочников. {_memoryCache.Count - countBefore} элементов получено");

                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised after the user cancelled is logged as an interruption
                // rather than an error.
                if (cancelSource.IsCancellationRequested)
                    _logger.Info("Загрузка справочников прервана пользователем");
                else
                    _logger.ErrorException(RS.LoadMarketRiskData_Error, ex);

                return false;
            }
            finally
            {
                // Runs on every exit, including the early false return after a null batch load, so
                // a stale progress text is never left behind.
                if (showStatus)
                    AppStatusBar("");
            }

            // For records that are fintools, looks up each id in the fintool cache. It stores the
            // record's risk parameter values under the found fintoolid, id, date, frozen flag and
            // market-risk edition. Ids not found in the fintool cache are skipped.
            void CachePfiParametrisation(IEnumerable<MarketRiskDataFields> marketData)
            {
                var mrdFintools = marketData.Where(v => v.IsFintool()).ToDictionaryInvariant(v => v.id);
                _finToolCache.FindItems(mrdFintools.Keys.Select(v => new TypedId(v))).found.ForEach(
                    kvp =>
                    {
                        _fintoolsRiskGroupParamsProvider
                            .PutToCache(kvp.Value.fintoolid.Value, kvp.Key.Id, calcDate, useFrozenDates, editions.MarketRisk, mrdFintools[kvp.Key.Id].GetRiskParamValues());
                    });
            }

            IEnumerable<Task> WarmupMarketTasks(IEnumerable<MarketRiskDataFields> marketRiskData, IEnumerable<SelectFintoolCacheFieldsEx> fintools, List<string> codes)
            {
                // marketIds is a lazy distinct query shared by the PFI and option-value warmups;
                // each of them enumerates it on its own.
                var marketIds = marketRiskData.Where(d => d.IsNonSpot()).Select(d => d.id).Distinct();
                var bondIds = fintools.Where(f => f.IsBond()).Select(b => b.fintoolid.Value);

                yield return WarmupPfiParamsAsync(marketIds, calcDate, cancellationToken);
                yield return WarmupOptionValuesAsync(marketIds, calcDate, cancellationToken);
                // Calendar events are requested only for fintools that are bonds, for the three
                // event codes given.
                yield return _calendarProvider.GetCalendarAsync(bondIds, new[] { "CPN", "MTY", "CALL" });

                // cache SelectFintoolCacheFieldsEx._RISKGROUP cache
                yield return CacheMissingRiskParamsAsync(calcDate, codes, edition);
                yield return WarmupAmortisationsAsync(marketRiskData, calcDate, offerEnable, edition, cancellationToken);
                yield return WarmupOptionsParamsTask(calcDate, marketRiskData, useFrozenDates, editions, cancellationToken, positionOpenDateNullable);
            }

            // Liquidity warmups use non-null distinct ISINs from the fintool cache for residual
            // face value, and the filtered codes for the rest.
            IEnumerable<Task> WarmupLiquidityTasks(IEnumerable<MarketRiskDataFields> marketRiskData, IEnumerable<SelectFintoolCacheFieldsEx> fintools, List<string> codes)
            {
                var isins = fintools.Select(f => f.isincode).NoNulls().Distinct();

                // cache SelectFintoolCacheFieldsEx._RESERVED1 cache
                yield return WarmupResidualFaceValueCache(calcDate, isins, cancellationToken);
                yield return WarmupHistoryCache(calcDate, codes, cancellationToken); // cache SelectFintoolCacheFieldsEx._TRADE_MED_VOL
                yield return WarmupFrozenRiskParamsCache(codes, cancellationToken); // cache SelectFintoolCacheFieldsEx._BONDLIQ, _LIQUIDITY_QUOTE, _BASE_INSTRUMENT_LIQUIDITY_QUOTE
                yield return _liqRatingParamsProvider.GetLiqRatingParamsAsync(codes.ToTypedIds(), calcDate);
                yield return WarmupFairValueTask(calcDate, marketRiskData, cancellationToken);
            }
        }

        #endregion Public methods

        #region Load common data

        /// <summary>
        /// Returns without any request when none of the codes is in the fintool cache, even if some
        /// were not found.
        /// </summary>
        private async Task CacheMissingRiskParamsAsync(DateTime date, List<string> codes, string edition)
        {
            var tryGetFromCache = _finToolCache.FindItems(codes.ToTypedIds());

            if (!tryGetFromCache.found.Any())
                return;

            // Found items are re-keyed by their fintoolid with the "fintoolid" id type, and the
            // ids missing from the cache are appended as they are. The lazy result is enumerated
            // separately by each of the two calls below.
            var typedIds = tryGetFromCache.found.Values
                .NoNulls(f => f?.fintoolid)
                .Select(f => f.fintoolid.ToString())
                .ToTypedIds("fintoolid")
                .Concat(tryGetFromCache.notFound.Keys);

            // The two calls run one after the other, not in parallel, and differ only in the
            // fourth argument.
            await _riskGroupParamsProvider.GetRiskParamsAsync(typedIds, date, _riskParamsToWarmup, false, edition, false);
            await _riskGroupParamsProvider.GetRiskParamsAsync(typedIds, date, _riskParamsToWarmup, true, edition, false);
        }


        /// <summary> Пакетно прогревает кэш. </summary>
        [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
        private async Task<IEnumerable<MarketRiskDataFields>> LoadBatchMarketRiskDataAsync(IEnumerable<RiskInstrument> instruments, DateTime calcDate, bool useFrozenDates, Editions editions,  DateTime? positionOpenDate)
        {
            // Duplicates are removed before the request, so two positions on one ISIN cost one
            // lookup.
            var isins = instruments.Select(instrument => instrument.Isin).AsDistinctOrderedList();

            var marketRiskData = (await _marketRiskDataProvider.GetMarketRiskDataAsync(isins, calcDate, useFrozenDates, editions)).Values;

            // A null Values collection aborts the whole load; the caller then returns false.
            if (marketRiskData == null)
            {
                _logger.Error("GetMarketRiskData=NULL");
                return null;
            }

            // A short answer is only logged. Instruments without a record simply get no cached
            // entries.
            if (marketRiskData.Count() < isins.Count())
                _logger.Error($"GetMarketRiskData got {marketRiskData.Count()}, asked {isins.Count()}");

            foreach (var mrdFintool in marketRiskData)
            {
                // A record with no fintooltype and no error text is logged but still cached below
                // like any other.
                if (mrdFintool.fintooltype == null && string.IsNullOrEmpty(mrdFintool.error))
                    _logger.Error($"GetMarketRiskData({mrdFintool.id}) fintooltype=NULL");

                // Each record is pushed into eight function caches keyed by its id, so later
                // worksheet calls for the same parameters find data without another request.
                var code = mrdFintool.id;
                EfirRateForEquityRiskFunction.PutToCache(_memoryCache, code, editions.MarketRisk, mrdFintool); //вообще он не нужен; нужен EfirRateForEquityRiskFunction.Execute для дивидендных акций
                EfirRiskGroupFunction.PutToCache(_memoryCache, code, calcDate, useFrozenDates, editions, mrdFintool, positionOpenDate); // нужен RiskInstrument.GetPfiParamsAsync
                EfirNominalCurrencyFunction.PutToCache(_memoryCache, code, calcDate, editions.MarketRisk, mrdFintool); // нужен PriceProvider
                EfirHasPercentRiskFunction.PutToCache(_memoryCache, code, calcDate, editions.MarketRisk, mrdFintool); // нужен RiskInstrument
                CouponYieldProvider.PutToCache(_memoryCache, code, calcDate, editions.MarketRisk, mrdFintool); // PriceProvider
                CapitalAdequacyParamProvider.PutToCache(_memoryCache, code, calcDate, useFrozenDates, mrdFintool, editions, positionOpenDate); // не нужен
                Efir421QualifierFunction.PutToCache(_memoryCache, code, calcDate, useFrozenDates, mrdFintool); // не нужен
                EfirFairValueFunction.PutToCache(_memoryCache, code, calcDate, mrdFintool); // DiscountCurveProvider, VolatilityCurveProvider
            }
            // The records are sorted by id before being returned.
            return marketRiskData.OrderBy(data => data.id);
        }

        private IEnumerable<SelectFintoolCacheFieldsEx> GetFintools(IEnumerable<MarketRiskDataFields> marketRiskData)
        {
            // Only records that pass IsMrdFintool are looked up, and only ids found in the fintool
            // cache yield items.
            var typedIds = marketRiskData.Where(data => data.IsMrdFintool()).Select(s => s.id).ToTypedIds();
            return _finToolCache.FindItems(typedIds).found.Values;
        }

        #endregion Load common data

        #region Warmup tasks

        private static CancellationTokenSource GetCancelSource(object cancellation)
        {
            // A new source here is never cancelled from outside, so the wait loop then runs until
            // every task ends.
            return cancellation as CancellationTokenSource ?? new CancellationTokenSource();
        }

        private static void AppStatusBar(string text)
        {
            // QueueAsMacro runs the update later, when Excel can execute macros. The text may
            // therefore appear after the call returns, and updates keep their queue order.
            ExcelAsyncUtil.QueueAsMacro(() =>
            {
                // The Excel application wrapper is disposed right after the status bar is set.
                using var excel = ExcelAppExtensions.GetExcel();
                excel.StatusBar = text;
            });
        }

        private async Task<IEnumerable<MarketRiskDataFields>> WarmupAmortisationsAsync(IEnumerable<MarketRiskDataFields> marketRiskData, DateTime calcDate, bool offerEnable, string edition, CancellationToken cancellationToken)
        {
            // Only instruments that GetInstrumentsWithAmortisations picks are requested. Each gets
            // full history (currentOnly = false) for calcDate and the given edition.
            var repaymentsIds = marketRiskData.GetInstrumentsWithAmortisations();

            var requests = repaymentsIds.Select(symbol => new AmortisationsRequest
            {
                isin = symbol,
                currentOnly = false,
                date = calcDate,
                offerEnable = offerEnable,
                edition = edition
            });

            // The response is used only to log errors; the input records are returned unchanged.
            var response = (await _riskApi.GetAmortisationAsync(requests, cancellationToken));

            if (response.ErrorsCount > 0)
                _logger.Error($"GetAmortisationAsync {edition} {response.ErrorsCount} {response.Errors?.Values.Distinct().ToCommaDelimitedText()}");

            return marketRiskData;
        }

        /// <summary>
        /// Options are valued from their underlying assets, so the market risk data of the
        /// underlyings is loaded into the caches with the same calculation options.
        /// </summary>
        private async Task WarmupOptionsParamsTask(DateTime calcDate, IEnumerable<MarketRiskDataFields> marketRiskData, bool useFrozenDates,
            Editions editions, CancellationToken cancellationToken, DateTime? positionOpenDate)
        {
            // Only options that are present in the options cache contribute underlyings. Null
            // symbols are dropped and duplicates removed.
            var options = _optionsCache.FindItems(marketRiskData.Where(d => d.IsOption()).Select(d => d.id).ToTypedIds()).found.Values;
            var underlyings = options.Select(o => o.underlying_symbol).NoNulls().AsDistinctOrderedList();

            // Each underlying becomes a RiskInstrument with an empty date set and goes through the
            // same batch load, which fills the same function caches. Underlyings of those
            // underlyings are not followed.
            if (underlyings.Any() && !cancellationToken.IsCancellationRequested)
                await LoadBatchMarketRiskDataAsync(underlyings.Select(u => new RiskInstrument(u, new HashSet<DateTime?>())), calcDate, useFrozenDates, editions, positionOpenDate);
        }

        private Task<IEnumerable<PfiParamsResponseEx>> WarmupPfiParamsAsync(IEnumerable<string> isinIds, DateTime calcDate,
            CancellationToken cancellationToken)
        {
            // Every PFI request asks for the "Market" price type on calcDate.
            PfiParamsRequestEx PfiParamsRequestFromId(string symbol) =>
                new PfiParamsRequestEx
                {
                    date = calcDate,
                    isin = symbol,
                    moexPriceType = "Market"
                };
            
            var requests = isinIds.Select(PfiParamsRequestFromId);

            return _riskApi.GetPfiParamsAsync(requests, cancellationToken);
        }

        private Task<IEnumerable<OptionsFieldsEx>> WarmupOptionValuesAsync(IEnumerable<string> isinIds, DateTime calcDate,
            CancellationToken cancellationToken)
        {
            OptionValuesRequestEx OptionValuesRequestFromId(string symbol) =>
                new OptionValuesRequestEx
                {
                    date = calcDate,
                    id = symbol
                };

            var requests = isinIds.Select(OptionValuesRequestFromId);

            // Goes through the options cache rather than the risk API, one request per non-spot
            // id.
            return _optionsCache.FindValuesAsync(requests);
        }

        //fair value
        private Task<IEnumerable<FairValueResponseEx>> WarmupFairValueTask(DateTime calcDate,
            IEnumerable<MarketRiskDataFields> marketRiskData, CancellationToken cancellationToken)
        {
            // One request per symbol that IsinAndCurrencyIds yields. Prices are requested without
            // percent conversion and with accrued interest included, using the fixed settings
            // below.
            var requests = marketRiskData.IsinAndCurrencyIds().Select(symbol => new FairValueRequestEx
            {
                symbol = symbol,
                date = calcDate,
                ignoreAccruedInt = false,
                isCloseRegister = false,
                isPercent = false,
                priceType = "any",
                depth = 90
            });

            return _riskApi.GetFairValueAsync(requests, cancellationToken);
        }

        private Task WarmupResidualFaceValueCache(DateTime calcDate, IEnumerable<string> codes, CancellationToken cancellationToken)
        {
            // The local function runs at once when WhenAll's arguments are evaluated, so both
            // requests start together.
            Task WarmupFrozenResidualFaceValueCacheTask()
            {
                var tryGetFromCache = _finToolCache.FindItems(codes.ToTypedIds());

                if (!tryGetFromCache.found.Any())
                    return Task.CompletedTask;

                // Found fintools are requested by fintoolid, and ids missing from the fintool
                // cache are passed through unchanged.
                var requestFields = tryGetFromCache.found.Values
                    .NoNulls(f => f)
                    .Select(f => f.fintoolid.ToString())
                    .ToTypedIds("fintoolid")
                    .Concat(tryGetFromCache.notFound.Keys)
                    .Select(fintoolIds => new ResidualFaceValueRequest().WithFintoolId(fintoolIds)).ToList();

                return _infoApi.GetResidualFaceValueAsync(requestFields, cancellationToken);
            }

            // The first request asks by the given ISINs on calcDate, with absolute, not percent,
            // values.
            var residualFaceValueRequests = codes.Select(symbol => new ResidualFaceValueRequest
                {
                    date = calcDate,
                    id = symbol,
                    isCloseRegister = false,
                    isPercent = false
                })
                .ToList();

            // Completes when both requests finish; a fault in either makes the combined task
            // fault.
            return Task.WhenAll(
                _infoApi.GetResidualFaceValueAsync(residualFaceValueRequests, cancellationToken),
                WarmupFrozenResidualFaceValueCacheTask());
        }

        private Task WarmupHistoryCache(DateTime calcDate, IEnumerable<string> codes, CancellationToken cancellationToken)
        {
            // Each code gets daily averages over calcDate minus 30 days through calcDate. Fields
            // and Aggregations are paired by position, so all three fields are averaged.
            var efirHistoryAggRequests = codes.Select(symbol => new HistoryAggRequest
            {
                Isin = symbol,
                DateFrom = calcDate.AddDays(-30), DateTo = calcDate, Step = "1D",
                Fields = new[] { "VOL_ACC", "VAL_ACC", "DEAL_ACC" },
                Aggregations = new[] { "AVG", "AVG", "AVG" },
                TradeSite = null, IdIss = null
            });

            return _efirHistoryAggProvider.GetEfirHistoryAggAsync(efirHistoryAggRequests, calcDate, cancellationToken);
        }

        private Task WarmupFrozenRiskParamsCache(List<string> codes, CancellationToken cancellationToken)
        {
            // One frozen risk-group parameter request is sent per code, keyed only by ISIN.
            var frozenRiskGroupParamRequests = codes.Select(s => new FrozenRiskGroupParamRequest {isin = s});
            return _riskApi.GetFrozenRiskGroupParamsAsync(frozenRiskGroupParamRequests, cancellationToken);
        }

        #endregion Warmup tasks
    }
}
