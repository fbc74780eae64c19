/*
 * Data holders for portfolio risk results, with no logic of their own. They cover a position's
 * code and ruble sum and its pairing with a VarInstrument. They also hold portfolio value at risk,
 * expected shortfall and revaluation with a per-risk-factor breakdown, a per-date record of two
 * series and a currency rate with their EMA figures, and a risk factor's dated history.
 */
using System.Collections.Generic;
using BridaZo.Common.ValueAtRisk;

namespace BridaZo.Common.Models
{
    public class PortfolioPosition
    {
        public string Code { get; set; }

        public double SumRub { get; set; }
    }

    public class PortfolioPositionVar
    {
        public PortfolioPosition Position { get; set; }

        public VarInstrument VarInstrument { get; set; }
    }

    public class PortfolioRiskMeasures
    {
        public double ValueAtRisk { get; set; }

        public double ExpectedShortfall { get; set; }

        public double Revaluation { get; set; }

        /// <summary>
        /// No initializer, so this is null until a caller assigns it.
        /// </summary>
        public List<RiskFactorData> RiskFactors { get; set; }
    }

    public class RiskFactorData
    {
        public int RiskFactorId { get; set; }

        public double SumRo { get; set; }

        public double Sigma { get; set; }

        public double ValueAtRisk { get; set; }

        public double ExpectedShortfall { get; set; }
    }

    public class VarData
    {
        public System.DateTime Date { get; set; }
        public double First { get; set; }
        public double Second { get; set; }
        public double CurrencyRate { get; set; }
        public double EmaCov { get; set; }
        public double FirstEmaVariance { get; set; }
        public double SecondEmaVariance { get; set; }
        public double CurrencyRateEmaVariance { get; set; }
        public double FirstYieldDelta { get; set; }
        public double SecondYieldDelta { get; set; }
        public double CurrencyRateYieldDelta { get; set; }
    }

    public class RiskFactorHistory
    {
        public int RiskFactorId { get; set; }
        /// <summary>
        /// Keyed by date, so it holds at most one value per date. It is null until assigned.
        /// </summary>
        public Dictionary<System.DateTime, double> History { get; set; }
    }
}
