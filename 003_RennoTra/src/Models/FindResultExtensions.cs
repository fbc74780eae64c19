/*
 * Turns a pair of found and not-found dictionaries into a lookup of found items plus the not-found
 * dictionary. A null half becomes an empty dictionary. The lookup groups keys with
 * TypedIdComparer, so ids that are equal under it share one group.
 */
using RennoTra.Caches;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class FindResultExtensions
    {
        public static (ILookup<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound) FindResultToLookup<TCacheItem>(
                this (IDictionary<TypedId, TCacheItem>, IDictionary<TypedId, FindResult>) src)
                where TCacheItem : class, ICacheItem
        {
            var comparer = new TypedIdComparer();
            var found = src.Item1 ?? new Dictionary<TypedId, TCacheItem>(comparer);
            var notFound = src.Item2 ?? new Dictionary<TypedId, FindResult>((comparer));
            return (found.ToLookup(kv => kv.Key, kv => kv.Value, comparer), notFound);
        }
    }
}
