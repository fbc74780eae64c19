/*
 * Enriches and searches rating list entries. WithScaleNames copies the scale short name and
 * aggregation type from a dictionary keyed by scale id, leaving ratings with unknown ids
 * untouched. The lookups find the first rating whose code_name matches exactly and that is flagged
 * for companies or for instruments.
 */
using Efir.DataHub.Models.Models.Rating;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class ListRatingsFieldsExt
    {
        public static IEnumerable<ListRatingsFieldsEx> WithScaleNames(
            this IEnumerable<ListRatingsFieldsEx> ratings, Dictionary<int, ScaleFields> scales)
        {
            return ratings.ForEach(r =>
            {
                if (!scales.TryGetValue(r.scale_id, out var scale)) return;
                r.ScaleShortName_Rus = scale.shortname_rus;
                r.aggregation_type = scale.aggregation_type;
            });
        }

        public static ListRatingsFields GetByCompany(this IEnumerable<ListRatingsFields> ratings, string name)
        {
            // Returns null when no rating matches.
            return ratings.FirstOrDefault(r => IsForCompany(r, name));
        }

        public static ListRatingsFields GetByInstrument(this IEnumerable<ListRatingsFields> ratings, string name)
        {
            return ratings.FirstOrDefault(r => IsForInstrument(r, name));
        }

        public static bool IsForCompany(this ListRatingsFields rating)
        {
            // A flag counts only when it equals exactly 1, and any other value means the rating
            // does not apply.
            return rating.for_company == 1;
        }

        public static bool IsForInstrument(this ListRatingsFields rating)
        {
            return rating.for_instrument == 1;
        }

        private static bool IsForInstrument(this ListRatingsFields rating, string name)
        {
            return IsForInstrument(rating) && (rating.code_name == name);
        }

        private static bool IsForCompany(this ListRatingsFields rating, string name)
        {
            return IsForCompany(rating) && (rating.code_name == name);
        }
    }
}
