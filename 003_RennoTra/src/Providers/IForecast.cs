/*
 * Holds forecast values and coupon dates and numbers as settable arrays; CouponForecast and
 * CouponBinding are read-only objects.
 */
using System;

namespace RennoTra.Providers
{
    public interface IForecast
    {
        double[] Forecasts { get; set; }
        object CouponForecast { get; }
        object CouponBinding { get; }
        DateTime[] CouponDates { get; set; }
        int[] CouponNumbers { get; set; }
    }
}
