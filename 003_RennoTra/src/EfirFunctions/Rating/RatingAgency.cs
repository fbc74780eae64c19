/*
 * Agency codes as strings. Expert also has a shorter parameter form, ExpertParam, without the "RA"
 * part.
 */
namespace RennoTra.EfirFunctions.Rating
{
    static class RatingAgency
    {
        public const string Akra = "AKRA";
        public const string Expert = "EXPERT RA";
        public const string ExpertParam = "EXPERT";
        public const string Max = "MAX";
    }
}
