/*
 * Runs stress scenarios over a portfolio supplied as 2D object arrays, with an optional parallel
 * column of PFI marks. Rows without an instrument and scenarios without a name are dropped.
 * Instruments are resolved through the fin tool cache, and the distinct IDs are sent to three
 * providers for yields, instrument type and nominal currency. One PortfolioModel is built per
 * remaining row and passed with the scenarios to StressCalculator. Results come back as
 * runtime-generated types with one double property per instrument-type name: per-instrument rows,
 * PFI rows and a single totals row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using BridaZo.Common.StressCalculator;

namespace RennoTra.Providers
{
public class StressTestProvider : IStressTestProvider
{
    private readonly IElrolorYieldsProvider _efirYieldsProvider;
    private readonly IRiskGroupParamsProvider _riskGroupParamsProvider;
    private readonly INominalCurrencyProvider _nominalCurrencyProvider;

    private readonly IFinToolCache _finToolCache;

    public StressTestProvider(IElrolorYieldsProvider efirYieldsProvider, IRiskGroupParamsProvider riskGroupParamsProvider,
        INominalCurrencyProvider nominalCurrencyProvider, IFinToolCache finToolCache)
    {
        _efirYieldsProvider = efirYieldsProvider;
        _riskGroupParamsProvider = riskGroupParamsProvider;
        _nominalCurrencyProvider = nominalCurrencyProvider;
        _finToolCache = finToolCache;
    }

    private class StressPortfolio
    {
        public string Instrument { get; set; }
        public double Position { get; set; }
        public string Pfi { get; set; }
    }

    private class StressScenario
    {
        public string ScenarioName { get; set; }
        public double StateBondGrowth { get; set; }
        public double CorpBondGrowth { get; set; }
        public double CurrencyFall { get; set; }
        public double IndexFall { get; set; }
    }

    /// <summary>
    /// Runtime result types derive from this, so every row carries at least a scenario name.
    /// </summary>
    public abstract class BaseStressResult
    {
        public string ScenarioName { get; set; }
    }

    public async Task<(IEnumerable<BaseStressResult> instruments, IEnumerable<BaseStressResult> pfisDetails,
            IEnumerable<BaseStressResult> pfis)>
        CalcStressScenariosAsync(object[,] portfolioArray,
            object[,] pfiArray,
            object[,] scenariosArray,
            DateTime date,
            string edition,
            string[] instrTypes,
            string[] pfiInstrTypes,
            string[] gBondTypes,
            string[] cBondTypes,
            string[] shareTypes,
            string[] moneyTypes)
    {
        // Marks are read for every portfolio row, before any filtering, so position i in pfiData
        // is row i of portfolioArray.
        var pfiData = FillPfiData();
        // ForEach runs before the Where, so index i counts every row, matching the PFI marks.
        var stressPortfolio = portfolioArray
            .ToModel<StressPortfolio>().ForEach((v, i) => v.Pfi = pfiData[i])
            .Where(v => v.Instrument.Is());

        // Scenarios with an empty name are skipped. The result rows later pair with scenarioModel
        // in this same order.
        var stressScenario = scenariosArray
            .ToModel<StressScenario>().Where(v => v.ScenarioName.Is());

        var scenarioModel = stressScenario
            .Select(v => new ScenarioModel
            {
                CorporateBondGrowth = v.CorpBondGrowth,
                StateBondGrowth = v.StateBondGrowth,
                CurrencyFall = v.CurrencyFall,
                IndexFall = v.IndexFall
            })
            .ToArray();

        // One TypedId per filtered portfolio row, in the same order. The Zip below depends on this
        // alignment.
        var typedIds = _finToolCache.FillIdsTypes(stressPortfolio.Select(v => new TypedId(v.Instrument))).ToArray();

        // The providers get each instrument once, even if it appears on several portfolio rows.
        var distinctIds = typedIds.Distinct().ToArray();

        // The lookups use TypedIdComparer. A provider returning two rows for one ID would make
        // ToDictionary throw.
        var yields = (await _efirYieldsProvider.GetYieldsAsync(distinctIds, date)).ToDictionary(
            v => v.GetTypedId(), new TypedIdComparer());
        var fintoolTypes = (await _riskGroupParamsProvider.GetRiskParamsAsync(distinctIds, date,
            new[] { "FinToolType" }, true, marketRiskEdition: edition)).Item1.ToDictionary(v => v.GetTypedId(),
            new TypedIdComparer());

        var currencies = (await _nominalCurrencyProvider.GetNominalCurrenciesAsync(distinctIds, date, edition));

        var currenciesDict = currencies.ToDictionary(v => v.GetTypedId(), new TypedIdComparer());

        // Missing data does not fail the row. Currency and instrument type become null, and
        // duration and convexity become 0 when there is no yield or the field is null.
        PortfolioModel ToPortfolioModel(StressPortfolio item, TypedId id)
        {
            var m = new PortfolioModel
            {
                Position = item.Position,
                PfiMark = item.Pfi,
                Currency = currenciesDict.GetValueOrDefault(id)?.Currency,
                InstrumentType = fintoolTypes.GetValueOrDefault(id)?.Value?.ToString()
            };

            if (yields.TryGetValue(id, out var f))
            {
                m.Duration = f.duration_n ?? 0;
                m.Convexity = f.convexity ?? 0;
            }

            return m;
        }

        var portfolioModel = stressPortfolio.Zip(typedIds, ToPortfolioModel).ToArray();

        // A null pfiInstrTypes reaches the calculator as an empty list.
        var calcResult = new StressCalculator(gBondTypes, cBondTypes, shareTypes, moneyTypes)
            .CalcStressScenario(scenarioModel, portfolioModel, instrTypes, pfiInstrTypes ?? Enumerable.Empty<string>());
        return (FillResult(instrTypes, v => v.Revaluation), FillResult(pfiInstrTypes, v => v.PfiRevaluation),
            GetTotalResults());

        IEnumerable<BaseStressResult> FillResult(
            string[] instr,
            Func<ScenarioModel, Dictionary<string, double>> revalSelector)
        {
            // Without PFI types the PFI part of the tuple is null, not empty.
            if (instr == null) return null;

            // Builds a type at runtime with one double property per instrument-type name. For
            // example, the names A and B give properties A and B plus ScenarioName.
            var resultType = TypeFactory.CreateType<BaseStressResult>(instr.Select(v => (v, typeof(double))));
            var properties = resultType.GetPropertiesDict();

            return stressScenario.Zip(scenarioModel, (s, m) =>
            {
                var row = Activator.CreateInstance(resultType) as BaseStressResult;
                row.ScenarioName = s.ScenarioName;

                // Each revaluation key is written to the property of the same name through the
                // prepared property map.
                revalSelector(m).ForEach(v => row.SetPropertyValue(v.Key, v.Value, properties));
                return row;
            });
        }

        // Returns one row named "Итоги" with one total per entry in instrTypes.
        BaseStressResult[] GetTotalResults()
        {
            var resultType = TypeFactory.CreateType<BaseStressResult>(instrTypes.Select(v => (v, typeof(double))));
            var properties = resultType.GetPropertiesDict();
            var totals = Activator.CreateInstance(resultType) as BaseStressResult;
            totals.ScenarioName = "Итоги";

            instrTypes.ForEach(v => totals.SetPropertyValue(v, calcResult.Totals[v], properties));

            return new[] { totals };
        }

        string[] FillPfiData()
        {
            // GetLength(0) is the row count of portfolioArray, so result holds one mark per row.
            var columnCount = portfolioArray.GetLength(0);
            var result = new string[columnCount];
            // Without a PFI array every mark stays null.
            if (pfiArray == null) return result;

            if (columnCount != pfiArray.GetLength(0))
                throw new Exception("Количество строк в массивах portfolioArray и pfiArray должно совпадать");

            // The lower bound of dimension 0 is used for both indexes, so only the first column is
            // read. With 1-based arrays, row i = 0 reads pfiArray[1, 1].
            var indexOffset = pfiArray.GetLowerBound(0);

            for (var i = 0; i < result.Length; i++) result[i] = pfiArray[i + indexOffset, indexOffset]?.ToString();

            return result;
        }
    }
}
}
