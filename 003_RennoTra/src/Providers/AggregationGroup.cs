/*
 * Defines aggregation groups and their matching string codes.
 */
namespace RennoTra.Providers
{
    public enum AggregationGroup
    {
        Big3 = 1,
        /// <summary>
        /// Implicitly numbered 2, following Big3.
        /// </summary>
        Ru
    }

    public static class AggregationGroupCode
    {
        public const string Big3 = "BIG3";
        public const string Ru = "RU";
    }
}
