/*
 * Sorts coupon methods into three overlapping groups (rate, forecast and fix), each tested by an
 * extension predicate that compares the method against its own fixed set of enum values.
 */
using BridaZo.BondCalculator.Enums;

namespace BridaZo.BondCalculator.Extensions
{
    public static partial class CouponMethodExtensions
    {
        /// <summary>
        /// Rate means coupons are projected from the last known annual rate.
        /// </summary>
        public static bool IsRate(this CouponMethod method)
        {
            // FixRate and ForecastRate also pass IsFix and IsForecast respectively, so one method
            // can satisfy two of these predicates.
            return method == CouponMethod.Rate || method == CouponMethod.FixRate || method == CouponMethod.ForecastRate;
        }

        public static bool IsForecast(this CouponMethod method)
        {
            return method == CouponMethod.Forecast || method == CouponMethod.ForecastCoupon || method == CouponMethod.ForecastRate;
        }

        /// <summary>
        /// Plain Fix and FixCoupon are fixed but not rate-based; FixRate is both.
        /// </summary>
        public static bool IsFix(this CouponMethod method)
        {
            return method == CouponMethod.Fix || method == CouponMethod.FixCoupon || method == CouponMethod.FixRate;
        }
    }
}
