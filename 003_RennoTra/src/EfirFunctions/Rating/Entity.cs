/*
 * String constants naming the entity that a rating refers to. Default is an alias of Fintool.
 */
namespace RennoTra.EfirFunctions.Rating
{
    static class Entity
    {
        public const string Fintool = "Fintool";
        public const string Issuer = "Issuer";
        public const string Borrower = "Borrower";
        public const string Guarantor = "Guarantor";
        public const string Surety = "Surety";
        public const string Offeror = "Offeror";
        /// <summary>
        /// Same value as Fintool, so it compares equal to "Fintool".
        /// </summary>
        public const string Default = Fintool;
    }
}
