/*
 * Small helpers for dictionaries, lookups and sequences: lookups that return a default for a null
 * or absent key, add-if-absent, bulk add, single-item sequences and a pipe for chaining calls.
 */
using System.Collections.Generic;
using System.Linq;

namespace System
{
    public static class CollectionExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            // A null key returns the default instead of reaching TryGetValue, which throws for
            // null keys on Dictionary.
            if (key == null)
                return default(TValue);
            return dictionary.TryGetValue(key, out TValue val) ? val : default(TValue);
        }

        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultVal)
        {
            if (key == null)
                return defaultVal;
            return dictionary.TryGetValue(key, out TValue val) ? val : defaultVal;
        }

        public static bool TryAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
        {
            // When the key is present, the stored value stays unchanged and the method returns
            // false.
            if (dictionary.ContainsKey(key))
                return false;
            dictionary.Add(key, value);
            return true;
        }

        public static bool TryGetValues<TKey, TElement>(this ILookup<TKey, TElement> lookup, TKey key, out IEnumerable<TElement> values)
        {
            // A null lookup or an absent key gives an empty sequence and false, so callers can
            // enumerate values without a null check.
            if (lookup != null && lookup.Contains(key))
            {
                values = lookup[key];
                return true;
            }
            values = Enumerable.Empty<TElement>();
            return false;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }

        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        public static TR Pipe<T, TR>(this T value, Func<T, TR> func) => func(value);
    }
}
