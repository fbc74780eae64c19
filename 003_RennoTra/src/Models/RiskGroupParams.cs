/*
 * Holds the ListingLevel parameter key as a string constant.
 */
namespace RennoTra.Models
{
    public static class RiskGroupParams
    {
        public const string ListingLevel = "ListingLevel";
    }
}
