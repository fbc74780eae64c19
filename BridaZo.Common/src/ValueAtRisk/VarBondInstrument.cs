using BridaZo.Common.Extensions;
using BridaZo.Common.Models;
using Efir.DataHub.Models.Models.Archive;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.ValueAtRisk
{
    /// <summary>
    /// Bond whose risk factor is a yield in percent: the factor move is the price change per unit
    /// of duration, -(yield change)/100, and the bond's sensitivity to it is its modified duration.
    /// </summary>
    public class VarBondInstrument : VarInstrument
    {
        private readonly List<HistoryFullFields> _bondHistory;
        private readonly RiskFactorHistory _riskFactorHistory;
        private readonly EmaVarCalculator _currencyCalculator;
        private readonly Dictionary<DateTime, (double delta, double variance)> _riskFactorMoves = new Dictionary<DateTime, (double, double)>();

        public VarBondInstrument(
            string currency,
            Dictionary<DateTime, double> currencyRates,
            List<HistoryFullFields> bondHistory,
            RiskFactorHistory riskFactorHistory,
            WorkingDays workingDays,
            double lambda)
            : base(currency, workingDays)
        {
            _bondHistory = (bondHistory ?? new List<HistoryFullFields>()).Where(h => h.time.HasValue && h.duration_n.HasValue)
                .OrderBy(h => h.time).ToList();
            _riskFactorHistory = riskFactorHistory;

            // Every working day needs a currency rate, as for shares.
            _currencyCalculator = new EmaVarCalculator(workingDays, workingDays.GetWorkingDays().Select(day =>
                new VarData { Date = day, CurrencyRate = GetCurrencyRate(currencyRates, day) }), lambda);

            var variance = double.NaN;
            foreach (var day in workingDays.GetWorkingDays())
            {
                var delta = -GetDelta(workingDays, day, d => riskFactorHistory.History.GetValueOrNaN(d)) / 100;
                variance = double.IsNaN(variance) ? delta * delta : EmaVarCalculator.GetEmaVariance(delta, variance, lambda);
                _riskFactorMoves[day] = (delta, variance);
            }
        }

        public override int GetRiskFactorId(DateTime date) => _riskFactorHistory.RiskFactorId;

        public override RiskFactorHistory GetRiskFactorHistory() => _riskFactorHistory;

        public override double GetRiskFactorSigma(DateTime date) => Math.Sqrt(GetRiskFactorMove(date).variance);

        public override double GetRiskFactorYieldDelta(DateTime date) => GetRiskFactorMove(date).delta;

        public override double GetInstrumentYieldDelta(DateTime date) => GetRoIsin(date) * GetRiskFactorYieldDelta(date);

        /// <summary>
        /// Modified duration of the last bond point on or before the date; 0 before the first one.
        /// </summary>
        public override double GetRoIsin(DateTime date)
        {
            var point = _bondHistory.LastOrDefault(h => h.time <= date);
            return point == null ? 0 : Convert.ToDouble(point.duration_n);
        }

        public override double GetCurrencyYieldDelta(DateTime date) => _currencyCalculator.GetVarData(date).CurrencyRateYieldDelta;

        private (double delta, double variance) GetRiskFactorMove(DateTime date)
            => _riskFactorMoves.TryGetValue(date.Date, out var move) ? move : (0, 0);
    }
}
