using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Each item with the one before it; the first item's previous is default.
        /// </summary>
        public static IEnumerable<(T previous, T current)> WithPreviousValues<T>(this IEnumerable<T> items)
        {
            var previous = default(T);
            foreach (var item in items)
            {
                yield return (previous, item);
                previous = item;
            }
        }

        /// <summary>
        /// Each item with the one after it; the last item's next is default.
        /// </summary>
        public static IEnumerable<(T current, T next)> WithNextValues<T>(this IEnumerable<T> items)
        {
            return items.WithPreviousValues().Skip(1).Select(pair => (pair.previous, pair.current))
                .Concat(items.Any() ? new[] { (items.Last(), default(T)) } : new (T, T)[0]);
        }

        /// <summary>
        /// The first item of each key, in the order of the sequence.
        /// </summary>
        public static IEnumerable<T> FirstOccurencies<T, TKey>(this IEnumerable<T> items, Func<T, TKey> keySelector)
        {
            var seen = new HashSet<TKey>();
            return items.Where(item => seen.Add(keySelector(item)));
        }

        /// <summary>
        /// The value met most often; among equally frequent values the one met first. Null for an
        /// empty sequence.
        /// </summary>
        public static T? GetFirstMostFrequentValue<T>(this IEnumerable<T> values) where T : struct
        {
            return values
                .Select((value, index) => (value, index))
                .GroupBy(pair => pair.value)
                .OrderByDescending(group => group.Count())
                .ThenBy(group => group.First().index)
                .Select(group => (T?)group.Key)
                .FirstOrDefault();
        }
    }
}
