/*
 * Computes log returns and exponentially weighted variances and covariance along a chain of
 * VarData items. CalculateFromFirst seeds the second item from the first using raw squared returns
 * and their product. CalcFromPrevious then updates each later item from the one before it, using
 * lambda. The getters derive sigmas, the correlation and the ratio of covariance to the second
 * variance from these stored values.
 */
using System;
using BridaZo.Common.Models;
using BridaZo.Common.ValueAtRisk;

namespace BridaZo.Common.Extensions
{
    public static class VarDataExtensions
    {
        /// <summary>
        /// Current method for calculating RoIsin
        /// </summary>
        public static double GetRoIsin(this VarData varData) => varData.EmaCov / varData.SecondEmaVariance;

        public static double GetFirstSigma(this VarData varData) => Math.Sqrt(varData.FirstEmaVariance);

        public static double GetSecondSigma(this VarData varData) => Math.Sqrt(varData.SecondEmaVariance);

        public static double GetCurrencyRateSigma(this VarData varData) => Math.Sqrt(varData.CurrencyRateEmaVariance);

        /// <summary>
        /// A zero variance makes the divisor zero, giving NaN or infinity instead of an exception.
        /// </summary>
        public static double GetEmaCorr(this VarData varData) => varData.EmaCov / (varData.GetFirstSigma() * varData.GetSecondSigma());

        public static double GetYieldDeltaFrom(this VarData current, VarData previous, Func<VarData, double> getItem)
        {
            var currentPrice = getItem(current);
            var previousPrice = getItem(previous);
            // A zero price on either side yields a return of 0 instead of taking the log of 0 or
            // dividing by zero. Prices 101 and 100 give ln(1.01) ≈ 0.00995.
            if (Math.Abs(currentPrice) < double.Epsilon || Math.Abs(previousPrice) < double.Epsilon) return 0;
            return Math.Log(currentPrice / previousPrice);
        }

        internal static double GetEmaCov(this VarData current, VarData previous, double lambda)
        {
            // If either current return is zero, the covariance carries over unchanged instead of
            // decaying.
            if (!(Math.Abs(current.FirstYieldDelta) > double.Epsilon) ||
                !(Math.Abs(current.SecondYieldDelta) > double.Epsilon)) return previous.EmaCov;

            // With lambda 0.9, a previous value of 0.0002 and returns 0.01 and 0.03, the result is
            // 0.00018 + 0.1·0.0003 = 0.00021.
            return lambda * previous.EmaCov + (1 - lambda) * current.SecondYieldDelta * current.FirstYieldDelta;
        }

        /// <summary>
        /// The seeds are the plain squared returns and their product. CurrencyRateEmaVariance is
        /// not set here.
        /// </summary>
        internal static void CalculateFromFirst(this VarData second, VarData first)
        {
            second.FirstYieldDelta = second.GetYieldDeltaFrom(first, v => v.First);
            second.SecondYieldDelta = second.GetYieldDeltaFrom(first, v => v.Second);
            second.EmaCov = second.SecondYieldDelta * second.FirstYieldDelta;
            second.FirstEmaVariance = Math.Pow(second.FirstYieldDelta, 2);
            second.SecondEmaVariance = Math.Pow(second.SecondYieldDelta, 2);
            second.CurrencyRateYieldDelta = second.GetYieldDeltaFrom(first, v => v.CurrencyRate);
        }

        /// <summary>
        /// Needs previous to be fully computed already. Each delta is set before its variance reads
        /// it, and EmaCov comes last because it reads both deltas set above.
        /// </summary>
        internal static void CalcFromPrevious(this VarData current, VarData previous, double lambda)
        {
            current.FirstYieldDelta = current.GetYieldDeltaFrom(previous, item => item.First);
            current.FirstEmaVariance = EmaVarCalculator.GetEmaVariance(current.FirstYieldDelta, previous.FirstEmaVariance, lambda);
            current.SecondYieldDelta = current.GetYieldDeltaFrom(previous, item => item.Second);
            current.SecondEmaVariance = EmaVarCalculator.GetEmaVariance(current.SecondYieldDelta, previous.SecondEmaVariance, lambda);
            current.CurrencyRateYieldDelta = current.GetYieldDeltaFrom(previous, item => item.CurrencyRate);
            current.CurrencyRateEmaVariance = EmaVarCalculator.GetEmaVariance(current.CurrencyRateYieldDelta, previous.CurrencyRateEmaVariance, lambda);
            current.EmaCov = current.GetEmaCov(previous, lambda);
        }
    }
}
