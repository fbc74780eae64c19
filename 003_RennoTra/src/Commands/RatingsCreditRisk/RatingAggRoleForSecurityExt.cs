/*
 * Adds a secondary sort of rating results by code, or by a caller-given rating order.
 */
using System.Collections.Generic;
using System.Linq;
using RennoTra.Models.Ratings;

namespace RennoTra.Commands.RatingsCreditRisk
{
    internal static class RatingAggRoleForSecurityExt
    {
        public static IEnumerable<RatingAggRoleForSecurityResultEx> ThenByRatings(
            this IOrderedEnumerable<RatingAggRoleForSecurityResultEx> data, List<string> ratings)
        {
            // Unlisted codes get IndexOf -1 and sort before listed ones.
            return !ratings.HasAny()
                ? data.ThenBy(v => v.RatingCode)
                : data.ThenBy(v => ratings.IndexOf(v.RatingCode));
        }
    }
}
