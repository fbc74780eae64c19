/*
 * Models a share for value at risk. The constructor pairs each working day's price with the
 * risk-factor level and the currency rate in force, and hands that series to an EmaVarCalculator.
 * That calculator's per-date data answers the base class's delta, sigma and RoIsin queries. Price
 * is the First series and the risk factor the Second, so instrument and risk-factor deltas come
 * from those two sides.
 */
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.ValueAtRisk
{
    public class VarShareInstrument : VarInstrument
    {
        private readonly EmaVarCalculator _emaVarCalculator;

        private readonly RiskFactorHistory _riskFactorHistory;

        public VarShareInstrument(
            string currency,
            WorkingDays workingDays,
            RiskFactorHistory riskFactorHistory,
            Dictionary<DateTime, double> priceHistory,
            Dictionary<DateTime, double> currencyRatesHistory,
            double lambda) 
            : base(currency, workingDays)
        {
            _riskFactorHistory = riskFactorHistory;

            var varHistory = GetVarHistory(workingDays, currencyRatesHistory, priceHistory, riskFactorHistory);

            _emaVarCalculator = new EmaVarCalculator(workingDays, varHistory, lambda);
        }

        public override double GetCurrencyYieldDelta(DateTime date)
        {
            return _emaVarCalculator.GetVarData(date).CurrencyRateYieldDelta;
        }

        public override double GetInstrumentYieldDelta(DateTime date)
        {
            return _emaVarCalculator.GetVarData(date).FirstYieldDelta;
        }

        public override double GetRiskFactorYieldDelta(DateTime date)
        {
            return _emaVarCalculator.GetVarData(date).SecondYieldDelta;
        }
        /// <summary>
        /// The date is ignored, because the instrument maps to a single risk factor.
        /// </summary>
        public override int GetRiskFactorId(DateTime date)
        {
            return _riskFactorHistory.RiskFactorId;
        }

        public override double GetRiskFactorSigma(DateTime date)
        {
            return _emaVarCalculator.GetVarData(date).GetSecondSigma();
        }

        /// <summary>
        /// A NaN from GetRoIsin falls back to 1, so GetRevaluation applies the full risk-factor
        /// delta instead of producing NaN.
        /// </summary>
        public override double GetRoIsin(DateTime date)
        {
            var roIsin = _emaVarCalculator.GetVarData(date).GetRoIsin();

            if (!double.IsNaN(roIsin))
                return roIsin;

            return 1;
        }

        public override RiskFactorHistory GetRiskFactorHistory()
        {
            return _riskFactorHistory;
        }

        /// <summary>
        /// Days with no price or risk-factor value become NaN, while CurrencyRate carries the
        /// latest earlier rate forward. A working day before the first known rate makes
        /// GetCurrencyRate throw once the sequence is enumerated.
        /// </summary>
        private IEnumerable<VarData> GetVarHistory(
            WorkingDays workingDays, 
            Dictionary<DateTime, double> currencyRates, 
            Dictionary<DateTime, double> priceHistory,
            RiskFactorHistory riskFactorHistory)
        {
            return workingDays.GetWorkingDays().Select(day=> new VarData{
                Date = day, 
                First = priceHistory.GetValueOrNaN(day), 
                Second = riskFactorHistory.History.GetValueOrNaN(day),
                CurrencyRate = GetCurrencyRate(currencyRates, day),
            });
        }

    }
}
