/*
 * MAX and MIN string keys, plus an enum where MinMax, Minimum and ByMinimumRatings alias Max (0)
 * and Min (1), and LAST is 2.
 */
namespace RennoTra.Models.Ratings
{
    public static class RatingsAggregation
    {
        public const string Max = "MAX";
        public const string Min = "MIN";
    }

    public enum MinMaxAggregationMethod
    {
        Max,
        Min,

        LAST,
        MinMax = Max,
        Minimum = Min,
        ByMinimumRatings = Min,
    }
}
