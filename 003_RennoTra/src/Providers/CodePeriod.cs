/*
 * Pairs a code, its cache item and its typed id with an optional date range, where a null bound
 * means that side is open. Intersect clips that range against another and returns a new CodePeriod
 * with the same code, id and cache item, or null when the ranges do not overlap.
 */
using System;
using RennoTra.Caches;
using BridaZo.Common.Extensions;

namespace RennoTra.Providers
{
    /// <summary>
    /// Код на периоде, может использоваться для поиска пересечения интервалов
    /// </summary>
    class CodePeriod
    {
        public string code { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }

        public ICacheItem CacheItem { get; set; }
        
        public TypedId TypedId { get; set; }

        public CodePeriod()
        {
        }

        /// <summary>
        /// A null bound makes the lifted comparison false, so open-ended ranges pass the check.
        /// </summary>
        public CodePeriod(string code, (TypedId typedId, ICacheItem cacheItem) cacheItem, DateTime? from_date = default, DateTime? up_to_date = default)
        {
            this.code = code ?? throw new ArgumentNullException(nameof(code));
            if (from_date > up_to_date) throw new ArgumentException("from_date must be less than or equal to up_to_date");
            DateFrom = from_date;
            DateTo = up_to_date;
            CacheItem = cacheItem.cacheItem;
            TypedId = cacheItem.typedId;
        }

        public override bool Equals(object obj)
        {
            return obj is CodePeriod other &&
                code == other.code &&
                DateFrom == other.DateFrom &&
                DateTo == other.DateTo &&
                TypedId == other.TypedId;
        }

        /// <summary>
        /// TypedId is left out of the hash, which stays consistent with Equals because equal
        /// objects still share these three fields.
        /// </summary>
        public override int GetHashCode()
        {
            return (code, DateFrom, DateTo).GetHashCode();
        }

        public CodePeriod Intersect(DateTime? from, DateTime? to)
        {
            // Null bounds make both comparisons false, so an open side never rules out overlap;
            // e.g. 1–10 March against 5–20 March gives 5–10 March.
            if (DateFrom > to) return null;
            if (DateTo < from) return null;
            return new CodePeriod(code, (TypedId, CacheItem), Date.Max(DateFrom, from), Date.Min(DateTo, to));
        }

        private static class Date
        {
            /// <summary>
            /// Here and in Min, a non-null bound wins over a null one, and the result is null only
            /// when both are null.
            /// </summary>
            public static DateTime? Max(DateTime? d1, DateTime? d2)
            {
                return d1 > d2 || d2 == null ? d1 : d2;
            }

            public static DateTime? Min(DateTime? d1, DateTime? d2)
            {
                return d1 < d2 || d2 == null ? d1 : d2;
            }
        }
    }
}
