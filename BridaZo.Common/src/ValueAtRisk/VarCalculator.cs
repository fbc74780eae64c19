using BridaZo.Common.Models;
using MathNet.Numerics.Distributions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.ValueAtRisk
{
    /// <summary>
    /// Parametric VaR of a portfolio: per risk factor z(alpha) * sigma * sum of position times
    /// beta, joined through the EMA correlation matrix of the factors; and its backtest.
    /// </summary>
    public class VarCalculator
    {
        private readonly WorkingDays _workingDays;
        private readonly List<PortfolioPositionVar> _positions;
        private readonly VarMatrix _matrix;

        public VarCalculator(WorkingDays workingDays, IEnumerable<PortfolioPositionVar> positions, double lambda)
        {
            _workingDays = workingDays;
            _positions = positions.ToList();
            _matrix = new VarMatrix(workingDays,
                _positions.Select(p => p.VarInstrument.GetRiskFactorHistory())
                    .GroupBy(h => h.RiskFactorId).Select(g => g.First()),
                lambda);
        }

        /// <summary>
        /// One-day VaR at the date; alpha is the confidence level, e.g. 0.99.
        /// </summary>
        public double GetValueAtRisk(DateTime date, double alpha)
        {
            var z = Normal.InvCDF(0, 1, alpha);
            // Risk factors in ascending id, the order of the correlation matrix.
            var factorVars = _positions
                .GroupBy(p => p.VarInstrument.GetRiskFactorId(date))
                .OrderBy(g => g.Key)
                .Select(g => z * g.First().VarInstrument.GetRiskFactorSigma(date)
                             * g.Sum(p => p.Position.SumRub * p.VarInstrument.GetRoIsin(date)))
                .ToArray();
            var correlations = _matrix.GetCorrelationMatrix(date).Select(row => row.ToArray()).ToArray();

            var variance = 0.0;
            for (var i = 0; i < factorVars.Length; i++)
                for (var j = 0; j < factorVars.Length; j++)
                {
                    var correlation = i == j ? 1 : correlations[i][j];
                    // An undefined correlation (a factor without moves) counts as none.
                    variance += factorVars[i] * factorVars[j] * (double.IsNaN(correlation) ? 0 : correlation);
                }
            return Math.Sqrt(variance);
        }

        /// <summary>
        /// Number of the depth working days before the date on which the portfolio's loss over the
        /// next working day was above that day's VaR.
        /// </summary>
        public double GetExceedance(DateTime date, double alpha, int depth)
        {
            return Enumerable.Range(1, depth)
                .Select(k => _workingDays.AddDays(date, -k))
                .Count(day => _positions.Sum(p => p.VarInstrument.GetRevaluation(p.Position.SumRub, day)) > GetValueAtRisk(day, alpha));
        }
    }
}
