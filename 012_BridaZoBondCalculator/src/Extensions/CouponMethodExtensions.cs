using BridaZo.BondCalculator.Enums;

namespace BridaZo.BondCalculator.Extensions
{
    public static class CouponMethodExtensions
    {
        /// <summary>
        /// Rate means coupons are projected from the last known annual rate.
        /// </summary>
        public static bool IsRate(this CouponMethod method)
        {
            return method == CouponMethod.Rate;
        }

        public static bool IsForecast(this CouponMethod method)
        {
            return method == CouponMethod.Forecast;
        }

        public static bool IsFix(this CouponMethod method)
        {
            return method == CouponMethod.Fix;
        }
    }
}
