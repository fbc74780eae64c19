/*
 * Rating scale codes in two families, AGG_L and AGG_N. Each family has variants suffixed 5, 10, 12
 * and 26, plus a bare code without a suffix.
 */
namespace RennoTra.EfirFunctions.Rating
{
    static class Scale
    {
        public const string AggL5 = "AGG_L5";
        public const string AggL10 = "AGG_L10";
        public const string AggL12 = "AGG_L12";
        public const string AggL26 = "AGG_L26";
        public const string AggN5 = "AGG_N5";
        public const string AggN10 = "AGG_N10";
        public const string AggN12 = "AGG_N12";
        public const string AggN26 = "AGG_N26";
        public const string AggL = "AGG_L";
        public const string AggN = "AGG_N";
        /// <summary>
        /// Points at AggL26, so the default scale string is "AGG_L26".
        /// </summary>
        public const string Default = AggL26;
    }
}
