/*
 * Builds value-at-risk instruments for portfolio positions and uses them for revaluation and
 * backtesting. For each position code it resolves an issuer id through the fintool cache and asks
 * the risk provider for VaR data. It then picks a share, currency or bond instrument by the risk
 * factor kind and loads the matching price, risk-factor and currency-rate histories, all bounded
 * by a working-day calendar built first. A failed history fetch, or in the share path a failed
 * rate fetch, leaves the instrument null, and null instruments are dropped before summing or
 * calculating. ArchiveHistoryAsync separately maps portfolio rows to exchange instruments and
 * fetches their archive history.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Expressions;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests;
using Efir.DataHub.Models.Requests.V2.Archive;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using Newtonsoft.Json;
using BridaZo.Common;
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;
using BridaZo.Common.ValueAtRisk;

namespace RennoTra.Providers
{
    /// <summary>
    /// Holds only readonly dependencies and constants, so an instance keeps no state between calls.
    /// </summary>
    public class VarProvider : IVarProvider
    {
        private readonly IAddInLogger _logger;
        private readonly IRiskProvider _riskProvider;
        private readonly IArchiveApi _archiveApi;
        private readonly IInfoApi _infoApi;
        private readonly ICurrencyRateProvider _currencyRateProvider;
        private readonly IFinToolCache _fintoolCache;

        /// <summary>
        /// Maps a risk factor number from the VaR data to the issuer id whose history serves as
        /// that factor's price series. A number absent from the map gives 0 through
        /// GetRiskFactorIdIss, and GetHistoryAsync then returns an empty list for it.
        /// </summary>
        private static readonly Dictionary<long, long> _riskFactorIdIss =
            new Dictionary<long, long>
            {
                {0, 0},
                {1, 2328},
                {2, 2653},
                {3, 32622},
                {4, 3013},
                {5, 3383},
                {6, 80115},
                {7, 164883},
                {8, 37018},
                {9, 34318},
                {10, 102898},
                {11, 98291},
                {12, 148830},
                {13, 102899},
                {14, 98293},
                {15, 1066080},
                {16, 125437},
                {17, 148831},
                {18, 98292},
                {19, 128756},
                {20, 128759},
                {21, 128758},
                {22, 128757},
                {23, 1306158},
                {24, 1108046},
                {25, 37675},
                {26, 37676},
                {27, 976760},
                {28, 37666},
                {29, 37670},
                {30, 37664},
                {31, 37667},
                {32, 126948},
                {33, 827413},
                {34, 1067965},
                {35, 1067973},
                {36, 1067981},
                {37, 1067962},
                {38, 1067963},
                {39, 1067972},
                {40, 1067982},
                {41, 1067984},
                {42, 116225},
                {43, 1067953},
                {184, 1424296},
                {185, 1424291},
                {189, 1424292},
                {190, 1424294},
                {191, 1424295}
            };
        
        /// <summary>
        /// Decay factor handed to every instrument built in this class.
        /// </summary>
        private readonly double _lambda = 0.95;

        public VarProvider(
            IAddInLogger logger,
            IRiskProvider riskProvider,
            IArchiveApi archiveApi,
            IInfoApi infoApi,
            IFinToolCache fintoolCache,
            ICurrencyRateProvider currencyRateProvider)
        {
            _logger = logger;
            _riskProvider = riskProvider;
            _archiveApi = archiveApi;
            _infoApi = infoApi;
            _fintoolCache = fintoolCache;
            _currencyRateProvider = currencyRateProvider;
        }

        /// <summary>
        /// Pairs each position with the instrument from GetVarInstrumentAsync. The instrument may
        /// be null when its data could not be built, so callers must filter on VarInstrument.
        /// </summary>
        public async Task<IEnumerable<PortfolioPositionVar>> GetVarInstrumentsAsync(
            IEnumerable<PortfolioPosition> rows,
            DateTime date,
            WorkingDays workingDays,
            double alpha,
            int tVar,
            bool curRisk,
            bool lastKnownData)
        {
            var allInstr = _fintoolCache.FindItems(rows.Select(v => v.Code).ToTypedIds());

            // Each row's pair is wrapped in a QueryResult, the type the fetcher's callback
            // returns; NoNulls then removes null values from the collected sequence.
            var result = (await AllPagesFetcher.FetchAsync(rows, async row =>
                {
                    var positionVar = new PortfolioPositionVar {Position = row};

                    var varInstr = await GetVarInstrumentAsync(row.Code, date, alpha, curRisk, tVar, workingDays);

                    positionVar.VarInstrument = varInstr;

                    return new QueryResult<PortfolioPositionVar>(positionVar);
                }))
                .Select(v => v.Value)
                .NoNulls();

            return result;
        }

        /// <summary>
        /// Sums each position's revaluation of SumRub at date, using a window from six months
        /// before date to one month after it. A parse error is thrown as an Exception, whereas
        /// GetExceedanceAsync logs it and returns NaN.
        /// </summary>
        public async Task<double> GetPortfolioRevaluationAsync(object[,] portfolio, DateTime date, double alpha,
            int tVar, bool curRisk)
        {
            var workingDays = await GetWorkingDaysForRevaluationAsync(date);

            var parsedPortfolio = ParsedPortfolioRows.ParsePortfolio(portfolio);

            if (parsedPortfolio.Error.Is())
                throw new Exception(parsedPortfolio.Error);

            // Only rows with a code are priced; rows without one never reach the VaR lookup.
            var exchTools = parsedPortfolio.Rows.Where(v => v.Code.Is());

            var instr = await GetVarInstrumentsAsync(exchTools, date, workingDays, alpha, tVar, curRisk, false);

            // Positions whose VarInstrument is null are skipped.
            var portfolioValue = instr.Where(pair => pair.VarInstrument != null).Sum(pair =>
                pair.VarInstrument.GetRevaluation(pair.Position.SumRub, date));

            return portfolioValue;
        }

        /// <summary>
        /// Returns an empty list for issuer id 0 and null when the archive call fails. Callers test
        /// only for null, so an empty list lets instrument building go on, while null stops it.
        /// </summary>
        public async Task<List<HistoryFullFields>> GetHistoryAsync(long issId, WorkingDays workingDays)
        {
            if (issId == 0)
                return new List<HistoryFullFields>();

            var dateFrom = workingDays.FirstDate;
            var dateTo = workingDays.LastDate;

            // The request bounds come from StartOfYear and EndOfYear of the window ends. Whatever
            // they add, the filter below keeps only points whose time lies between dateFrom and
            // dateTo.
            var historyResult = await _archiveApi.HistoryAsync(new HistoryRequestEx
            {
                dateFrom = dateFrom.StartOfYear(),
                dateTo = dateTo.EndOfYear(),
                issId = issId,
                step = "1D",
                official = true
            });

            if (historyResult.Unsuccessful(_logger, nameof(GetHistoryAsync)))
                return null;

            // Points without a time are dropped along with those outside the window.
            return historyResult.Value.Where(h =>
                    h.time.HasValue && h.time.IsInRange(dateFrom, dateTo)).Cast<HistoryFullFields>()
                .ToList();
        }

        /// <summary>
        /// Resolves a position code to an issuer id and its cache entry. A code that parses as a
        /// number is used as the id even when the cache also has an entry; otherwise the cached
        /// id_iss is used, or 0 when nothing is found.
        /// </summary>
        private (long IdIss, SelectFintoolCacheFieldsEx FinTool) GetIdIss(string id)
        {
            var fintool = _fintoolCache
                .FindItems(new[] {id}.ToTypedIds())
                .Item1.Values
                .FirstOrDefault();

            if (global::Common.BaseParamsParser.TryParse(id, out long idIss))
                return (idIss, fintool);

            return (fintool?.id_iss ?? 0, fintool);
        }

        /// <summary>
        /// The share check runs first, then the error check, then currency, then bond, and finally
        /// the share path with a risk-factor series. Returns null for an empty code, missing or
        /// erroneous VaR data, or a failed history request.
        /// </summary>
        private async Task<VarInstrument> GetVarInstrumentAsync(string code, DateTime date,
            double alpha, bool curRisk, int tVar, WorkingDays workingDays)
        {
            if (code.IsNone())
                return null;

            var (issId, fintool) = GetIdIss(code);

            // Sends the numeric issuer id when one was resolved and the raw code otherwise.
            var varData = await _riskProvider.GetVarDataAsync(new VaRDataRequest
            {
                ID = issId != 0 ? issId.ToString() : code,
                Date = date,
                Alpha = alpha,
                CURrisk = curRisk,
                TVar = tVar
            });

            // Share risk factors take their own path, which loads prices, the factor series and
            // currency rates concurrently and returns null if any of them fails.
            if (varData.IsShareRiskFactor())
            {
                var varInstrument = await GetShareAsync(varData, workingDays, issId);
                
                return varInstrument;
            }

            if (varData == null || !varData.Error.IsNone())
            {
                _logger.Error($"Не удалось получить массив VarData по коду {code}" +
                              (varData == null ? string.Empty : $": {varData.Error}"));
                return null;
            }

            // Rates become a date-keyed dictionary. A null list leaves currencyRates null, and
            // that null is passed to the instrument as it is.
            var currencyRatesList = await _currencyRateProvider
                .GetCurrencyRatesHistoryAsync(varData.CUR, "RUB", workingDays.FirstDate, workingDays.LastDate);
            var currencyRates = currencyRatesList?.ToDictionary(h => h.date, h => h.rate);

            // Currency risk factors need only the rates, so no price history is loaded for them.
            if (varData.IsCurrencyRiskFactor())
            {
                return new VarCurrencyInstrument(varData.CUR, Convert.ToInt32(varData.RF), workingDays, currencyRates,
                    _lambda);
            }

            // An unmapped factor number gives issuer id 0. GetHistoryAsync returns an empty list
            // for it, so the factor history is empty rather than null.
            var issIdRiskFactor = GetRiskFactorIdIss(varData.RF);

            var riskFactorPrices = await GetHistoryAsync(issIdRiskFactor, workingDays);

            if (riskFactorPrices == null)
                return null;

            var riskFactorHistory = new RiskFactorHistory
            {
                RiskFactorId = Convert.ToInt32(varData.RF),
                History = GetValueHistory(riskFactorPrices)
            };

            // Bond factors also need the bond's own history plus a duration series derived by
            // GetBondVarData.
            if (varData.IsBondRiskFactor())
            {
                // A failed history request returns null here, and then no instrument is built.
                var bondPrices = await GetHistoryAsync(issId, workingDays);

                if (bondPrices == null)
                    return null;

                var bond = GetBondVarData(fintool, bondPrices, riskFactorPrices, date);

                return new VarBondInstrument(varData.CUR, currencyRates, bond, riskFactorHistory, workingDays, _lambda);
            }

            // Every remaining factor kind is built as a share priced from the instrument's own
            // history, with the same null-on-failure rule.
            var bondPricesShare = await GetHistoryAsync(issId, workingDays);

            if (bondPricesShare == null)
                return null;

            return new VarShareInstrument(varData.CUR, workingDays, riskFactorHistory, GetValueHistory(bondPricesShare),
                currencyRates, _lambda);
        }

        /// <summary>
        /// Returns a history carrying a duration for the valuation date. The bond history is used
        /// as is when its last point on or before date has a modified duration. Otherwise
        /// FromBondHistory patches the latest such point within the past year, and only when none
        /// exists does FromRiskFactorHistory build one synthetic point from maturity and the factor
        /// yield. Null means neither source could be used.
        /// </summary>
        private static List<HistoryFullFields> GetBondVarData(SelectFintoolCacheFieldsEx fintool,
            List<HistoryFullFields> bondHistory, List<HistoryFullFields> riskFactorHistory, DateTime date)
        {
            if (bondHistory
                .LastOrDefault(h => h.time <= date)
                .HasModifiedDuration())
                return bondHistory;

            // Sets duration_n to the modified duration minus the years elapsed since that point,
            // divided by one plus its yield in percent. Example: modified duration 3.0, a point 73
            // days old (0.2 years) and last_yield 10 give 1 + 10/100 = 1.1, then 0.2 / 1.1 ≈ 0.18,
            // so duration_n ≈ 2.82.
            List<HistoryFullFields> FromBondHistory()
            {
                const int digit = 1;
                const int basis = 100;

                var bond = bondHistory
                    .LastOrDefault(h =>
                        h.time <= date && h.time > date.AddYears(-1) &&
                        h.HasModifiedDuration());

                if (bond == null)
                    return null;

                var modDuration = bond.GetModifiedDuration();
                var yearsToExpiry = Convert.ToDecimal((date - bond.time.Value).TotalDays) / 365;
                var lastYields = (digit + bond.last_yield / basis);
                var lastDiscountFactor = yearsToExpiry / lastYields;
                var durationN = modDuration - lastDiscountFactor;

                // The chosen point is changed in place, so the returned list is the same
                // bondHistory with one entry updated.
                bond.duration_n = durationN;

                return bondHistory;
            }

            // Builds a single point at date whose duration_n is the years to maturity divided by
            // one plus the factor's last yield in percent. Example: 730 days to maturity (2.0
            // years) and last_yield 8 give 2.0 / 1.08 ≈ 1.85.
            List<HistoryFullFields> FromRiskFactorHistory()
            {
                const int digit = 1;
                const int basis = 100;

                var rf = riskFactorHistory
                    .LastOrDefault(h => h.time <= date);

                if (rf == null || fintool?.endmtydate == null)
                    return null;

                // Requires fintool and its endmtydate to be present; without them null is
                // returned above.
                var yearsToExpiry = Convert.ToDecimal((fintool.endmtydate.Value - date).TotalDays) / 365;
                var lastYields = (digit + rf.last_yield / basis);
                var lastDiscountFactor = yearsToExpiry / lastYields;

                return new List<HistoryFullFields>
                {
                    new HistoryFullFields
                    {
                        duration_n = lastDiscountFactor,
                        time = date
                    }
                };
            }

            return FromBondHistory() ?? FromRiskFactorHistory();
        }

        /// <summary>
        /// All three fetches start before any of them is awaited, so they run concurrently. Result
        /// is read only after WhenAll has completed, so no read blocks. A null from any of the
        /// three gives a null instrument.
        /// </summary>
        private async Task<VarInstrument> GetShareAsync(VarDataResponse varData, WorkingDays workingDays,
            long issId)
        {
            var currency = varData.CUR;
            var currencyRatesTask = GetCurrencyRatesAsync(currency, workingDays);
            var riskFactorHistoryTask = GetShareRiskFactorHistoryAsync(varData, workingDays);
            var historyTask = GetHistoryAsync(issId, workingDays);

            await Task.WhenAll(currencyRatesTask, riskFactorHistoryTask, historyTask);

            var history = historyTask.Result;

            if (history == null)
                return null;

            var riskFactorHistory = riskFactorHistoryTask.Result;

            if (riskFactorHistory == null)
                return null;

            var currencyRates = currencyRatesTask.Result;

            if (currencyRates == null)
                return null;
            
            return new VarShareInstrument(
                currency,
                workingDays,
                riskFactorHistory,
                GetValueHistory(history), currencyRates, _lambda);
        }

        /// <summary>
        /// Backtests VaR. Builds one-day instruments (tVar 1) over the backtesting calendar and
        /// lets VarCalculator count exceedances at date for the given alpha and depth. Rows without
        /// a code are not filtered here; GetVarInstrumentAsync returns null for them and they are
        /// dropped below. A parse error is logged and yields NaN instead of throwing.
        /// </summary>
        public async Task<double> GetExceedanceAsync(
            object[,] portfolio,
            DateTime date,
            double alpha,
            bool curRisk,
            int backTestingDepth)
        {
            var parsedPortfolio = ParsedPortfolioRows.ParsePortfolio(portfolio);

            if (parsedPortfolio.Error.IsNone() == false)
            {
                _logger.Error(parsedPortfolio.Error);

                return double.NaN;
            }

            var workingDays = await GetWorkingDaysForBacktestingAsync(date, backTestingDepth);

            var pairs = await GetVarInstrumentsAsync(parsedPortfolio.Rows, date, workingDays, alpha, 1, curRisk,
                false);

            var calculator = new VarCalculator(
                workingDays,
                pairs.Where(v => v.VarInstrument != null),
                0.95 // Всегда использовать этот ламбда
            );

            var exceedance = calculator.GetExceedance(date, alpha, backTestingDepth);

            return exceedance;
        }

        /// <summary>
        /// The window runs from two years before date to one month after it.
        /// </summary>
        public Task<WorkingDays> GetWorkingDaysForBacktestingAsync(DateTime date, int depth)
        {
            return GetWorkingDaysAsync(date.AddYears(-2), date.AddMonths(1));
        }

        /// <summary>
        /// The window runs from six months before date to one month after it.
        /// </summary>
        public Task<WorkingDays> GetWorkingDaysForRevaluationAsync(DateTime date)
        {
            return GetWorkingDaysAsync(date.AddMonths(-6), date.AddMonths(1));
        }

        private static Dictionary<DateTime, double> GetValueHistory(List<HistoryFullFields> history)
        {
            return history
                .WithPreviousValues()
                .Select(rollingWindow => FillMissing(rollingWindow.Item1, rollingWindow.Item2))
                .ToDictionary(h => h.time.Value, h => Convert.ToDouble(h.last));
        }

        /// <summary>
        /// Changes current in place rather than copying it, so the source history list also ends up
        /// holding the filled value.
        /// </summary>
        private static HistoryFullFields FillMissing(HistoryFullFields previous, HistoryFullFields current)
        {
            if (current.last.HasValue || previous == null)
                return current;

            current.last = previous.last;

            return current;
        }

        /// <summary>
        /// Builds the calendar from the event dates that HolidaysAsync returns for the country and
        /// exchange ids on InfoApi, keeping only dates inside the window. ValueOrThrow makes a
        /// failed call an exception rather than an empty calendar.
        /// </summary>
        private async Task<WorkingDays> GetWorkingDaysAsync(DateTime from, DateTime to)
        {
            var workDays =
                (await _infoApi.HolidaysAsync(
                    new HolidaysRequest
                    {
                        BeginDate = from,
                        EndDate = to,
                        CountryId = InfoApi.RUSSIA_ID,
                        FininstId = InfoApi.MOEX_FININSTID
                    }).ValueOrThrow())
                .Where(row => row.event_date.IsInRange(from, to))
                .Select(v => v.event_date);

            return new WorkingDays(workDays);
        }

        /// <summary>
        /// Returns null for risk factor 0, so a share without a factor gets no instrument. Any
        /// other unmapped number yields a RiskFactorHistory with an empty History instead.
        /// </summary>
        private async Task<RiskFactorHistory> GetShareRiskFactorHistoryAsync(
            VarDataResponse varData,
            WorkingDays workingDays)
        {
            var riskFactorId = Convert.ToInt32(varData.RF);

            if (riskFactorId == 0)
                return null;

            var issIdRiskFactor = GetRiskFactorIdIss(riskFactorId);

            var riskFactorHistory = await GetHistoryAsync(issIdRiskFactor, workingDays);

            if (riskFactorHistory == null)
                return null;

            return new RiskFactorHistory
            {
                RiskFactorId = riskFactorId,
                History = GetValueHistory(riskFactorHistory)
            };
        }

        /// <summary>
        /// Any exception from the rate provider is logged and turned into null, which GetShareAsync
        /// treats as failure. The non-share path calls the provider directly, so there an exception
        /// propagates.
        /// </summary>
        private async Task<Dictionary<DateTime, double>> GetCurrencyRatesAsync(string code, WorkingDays workingDays)
        {
            try
            {
                var currencyRatesList = await _currencyRateProvider.GetCurrencyRatesHistoryAsync(code, "RUB", workingDays.FirstDate, workingDays.LastDate);
                var currencyRates = currencyRatesList?.ToDictionary(h => h.date, h => h.rate);
                
                return currencyRates;
            }
            catch (Exception)
            {
                _logger.Error($"Ошибка при получении курса {code}/RUB");

                return null;
            }
        }

        /// <summary>
        /// A null or unmapped factor number gives 0.
        /// </summary>
        private static long GetRiskFactorIdIss(long? rF) => rF.HasValue && _riskFactorIdIss.TryGetValue(rF.Value, out var id)
            ? id
            : 0;

        /// <summary>
        /// Fetches archive history once for each distinct pair of fintool id and history id in the
        /// portfolio. Rows with a positive ExchId are first matched to exchange instruments by
        /// fintool id and exchange. The instrument id is used when a match is found and the cached
        /// id_iss otherwise; rows that resolve to 0 are skipped.
        /// </summary>
        public async Task<IEnumerable<HistoryFullFieldsEx>> ArchiveHistoryAsync<T>(
            IVarPortfolio<T> portfolio,
            DateTime from,
            DateTime to,
            string step = "D",
            string sort = "TIME=D",
            bool official = false
        ) where T : IVarPortfolioRow
        {
            var rows = portfolio.ToList();

            var hasExchTools = _fintoolCache.FindItems(rows.Select(v => v.TypedId));

            // Adds one filter clause for each distinct fintool and exchange pair; rows missing
            // from the cache add none.
            var queryStrings = rows
                .Where(v => v.ExchId > 0)
                .Select(v =>
                    hasExchTools.Item1.TryGetValue(v.TypedId, out var fintool)
                        ? $"fintoolid={fintool.fintoolid} and exch={v.ExchId}"
                        : null).NoNulls().Distinct();

            var instruments = await AllPagesFetcher.FetchAllPages(new TradingInstrumentsRequest
                {
                    DbExpression = new Filter(InstrumentsFields.Expression)
                    {
                        Where = new And(queryStrings),
                        Columns = InstrumentsFields.List,
                        Joins = new List<Join> { JoinSelectFields.TypedId }
                    }
                },
                page => _infoApi.InstrumentsAsync(page));

            var allInstr = _fintoolCache.FindItems(rows.Select(v => v.TypedId));

            // Keyed by fintool id and exchange. ToDictionary throws if two instruments share a
            // key, and exch must have a value.
            var instrDict = instruments.Value
                .ToDictionary(v => new ValueTuple<long?, int>(v.fintoolId, v.exch.Value)/*fintoolid,exch*/,
                    v => v.id);

            // Step D asks for daily 1D data. Any other step asks for INF,INF and also forces
            // official data below.
            var dhStep = step.Equals("D", StringComparison.OrdinalIgnoreCase)
                ? ("1D", false)
                : ("INF,INF", true);

            var queries = rows
                .Select(v =>
                {
                    var fintool = allInstr.Item1.GetValueOrDefault(v.TypedId);

                    var id = instrDict.GetValueOrDefault(
                        new ValueTuple<long?, int>(fintool?.fintoolid ?? 0, v.ExchId),
                        fintool?.id_iss ?? 0);

                    return new ValueTuple<long?, long>(fintool?.fintoolid, id);
                })
                .Where(v => v.Item2 > 0).Distinct()
                .Select(v => new HistoryRequestEx
                {
                    dateFrom = from,
                    dateTo = to,
                    official = official || dhStep.Item2,
                    sort = sort,
                    step = dhStep.Item1,
                    issId = v.Item2,
                    FintoolId = v.Item1,
                }).ToList();

            // Each request runs through FetchAsync, and ValueOrThrow, given this method's name,
            // turns a failed result into an exception.
            return await queries.FetchAsync(q => _archiveApi.HistoryAsync(q)).ValueOrThrow(nameof(ArchiveHistoryAsync));
        }
    }
}
