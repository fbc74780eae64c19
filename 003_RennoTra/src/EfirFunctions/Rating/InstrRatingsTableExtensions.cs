/*
 * Maps user-facing field names to the column names of the security rating and company rating
 * tables, leaving other names unchanged.
 */
using System.Linq;

namespace RennoTra.EfirFunctions.Rating
{
    internal static class InstrRatingsTableExtensions
    {
        public static string[] GetSecurityRatingFields(this string[] fields)
        {
            // "DateAward" becomes "date_award", and an empty name or "Value" becomes "id_value",
            // so a blank field selects the rating value.
            return fields.Select(field =>
            {
                switch (field)
                {
                    case "DateAward":
                        return "date_award";
                    case "":
                    case "Value":
                        return "id_value";
                    default:
                        return field;
                }
            }).ToArray();
        }

        public static string[] GetCompanyRatingFields(this string[] fields)
        {
            // The same user-facing names map to the company table's "dt" and "last" columns
            // instead.
            return fields.Select(field =>
            {
                switch (field)
                {
                    case "DateAward":
                        return "dt";
                    case "":
                    case "Value":
                        return "last";
                    default:
                        return field;
                }
            }).ToArray();
        }
    }
}
