/*
 * Applies stress scenarios to a portfolio and reports the revaluation per instrument type. The
 * constructor sorts type codes into government bond, corporate bond and share sets, plus a union
 * that also takes money types, and it needs at least one type. CalcStressScenario filters the
 * portfolio once. For each scenario it then writes Revaluation and PfiRevaluation dictionaries
 * onto the scenario objects in place, summing CalcStressValue per position. Totals sums the raw
 * positions per type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.StressCalculator
{
    public class StressCalculator
    {
        private readonly HashSet<string> _hashGBondTypes;

        private readonly HashSet<string> _hashCBondTypes;

        private readonly HashSet<string> _hashShareTypes;

        /// <summary>
        /// Money types exist only in this union. They get no bond or share shock, only the currency
        /// shock.
        /// </summary>
        private readonly HashSet<string> _hashAllTypes;

        public StressCalculator(string[] strGBondTypes = null,
            string[] strCBondTypes = null,
            string[] strShareTypes = null,
            string[] strMoneyTypes = null)
        {
            _hashGBondTypes =
                new HashSet<string>(strGBondTypes ?? new string[] { }); //типы, выплата к которым зависит только от роста доходности ОФЗ
            _hashCBondTypes = new HashSet<string>(strCBondTypes ?? new string[] { }); //другие облигации
            _hashShareTypes = new HashSet<string>(strShareTypes ?? new string[] { });
            _hashAllTypes = new HashSet<string>(_hashGBondTypes
                .Union(_hashCBondTypes)
                .Union(_hashShareTypes)
                .Union(strMoneyTypes ?? new string[] { }));

            // Thrown without a message when every list is null or empty.
            if (_hashAllTypes.Count == 0)
            {
                throw new ArgumentNullException();
            }
        }

        public CalcResult CalcStressScenario(IEnumerable<ScenarioModel> scenarioModel,
            IEnumerable<PortfolioModel> portfolioModel, IEnumerable<string> instrTypes,
            IEnumerable<string> pfiInstrTypes)
        {
            // Each of the four inputs must pass HasAny, or the method throws.
            if (!scenarioModel.HasAny() || !portfolioModel.HasAny() || !instrTypes.HasAny() ||
                !pfiInstrTypes.HasAny())
            {
                throw new ArgumentNullException();
            }

            // Keeps rows whose InstrumentType matches a configured type and whose position is
            // nonzero. Every scenario and Totals reuse this list.
            var portfolio = portfolioModel.NoNulls()
                .In(_hashAllTypes, (row, type) => row.InstrumentType == type)
                .Where(row => row.Position != 0).ToList();

            foreach (var scenarioRow in scenarioModel)
            {
                // The scenario objects are changed in place, and CalcResult.Scenario returns those
                // same instances. The false flag to IsValid is the only difference from the
                // PfiRevaluation query below.
                scenarioRow.Revaluation = instrTypes
                    .In(_hashAllTypes)
                    .ToDictionary(instr => instr, currentType =>
                        portfolio
                            .Where(v => v.IsValid(currentType,false))
                            .Select(portfolioRow => CalcStressValue(portfolioRow, scenarioRow))
                            .Select(v => v)
                            .Sum());

                scenarioRow.PfiRevaluation = pfiInstrTypes
                    .In(_hashAllTypes)
                    .ToDictionary(instr => instr, currentType =>
                        portfolio
                            .Where(v => v.IsValid(currentType, true))
                            .Select(portfolioRow => CalcStressValue(portfolioRow, scenarioRow))
                            .Select(v => v)
                            .Sum());
            }

            // Sums the raw Position of the rows selected for Revaluation, not their stressed
            // values.
            return new CalcResult
            {
                Scenario = scenarioModel,
                Totals = instrTypes.In(_hashAllTypes)
                    .ToDictionary(instr => instr, 
                    currentType => portfolio.Where(v => v.IsValid(currentType,false))
                            .Select(v => v.Position).Sum())
            };
        }

        private double CalcStressValue(PortfolioModel portfolio, ScenarioModel scenario)
        {
            double stateBondRate = 0;
            double corporateBondRate = 0;
            double currencyRate = 0;
            double indexRate = 0;

            double d = portfolio.Duration;
            double c = portfolio.Convexity;


            if (_hashGBondTypes.Contains(portfolio.InstrumentType))
            {
                // Duration-convexity price change. Example: D 5, C 30 and growth 0.02 give
                // -0.1+0.006 = -0.094, so a position of 1000 changes by -94.
                stateBondRate = -d * scenario.StateBondGrowth + 0.5 * c * scenario.StateBondGrowth * scenario.StateBondGrowth;
            }

            if (_hashCBondTypes.Contains(portfolio.InstrumentType))
            {
                corporateBondRate = -d * scenario.CorporateBondGrowth + 0.5 * c * scenario.CorporateBondGrowth * scenario.CorporateBondGrowth;
            }

            // An exact ordinal match on "RUB". Any other currency, including null, takes the
            // negated CurrencyFall.
            if (portfolio.Currency != "RUB")
            {
                currencyRate = -scenario.CurrencyFall;
            }

            if (_hashShareTypes.Contains(portfolio.InstrumentType))
            {
                // IndexFall is added with its own sign, while CurrencyFall is negated above.
                indexRate = scenario.IndexFall;
            }

            // Shocks add, so a type in both bond sets takes both bond shocks, plus the currency
            // shock if it is not in rubles.
            return portfolio.Position * (stateBondRate + corporateBondRate + currencyRate + indexRate);
        }
    }
}
