/*
 * Computes liquidity measures for one instrument position from a liquidity rating record and
 * position parameters. Calculate returns null if either input is null. Otherwise it derives a unit
 * price from rubles and count, and a delta from activ_m3 using a formula that changes at a fixed
 * date. V0 comes from delta, price, mdepthcoef and face value, and the liquidity adjustment and
 * Hlq are then built from V0 and delta. Each result field is nullable, and missing or near-zero
 * inputs give null for that field.
 */
using System;
using Efir.DataHub.Models.Models.Risk;

namespace BridaZo.Common.Liquidity
{
    public class LiqRatingParams
    {
        public long FintoolId { get; set; }
        public DateTime Date { get; set; }
        public decimal? PositionRub { get; set; }
        public decimal? PositionCnt { get; set; }
        public decimal Nu { get; set; }
        public int LiqTerm { get; set; }
        public decimal? Duration { get; set; }
        public decimal? FaceValueRub { get; set; }
    }

    public static class LiquidityCalculator
    {
        /// <summary>
        /// Values whose magnitude is below this count as zero in IsValid, so divisors are checked
        /// for being near zero as well as for null.
        /// </summary>
        private const double _tolerance = 1e-9;

        /// <summary>
        /// A rating date on or before this day selects the older delta formula in Calculate.
        /// </summary>
        private static readonly DateTime _deltaCalcDateLimit = new DateTime(2019, 11, 19);

        public static LiquidityResult? Calculate(
            LiquidityRatingFields? liqRatingData,
            LiqRatingParams? liqParams
        )
        {
            if (liqRatingData is null || liqParams is null)
            {
                return null;
            }

            var positionCnt = liqParams.PositionCnt.ToDouble();
            var positionRub = liqParams.PositionRub.ToDouble();
            var duration = liqParams.Duration;
            // Null when the count is null or near zero, or when PositionRub is null.
            double? price = positionCnt.IsValid() ? positionRub / positionCnt : null;
            var activ = liqRatingData.activ_m3;

            // Needs a positive activ_m3, which also keeps Ln defined. A null Duration makes the
            // delta null through lifted decimal arithmetic. Example after the limit: activ_m3 100
            // and duration 2 give 0.4*4.605+0.96+2 = 4.802, so the stored delta is 0.048.
            double? dlt = activ is null || activ <= 0 ? null
                : (liqParams.Date.Date <= _deltaCalcDateLimit
                    ? (4.8m * Ln(liqRatingData.activ_m3) + duration) / 100m
                    : (0.4m * Ln(liqRatingData.activ_m3) + 0.96m + duration) / 100m
                  ).ToDouble(); //дельта в данных хранится в десятичных дробях, в UI – в процентах

            // CalculateV0 reads dlt and price, which are assigned above. The two later local
            // functions read the v0 stored here.
            var v0 = CalculateV0();

            double? CalculateV0()
            {
                var minDealCoef = liqRatingData.mdepthcoef.ToDouble();
                var faceValueRub = liqParams.FaceValueRub.ToDouble();
                // Example: mdepthcoef 1, dlt 0.048, price 100, face 1000 gives
                // 10^3*(0.024*100)/1000 = 2.4. A null dlt or price gives null.
                return minDealCoef is null || !faceValueRub.IsValid()
                    ? null
                    : (Math.Pow(10, minDealCoef.Value + 2) * (dlt / 2.0 * price)) / faceValueRub;
            }

            double? CalculateLiqAdjustment()
            {
                if (v0 is null || dlt is null || !positionCnt.IsValid())
                {
                    return null;
                }

                var term = liqParams.LiqTerm;
                double? cnt;

                // cnt is what term*v0 leaves after the position. Example: term 5 and v0 2.4 give
                // 12. A count of 10 takes the first branch. A count of 20 takes the else branch
                // and yields dlt*rub*(1-12/40) = 0.7*dlt*rub.
                if ((cnt = (term * v0) - positionCnt) >= .0)
                {
                    // A zero term or near-zero v0 returns null so the divisor is never zero.
                    return term == 0 || !v0.IsValid()
                        ? null
                        : (dlt * positionRub * positionCnt) / ((2.0 * term) * v0);
                }
                else
                {
                    return positionCnt.IsValid()
                        ? (dlt * positionRub) * (1.0 - ((term * v0) / (2 * positionCnt)))
                        : null;
                }
            }

            double? CalculateHlq()
            {
                if (!v0.IsValid()
                    || liqParams.Nu == 0
                    || liqParams.PositionRub == 0
                    || liqParams.PositionCnt is null
                    || dlt is null)
                {
                    return null;
                }
                var nu = liqParams.Nu.ToDouble();

                // Compares delta in percent with twice nu. Example: dlt 0.048 and nu 2 give 4.8 >
                // 4, so the result is 4.8*count/(4*v0).
                var result = nu.IsValid() && 100.0 * dlt.Value > 2.0 * nu
                    ? (100.0 * dlt.Value) * positionCnt.Value / (2.0 * nu * v0.Value)
                    : (2.0 * positionCnt.Value) * (100.0 - nu / dlt.Value) / (100.0 * v0.Value);

                // Floored at 1. Math.Round uses its default round-half-to-even mode.
                return Math.Round(Math.Max(1, result));
            }

            return new()
            {
                Date = liqParams.Date,
                FintoolId = liqParams.FintoolId,
                LiqAdjustment = CalculateLiqAdjustment(),
                V0 = v0,
                Dlt = dlt,
                Hlq = CalculateHlq(),
                Duration = duration.ToDouble()
            };
        }

        /// <summary>
        /// Natural log computed through double. Callers must pass a non-null positive value.
        /// </summary>
        private static decimal Ln(decimal? v)
        {
            return (decimal)Math.Log((double)v.Value);
        }

        private static double? ToDouble(this decimal? val)
        {
            return val is null ? null : Convert.ToDouble(val);
        }

        private static double ToDouble(this decimal val)
        {
            return Convert.ToDouble(val);
        }

        /// <summary>
        /// Null is treated the same as near zero.
        /// </summary>
        private static bool IsValid(this double? val)
        {
            return val != null && Math.Abs(val.Value) >= _tolerance;
        }

        private static bool IsValid(this double val)
        {
            return Math.Abs(val) >= _tolerance;
        }
    }

    public class LiquidityResult
    {
        public DateTime Date { get; set; }
        public long FintoolId { get; set; }
        public double? LiqAdjustment { get; set; }
        public double? V0 { get; set; }
        public double? Dlt { get; set; }
        public double? Hlq { get; set; }
        public double? Duration { get; set; }
    }
}
