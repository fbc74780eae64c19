/*
 * Serves credit risk, portfolio VaR and ES, and risk data looked up by instrument or company code.
 * The credit risk and VaR/ES are computed locally, a credit-risk portfolio can be read from a CSV
 * file, and the other lookups go to the risk API. Those remote lookups share one path. The
 * requested codes are resolved through the instrument or company cache. The distinct primary ids
 * go out in a single call, and only when at least one was found. UpdateRequestedCodes then ties
 * the rows back to the codes the caller asked for. Risk parameters are passed to the risk group
 * parameter provider, and VaR positions come from the VaR provider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BridaZo.Common.CreditRisk;
using BridaZo.Common.Models;
using BridaZo.Common.ValueAtRisk;
using DataHubAdapter;
using Efir.DataHub.Models.Requests.V2.Risk;
using MathNet.Numerics.Distributions;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Кредитный риск, VaR и ES портфеля, риск-параметры и классификации инструментов и компаний
    /// </summary>
    public class RiskComProvider : IRiskComProvider
    {
        /// <summary>
        /// Позиция портфеля кредитного риска, прочитанная из CSV-файла
        /// </summary>
        public class RiskPosition : IRiskData
        {
            public string Id { get; set; }
            public double Sum { get; set; }
        }

        private readonly IRiskApi _riskApi;
        private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
        private readonly IVarProvider _varProvider;
        private readonly IFinToolCache _fintoolCache;
        private readonly ICompaniesCache _companiesCache;
        private readonly IEfirMapper _mapper;

        public RiskComProvider(IRiskApi riskApi, IRiskGroupParamsProvider riskGroupParamsProvider, IVarProvider varProvider,
            IFinToolCache fintoolCache, ICompaniesCache companiesCache, IEfirMapper mapper)
        {
            _riskApi = riskApi;
            _riskGroupParamsProvider = riskGroupParamsProvider;
            _varProvider = varProvider;
            _fintoolCache = fintoolCache;
            _companiesCache = companiesCache;
            _mapper = mapper;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. The int groupsCalculation is
        /// cast directly to the library's GroupsCalculation enum, so it has to match one of that
        /// enum's values. The quantile is forwarded to CalculateCreditRisk unchanged.
        /// </summary>
        public Task<(double?, IEnumerable<CreditRisk710PGroup>)> CalculateCreditRiskAsync(IRiskData[] riskData, double quantile, double defaultProb = 0.1917, double recovery = 0.35,
            int groupsCalculation = 0)
        {
            var result = riskData.CalculateCreditRisk(quantile, defaultProb, recovery, (BridaZo.Common.CreditRisk.CreditRisk710P.GroupsCalculation)groupsCalculation);
            // A portfolio that could not be calculated gives no value and no groups.
            if (!result.Calculated)
                return Task.FromResult<(double?, IEnumerable<CreditRisk710PGroup>)>((null, Enumerable.Empty<CreditRisk710PGroup>()));

            // Each group is copied into CreditRisk710PGroup, keeping only DefaultsQty, Max and
            // Sum. ToList builds the copies once, so the caller does not re-run the projection
            // each time it enumerates the groups.
            var groups = result.Groups.Select(g => new CreditRisk710PGroup { DefaultsQty = g.DefaultsQty, Max = g.Max, Sum = g.Sum }).ToList();
            return Task.FromResult<(double?, IEnumerable<CreditRisk710PGroup>)>((result.RiskValue, groups));
        }

        public async Task<IEnumerable<RiskGroupParamValueEx>> GetRiskParamsAsync(TypedId[] typedIds, DateTime date, IEnumerable<string> riskParams, bool useFrozenDates, string edition, bool useCacheOnly)
        {
            // The provider returns a pair. Only the values are passed on; the second element is
            // discarded.
            var (values, _) = await _riskGroupParamsProvider.GetRiskParamsAsync(typedIds, date, riskParams, useFrozenDates, edition, useCacheOnly);
            return values;
        }

        /// <summary>
        /// Reads "Id" and "Sum" from a CSV file separated by ';' or ','. The mapping names the
        /// column of each: a header caption or a 1-based column number; by default Id is the first
        /// column and Sum the second. Rows without an Id or a number in Sum are skipped.
        /// </summary>
        public Task<IEnumerable<IRiskData>> ParseRiskPortfolioAsync(string csvFileName, bool hasHeader, Dictionary<object, object> mapping)
        {
            // Lines that fail Is() are dropped first, so both the separator test and the header
            // read the first kept line.
            var lines = File.ReadAllLines(csvFileName).Where(l => l.Is()).ToList();
            // The separator is chosen once, from the first kept line: any ';' there selects ';'
            // for the whole file, otherwise ','. It must be set before Split is first called,
            // because Split reads it. Example: a first line "ABC;1,5" gives ';', and the Sum cell
            // "1,5" later parses as 1.5.
            var separator = lines.FirstOrDefault()?.Contains(';') == true ? ';' : ',';
            // Without a header there are no captions to match, so a caption in the mapping fails
            // the lookup and throws; column numbers still work.
            var header = hasHeader && lines.Any() ? Split(lines[0]) : new string[0];

            // Finds the column index for one field. A mapping key matches the field name through
            // EqualsInvariant on its ToString. A value that parses as an int is a 1-based column
            // number, so "2" gives index 1. Any other value is looked up among the header
            // captions, and an unknown caption throws ArgumentException naming the field. If no
            // key matches, the default index is used.
            int ColumnIndex(string field, int defaultIndex)
            {
                var column = mapping == null ? null : mapping.FirstOrDefault(kv => kv.Key?.ToString().EqualsInvariant(field) == true).Value;
                if (column == null)
                    return defaultIndex;
                if (int.TryParse(column.ToString(), out var number))
                    return number - 1;
                var index = Array.FindIndex(header, h => h.EqualsInvariant(column.ToString()));
                return index >= 0 ? index : throw new ArgumentException($"В файле нет колонки \"{column}\" для поля {field}", nameof(mapping));
            }

            var idIndex = ColumnIndex(nameof(IRiskData.Id), 0);
            var sumIndex = ColumnIndex(nameof(IRiskData.Sum), 1);

            // The first line is skipped only when hasHeader is set. A row is kept when it has
            // enough cells for both indexes, its Id cell passes Is(), and its Sum cell parses as
            // an invariant-culture float once ',' is replaced by '.'. The Sum is parsed a second
            // time in the projection. ToList materialises the positions before the task is
            // returned, so all reading and parsing happen inside this call.
            IEnumerable<IRiskData> positions = lines.Skip(hasHeader ? 1 : 0)
                .Select(Split)
                .Where(cells => cells.Length > Math.Max(idIndex, sumIndex) && cells[idIndex].Is()
                                && double.TryParse(cells[sumIndex].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                .Select(cells => new RiskPosition
                {
                    Id = cells[idIndex],
                    Sum = double.Parse(cells[sumIndex].Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture)
                })
                .ToList();

            return Task.FromResult(positions);

            // Each cell is trimmed of whitespace and then of surrounding double quotes, so
            // "\"ABC\"" becomes ABC. Quotes are not treated as CSV quoting, so a separator inside
            // quotes still splits the cell.
            string[] Split(string line) => line.Split(separator).Select(c => c.Trim().Trim('"')).ToArray();
        }

        public async Task<IEnumerable<CorpInvestClassFieldsEx>> CorpInvestClassAsync(TypedId[] companiesTypedIds, DateTime date, DateTime? actualDate = null,
            CreditQuality creditQuality = CreditQuality.Investment, bool isConsider214FZ = true)
        {
            // The whole find result is kept, not just the found entries in Item1, because
            // UpdateRequestedCodes needs it to map rows back to the requested codes.
            var findResult = _companiesCache.FindItems(companiesTypedIds);
            // Distinct stops the same primary id from being sent twice when several requested
            // codes resolve to one company. With no ids the API is not called, and an empty
            // sequence still goes through UpdateRequestedCodes.
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            var rows = ids.Any()
                ? await _riskApi.CorpInvestClassAsync(ids, date, actualDate, creditQuality, isConsider214FZ).ValueOrThrow()
                : Enumerable.Empty<CorpInvestClassFieldsEx>();
            return rows.UpdateRequestedCodes(_companiesCache, companiesTypedIds, findResult);
        }

        /// <summary>
        /// The first column holds the instrument code, the second the position sum. VaR is the
        /// historical EMA estimate of the portfolio; ES is derived from it for the normal law.
        /// </summary>
        public async Task<IEnumerable<PortfolioRiskMeasures>> CalulateVarEsAsync(object[,] sourceArray, DateTime date, double alpha, int tVar)
        {
            // ParsePortfolio reports problems through Error instead of throwing. Any error text
            // stops the calculation with an ArgumentException on sourceArray.
            var parsed = ParsedPortfolioRows.ParsePortfolio(sourceArray);
            if (parsed.Error.Is())
                throw new ArgumentException(parsed.Error, nameof(sourceArray));

            // The same working days feed both the per-instrument lookup and the VarCalculator, so
            // both use one revaluation calendar.
            var workingDays = await _varProvider.GetWorkingDaysForRevaluationAsync(date);
            // Rows without a code are not sent. Positions for which no VarInstrument was built are
            // dropped, so they count in neither the VaR nor the revaluation.
            var positions = (await _varProvider.GetVarInstrumentsAsync(parsed.Rows.Where(v => v.Code.Is()), date, workingDays, alpha, tVar, false, false))
                .Where(v => v.VarInstrument != null)
                .ToList();

            var valueAtRisk = new VarCalculator(workingDays, positions, 0.95).GetValueAtRisk(date, alpha);
            // ES uses the normal-law ratio ES = VaR · φ(q) / ((1 − alpha) · q), where q is the
            // standard normal alpha-quantile. Example: alpha 0.99 gives q ≈ 2.326 and φ(q) ≈
            // 0.0267, so ES ≈ VaR · 0.0267 / 0.02326 ≈ 1.15 · VaR.
            var quantile = Normal.InvCDF(0, 1, alpha);

            // A single measures row is returned. Revaluation adds up each kept position's
            // revaluation of its SumRub on the date, and RiskFactors is left empty.
            return new[]
            {
                new PortfolioRiskMeasures
                {
                    ValueAtRisk = valueAtRisk,
                    ExpectedShortfall = valueAtRisk * Normal.PDF(0, 1, quantile) / ((1 - alpha) * quantile),
                    Revaluation = positions.Sum(v => v.VarInstrument.GetRevaluation(v.Position.SumRub, date)),
                    RiskFactors = new List<RiskFactorData>()
                }
            };
        }

        public async Task<IEnumerable<RuleHlaFieldsEx>> GetRuleHlaAsync(TypedId[] instrumentIds, DateTime? date, RuleHlaSourceName sourceName)
        {
            var findResult = _fintoolCache.FindItems(instrumentIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // RuleHlaSourceName.empty is sent as null, not as its name; any other value is sent as
            // its enum name.
            var rows = ids.Any()
                ? await _riskApi.RuleHLA(new RuleHlaRequest
                {
                    FintoolIds = ids,
                    Date = date,
                    SourceName = sourceName == RuleHlaSourceName.empty ? null : sourceName.ToString()
                }).ValueOrThrow()
                : Enumerable.Empty<RuleHlaFieldsEx>();
            return rows.UpdateRequestedCodes(_fintoolCache, instrumentIds, findResult);
        }

        public async Task<IEnumerable<CapitalAdequacyFinalizedFieldsEx>> GetCapitalAdequacyFinalizedAsync(TypedId[] instrumentIds, DateTime? date = null,
            bool funding = true, bool useFrozenDates = true, DateTime? positionOpenDate = null, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false,
            bool hasRisk647p = false, bool non2732uDepos = false, bool notDerecognizedSecurities = false, int creditQuality = 1, bool hasDefault = false,
            bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false)
        {
            var findResult = _fintoolCache.FindItems(instrumentIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // A missing date becomes today's date. All the flags are forwarded unchanged.
            var rows = ids.Any()
                ? await _riskApi.CapitalAdequacyFinalizedAsync(ids, date ?? DateTime.Today, funding, useFrozenDates, positionOpenDate, coveredBy646p, reorgPart,
                    hasMarketRisk511p, hasRisk647p, non2732uDepos, notDerecognizedSecurities, creditQuality, hasDefault, isBlocked, isSecuredDebt, isExceededInvestLimit).ValueOrThrow()
                : Enumerable.Empty<CapitalAdequacyFinalizedFieldsEx>();
            return rows.UpdateRequestedCodes(_fintoolCache, instrumentIds, findResult);
        }

        public async Task<IEnumerable<FiduciaryBoundariesFieldsEx>> GetFiduciaryBoundariesAsync(IEnumerable<TypedId> instrumentTypedIds, DateTime date)
        {
            var findResult = _fintoolCache.FindItems(instrumentTypedIds);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // Unlike the other lookups here, the API rows are mapped to
            // FiduciaryBoundariesFieldsEx through the mapper before the codes are restored.
            var rows = ids.Any()
                ? (await _riskApi.FiduciaryBoundariesAsync(ids, date).ValueOrThrow()).MapTo<FiduciaryBoundariesFieldsEx>(_mapper)
                : Enumerable.Empty<FiduciaryBoundariesFieldsEx>();
            return rows.UpdateRequestedCodes(_fintoolCache, instrumentTypedIds, findResult);
        }
    }
}
