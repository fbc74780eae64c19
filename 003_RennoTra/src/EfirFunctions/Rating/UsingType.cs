namespace RennoTra.EfirFunctions.Rating
{
    /// <summary>
    /// Тип рейтинга, к которому нужно обратиться.
    /// </summary>
    internal static class UsingType
    {
        /// <summary>
        /// String constants rather than an enum, so they fit the string UsingType property of the
        /// request.
        /// </summary>
        public const string Rus = "RUS";
        public const string Big3 = "BIG3";
        public const string Composite = "COMPOSITE";
        public const string Jurisdiction = "JURISDICTION";
        public const string Max = "MAX";
    }
}
