/*
 * Turns a currency rate series into a VarInstrument whose instrument and risk factor are the same
 * rate. The constructor feeds an EmaVarCalculator one sample per calendar working day, with the
 * rate as both First and Second, and sigma and yield deltas are read from it. The raw rates reach
 * the correlation matrix through GetRiskFactorHistory.
 */
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.ValueAtRisk
{
    /// <summary>
    /// Currency position: its risk factor is the currency rate itself, so the whole move is the
    /// risk factor move (beta 1) and no separate currency move is added.
    /// </summary>
    public class VarCurrencyInstrument : VarInstrument
    {
        private readonly int _riskFactorId;
        private readonly Dictionary<DateTime, double> _currencyRates;
        private readonly EmaVarCalculator _emaVarCalculator;

        public VarCurrencyInstrument(string currency, int riskFactorId, WorkingDays workingDays,
            Dictionary<DateTime, double> currencyRates, double lambda)
            : base(currency, workingDays)
        {
            _riskFactorId = riskFactorId;
            // A null rate table becomes an empty one, so the history handed to the matrix is never
            // null.
            _currencyRates = currencyRates ?? new Dictionary<DateTime, double>();
            _emaVarCalculator = new EmaVarCalculator(workingDays, workingDays.GetWorkingDays().Select(day =>
            {
                var rate = _currencyRates.GetValueOrNaN(day);
                return new VarData { Date = day, First = rate, Second = rate };
            }), lambda);
        }

        /// <summary>
        /// The id is the same for every date, so all positions in this currency fall into one
        /// factor group in GetValueAtRisk.
        /// </summary>
        public override int GetRiskFactorId(DateTime date) => _riskFactorId;

        public override RiskFactorHistory GetRiskFactorHistory()
            => new RiskFactorHistory { RiskFactorId = _riskFactorId, History = _currencyRates };

        public override double GetRiskFactorSigma(DateTime date) => _emaVarCalculator.GetVarData(date).GetSecondSigma();

        public override double GetInstrumentYieldDelta(DateTime date) => _emaVarCalculator.GetVarData(date).FirstYieldDelta;

        public override double GetRiskFactorYieldDelta(DateTime date) => _emaVarCalculator.GetVarData(date).SecondYieldDelta;

        /// <summary>
        /// VarCalculator multiplies each position amount by this beta, so the whole amount is
        /// exposed to the rate's sigma.
        /// </summary>
        public override double GetRoIsin(DateTime date) => 1;

        public override double GetCurrencyYieldDelta(DateTime date) => 0;
    }
}
