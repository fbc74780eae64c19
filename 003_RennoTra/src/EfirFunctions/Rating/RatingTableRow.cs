/*
 * Base row for rating tables that resolves aggregated scale columns by name from the row's list of
 * scale results.
 */
using Efir.DataHub.Models.Models.Rating;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.EfirFunctions.Rating
{
    internal class RatingTableRow
    {
        /// <summary>
        /// Replaces the longer column prefix to form the scale name stored in the scale results.
        /// </summary>
        private const string AGG_PREFIX = "AGG_";

        public IEnumerable<AggScale> Ratings { get; set; }

        public virtual object ValueOf(string field)
        {
            string name = field.ToUpperInvariant();
            // Fields starting with "AGG_L" give value_l and fields starting with "AGG_N" give
            // value_n. For example, "agg_lru" becomes "AGG_LRU", which maps to scale "AGG_RU".
            // Other names yield null.
            return AggScale(field, "AGG_L", name)?.value_l ?? (object)AggScale(field, "AGG_N", name)?.value_n;
        }
        private AggScale? AggScale(string field, string prefix, string agg)
        {
            if (!HasPrefix(field, prefix))
            {
                return null;
            }
            // Replace works on the upper-cased name, so the match no longer depends on the case
            // the field was typed in.
            var scale = agg.Replace(prefix, AGG_PREFIX);
            return Ratings.FirstOrDefault(r => r.scale == scale);
        }
        private static bool HasPrefix(string field, string prefix)
        {
            return field.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
