/*
 * Sorts CouponMethod values into narrower sets: rate-based, forecast and fixed kinds. Each check
 * is a plain comparison, so Original, CouponValue, Fix and Forecast belong to none of these sets.
 */
using BridaZo.BondCalculator.Enums;

namespace BridaZo.BondCalculator.Extensions
{
    public static class CouponMethodExtensions
    {
        public static bool IsRate(this CouponMethod method)
        {
            // FixRate and ForecastRate also count as rate kinds, so one method can sit in this set
            // and in the fixed or forecast set at once.
            switch (method)
            {
                case CouponMethod.Rate:
                case CouponMethod.FixRate:
                case CouponMethod.ForecastRate:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsForecast(this CouponMethod method)
        {
            return method == CouponMethod.ForecastCoupon || method == CouponMethod.ForecastRate;
        }

        public static bool IsFix(this CouponMethod method)
        {
            return method == CouponMethod.FixCoupon || method == CouponMethod.FixRate;
        }
    }
}
