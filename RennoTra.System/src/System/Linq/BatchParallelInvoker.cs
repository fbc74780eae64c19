using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace System.Linq
{
    /// <summary>
    /// Класс параллельных вычислений
    /// </summary>
    public static class BatchParallelInvoker
    {
        public const int DegreeOfParallelism = 4;
        public const int ItemsPerBatch = 25;
        public const int MAX_IN_ENTRIES = 1000;
        private const int MAX_ARRAY_ENTRIES = 100;

        /// <summary>
        /// Результирующий словарь после параллельного выполнения
        /// </summary>
        /// <typeparam name="TResult"></typeparam>
        /// <typeparam name="TRequest"></typeparam>
        /// <param name="ids"></param>
        /// <param name="getResponse"></param>
        /// <returns></returns>
        [Obsolete("Переходим на FetchDictionaryAsync")]
        public static Dictionary<TRequest, TResult> GetParallelDict<TResult, TRequest>(this IEnumerable<TRequest> ids, 
            Func<IEnumerable<TRequest>, Dictionary<TRequest, TResult>> getResponse)
        {
            // Capacity is sized from the full input count; each batch's response may add fewer or
            // more keys than it was given.
            var result = new Dictionary<TRequest, TResult>(ids.Count());

            // Batch count is Count/25 + 1, so 50 ids give 3 iterations (0..2) and the last one
            // finds nothing; the empty check below covers that extra batch. The input is
            // enumerated again by every batch, so it should be a materialized collection.
            Parallel.For(0, (ids.Count() / ItemsPerBatch) + 1, new ParallelOptions() { MaxDegreeOfParallelism = DegreeOfParallelism },
                (i, state) =>
                {
                    // Each iteration re-skips from the start of the input, so it must yield the
                    // same items in the same order every time it is enumerated.
                    var requests = ids.Skip(i * ItemsPerBatch).Take(ItemsPerBatch);
                    if (!requests.Any())
                        return;

                    var response = getResponse.Invoke(requests);

                    // A null or empty response from getResponse is skipped rather than added.
                    if (!response.HasAny())
                        return;

                    // Dictionary is not thread-safe, so batches merge under a lock; a key returned
                    // by two batches throws on Add and fails the whole Parallel.For.
                    lock (result)
                    {
                        foreach (var pair in response)
                            result.Add(pair.Key, pair.Value);
                    }
                });

            return result;
        }

        /// <summary>
        /// Параллельный обход входных данных (с ожиданием выполнения)
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="doJob"></param>
        public static void DoParallel<T1>(this IEnumerable<T1> ids, Action<IEnumerable<T1>> doJob)
        {
            // Same batching as GetParallelDict: Count/25 + 1 iterations, at most 4 running at
            // once, and the call returns only after every batch has run. doJob may run on several
            // threads at once.
            Parallel.For(0, (ids.Count() / ItemsPerBatch) + 1, new ParallelOptions() { MaxDegreeOfParallelism = DegreeOfParallelism },
                (i, state) =>
                {
                    var requests = ids.Skip(i * ItemsPerBatch).Take(ItemsPerBatch);
                    if (!requests.Any())
                        return;

                    doJob.Invoke(requests);
                });
        }

        /// <summary>
        /// Splits into consecutive arrays of at most items elements; 60 items with items = 25 give
        /// arrays of 25, 25 and 10. Null or empty input gives an empty list. items must be
        /// positive, since with 0 the Count == items check never matches.
        /// </summary>
        public static IEnumerable<T[]> PrepareBatch<T>(this IEnumerable<T> collection, int items)
        {
            var result = new List<T[]>();

            if (collection.HasNothing())
                return result;

            var batch = new List<T>(items);
            foreach (var item in collection)
            {
                batch.Add(item);

                if (batch.Count == items)
                {
                    result.Add(batch.ToArray());
                    batch.Clear();
                }
            }

            // Flushes the final partial batch so trailing items are not lost.
            if (batch.Count > 0)
            {
                result.Add(batch.ToArray());
                batch.Clear();
            }

            return result;
        }

        //если requst не IEnumarable
        public static IEnumerable<TRequest> PrepareBatch<T, TRequest>(this IEnumerable<T> collection, int items, Func<T[], TRequest> createRequest)
        {
            return collection.PrepareBatch(items).Select(createRequest);
        }

        /// <summary>
        /// Batches of MAX_IN_ENTRIES (1000) items, each turned into one request by createRequest.
        /// </summary>
        public static IEnumerable<TRequest> PrepareInBatch<T, TRequest>(this IEnumerable<T> collection, Func<T[], TRequest> createRequest)
        {
            return collection.PrepareBatch(MAX_IN_ENTRIES).Select(createRequest);
        }

        /// <summary>
        /// Batches of MAX_ARRAY_ENTRIES (100) items, each turned into one request.
        /// </summary>
        public static IEnumerable<TRequest> Prepare100Batch<T, TRequest>(this IEnumerable<T> collection, Func<T[], TRequest> createRequest)
        {
            return collection.PrepareBatch(MAX_ARRAY_ENTRIES).Select(createRequest);
        }
    }

    /// <summary>
    /// Helper methods for Enumerables
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Проверка наличия элементов в коллекции
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static bool HasAny<T>(this IEnumerable<T> enumerable) => enumerable?.Any() == true;

        /// <summary>
        /// True for null as well as for an empty sequence.
        /// </summary>
        public static bool HasNothing<T>(this IEnumerable<T> enumerable) => enumerable == null || !enumerable.Any();


        /// <summary>
        /// retrieve distinct items
        /// </summary>
        /// <param name="source">Source collection to filter</param>
        /// <param name="keySelector">The keySelector returns the value that should be unique</param>
        /// <typeparam name="TSource">The Type of the source collection</typeparam>
        /// <typeparam name="TKey">The Type to return, which is often a smaller version T of TSource. For example the TSource can be of type user but we want only a unique list of their names so we return string</typeparam>
        /// <returns></returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            var seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // Keeps the first element seen for each key, in source order; the result is lazy
                // and the key set is rebuilt on each enumeration.
                if (seenKeys.Add(keySelector(element))) yield return element;
            }
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            // The sequence is materialized first, so the action runs eagerly and the returned list
            // is not re-enumerated; null input returns null.
            var source = enumerable?.ToList();
            if (source != null)
            {
                foreach (var obj in source)
                    action(obj);
            }
            return source;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumerable, Action<T, int> action)
        {
            var source = enumerable?.ToList();
            var i = 0;
            if (source != null)
            {
                foreach (var obj in source)
                    action(obj, i++);
            }
            return source;
        }
        /// <summary>
        /// Iteration stops at the first element for which action returns false; the full list is
        /// still returned.
        /// </summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> enumerable, Func<T, bool> action)
        {
            var source = enumerable?.ToList();
            if (source != null)
            {
                foreach (var obj in source)
                    if (!action(obj))
                        break;
            }
            return source;
        }

        /// <summary>
        /// return distinct and ordered list by string. 
        /// </summary>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static List<string> AsDistinctOrderedList(this IEnumerable<string> enumerable) => enumerable.Distinct().OrderBy(s => s).ToList();

        /// <summary>
        /// Control characters and zero-width spaces are removed, then runs of whitespace collapse
        /// to one space and the ends are trimmed, so "a\t b  c " becomes "ab c". Input for which
        /// IsNone holds returns null.
        /// </summary>
        public static string NormalizeSpaces(this string code)
        {
            if (code.IsNone())
                return null;

            string res = _specialSymbolsRegex.Replace(code, "").Replace("\u200B","");

            res = _multipleSpacesRegex.Replace(res, " ");
            return res.Trim();
        }

        private static readonly System.Text.RegularExpressions.Regex _specialSymbolsRegex = new System.Text.RegularExpressions.Regex(@"[\a\b\e\f\n\r\t\v]", System.Text.RegularExpressions.RegexOptions.Compiled);
        private static readonly System.Text.RegularExpressions.Regex _multipleSpacesRegex = new System.Text.RegularExpressions.Regex(@"[\s]+", System.Text.RegularExpressions.RegexOptions.Compiled);

        /// <summary>
        /// return distinct and ordered list by normalized white-spaces string. 
        /// </summary>
        /// <param name="enumerable"></param>
        /// <returns></returns>
        public static List<string> AsCleanedCodesList(this IEnumerable<string> enumerable) => enumerable.Select(s => s.NormalizeSpaces()?.ToUpper()).Where(s => !s.IsNone()).AsDistinctOrderedList();



        /// <summary>
        /// The result is as long as first: missing positions in second get default(TSecond), and
        /// extra items in second are ignored. Null first gives null, not an empty sequence.
        /// </summary>
        public static IEnumerable<TResult> ZipNull<TFirst, TSecond, TResult>(this IEnumerable<TFirst> first, IEnumerable<TSecond> second, Func<TFirst, TSecond, TResult> resultSelector)
        {

            if (first == null)
                return null;

            if (second != null)
            {
                // Copying to an array lets index lookups avoid enumerating second again for each
                // element.
                var secondAsArray = second.ToArray(); // the re-iteration issue
                return first.Select((f, i) => resultSelector(f, i >= secondAsArray.Length ? default(TSecond) : secondAsArray[i]));
            }
            else
                return first.Select(item => resultSelector(item, default(TSecond)));

        }

        /// <summary>
        /// Оборачивает строки в одинарные кавычки и соединят через запятую
        /// </summary>
        /// <param name="strings"></param>
        /// <returns></returns>
        public static string ToQuotedList(this IEnumerable<string> strings) => strings?.Select(n => $"'{n}'").Join(",");

        public static string[] TrimItems(this IEnumerable<string> array, bool removeEmptyItems = false)
        {
            // A null item throws on Trim.
            if (!removeEmptyItems)
                return array.Select(item => item.Trim()).ToArray();
            else
                return array.Select(item => item.Trim()).Where(item => !String.IsNullOrEmpty(item)).ToArray();
        }
        
        /// <summary>
        /// Независимо от регистра
        /// </summary>
        /// <param name="array"></param>
        /// <param name="item"></param>
        /// <returns></returns>
        public static bool ContainsInvariant(this IEnumerable<string> array, string item)
        {
            // The hash set uses an InvariantCultureIgnoreCase comparer, so the lookup ignores
            // case; a set is rebuilt on each call.
            return array == null ? false : array.ToHashSetInvariant().Contains(item);
        }

        /// <summary>
        /// Фильтрация объединением: эквивалентность "WHERE ... IN (...)"
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static IEnumerable<string> In(this IEnumerable<string> source, IEnumerable<string> target)
        {
            // Matching ignores case, and a null target matches nothing, so the result is empty.
            var cache = target.ToHashSetInvariant();
            return from v in source where cache.Contains(v) select v;
        }

        /// <summary>
        /// Фильтрация разностью: эквивалентность "WHERE ... NOT IN (...)"
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static IEnumerable<string> NotIn(this IEnumerable<string> source, IEnumerable<string> target)
        {
            // Matching ignores case; a null target excludes nothing.
            var hs = target.ToHashSetInvariant();
            return from v in source where !hs.Contains(v) select v;
        }

        public static IEnumerable<T> NoNulls<T>(this IEnumerable<T> enumerable) => enumerable.Where(v => v != null);

        public static HashSet<T> ToHashSetSafe<T>(this IEnumerable<T> enumerable) => new HashSet<T>(enumerable ?? Enumerable.Empty<T>());

        public static HashSet<string> ToHashSetInvariant(this IEnumerable<string> enumerable)
            => new HashSet<string>(enumerable ?? Enumerable.Empty<string>(), StringComparer.InvariantCultureIgnoreCase);

        public static HashSet<THash> ToHashSet<TSource, THash>(this IEnumerable<TSource> enumerable, Func<TSource, THash> selector)
            => enumerable.Select(selector).NoNulls().ToHashSet();

        public static IEnumerable<T> NoNulls<T>(this IEnumerable<T> enumerable, Func<T, object> memberSelector)
            => enumerable.Where(v => v != null && memberSelector(v) != null);

        /// <summary>
        /// Обрезать входную по последнему элементу , удовлетворяющему предикату
        /// То есть :
        /// " /abc/def/gf/we12 " будет превращена в /abc/def
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumerable"></param>
        /// <param name="predicate"></param>
        /// <returns></returns>
        /// <example>
        /// var concreteSelectRequests = allRequests.TakeUntilLast(r => r.GetType().IsOfGenericType(typeof(List<>)));
        /// </example>
        public static List<T> TakeUntilLast<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            // Keeps everything up to and including the last element that matches; when nothing
            // matches, the whole list is returned.
            var list = enumerable.ToList();
            var lastIndex = list.FindLastIndex(item => predicate(item));
            return lastIndex != -1 ? list.Take(lastIndex + 1).ToList() : list;
        }


        /// <summary>
        /// Converts item1 item2 item3   to   { {item1}, {item2}, {item3} }
        /// </summary>
        /// <param name="source"></param>
        /// <param name="columns"></param>
        /// <returns></returns>
        public static object[,] ToArray2D(this IEnumerable<IEnumerable<object>> source, int columns)
        {
            // Rows longer than columns are cut off, and shorter rows leave the remaining cells
            // null. source is enumerated twice, once to count and once to fill.
            var result = new object[source.LongCount(), columns];
            var m = 0;
            foreach (var row in source)
            {
                var n = 0;
                foreach (var item in row.Take(columns))
                {
                    result[m, n] = item;
                    n++;
                }

                m++;
            }

            return result;
        }

        public static Dictionary<string, TSource> ToDictionaryInvariant<TSource>(this IEnumerable<TSource> source, Func<TSource, string> keySelector)
            => source.ToDictionary(keySelector: keySelector, item=>item, StringComparer.InvariantCultureIgnoreCase);

        public static Dictionary<string, TItem> ToDictionaryInvariant<TSource, TItem>(this IEnumerable<TSource> source, Func<TSource, string> keySelector, Func<TSource, TItem> itemSelector) 
            => source.ToDictionary(keySelector: keySelector, elementSelector: itemSelector, StringComparer.InvariantCultureIgnoreCase);


        /// <summary>
        /// Создает словарь с уникальными ключами.
        /// Для случая источника без ключевых дубликатов работает в два раза быстрее, чем baseSet.ToLookUp(...).ToDictionary(...)
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TElement"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <param name="elementSelector"></param>
        /// <returns></returns>
        public static Dictionary<TKey, TElement> ToDistinctDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector)
        {
            // The lookup keeps every element per key, and the first one in source order supplies
            // the value; a null key is dropped.
            var lkp = source.ToLookup(keySelector);
            return source.Distinct(keySelector).NoNulls().ToDictionary(v => v, v => elementSelector(lkp[v].First()));
        }

        /// <summary>
        /// Создает словарь с уникальными ключами с помощью переданного компаратора IEqualityComparer<TKey>
        /// Для случая источника без ключевых дубликатов работает в два раза быстрее, чем baseSet.ToLookUp(...).ToDictionary(...)
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TElement"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <param name="elementSelector"></param>
        /// <param name="comparer"></param>
        /// <returns></returns>
        public static Dictionary<TKey, TElement> ToDistinctDictionary<TSource, TKey, TElement>(this IEnumerable<TSource> source,
            Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, IEqualityComparer<TKey> comparer)
        {
            // Here a null key is not filtered out, so if keySelector returns null, ToDictionary
            // throws.
            var lkp = source.ToLookup(keySelector, comparer);
            return source.Distinct(keySelector, comparer).ToDictionary(v => v, v => elementSelector(lkp[v].First()), comparer);
        }

        /// <summary>
        /// Фильтрация объединением: эквивалентность "WHERE ... IN (...)"
        /// </summary>
        /// <typeparam name="TWhat"></typeparam>
        /// <typeparam name="TWhere"></typeparam>
        /// <param name="what"></param>
        /// <param name="where"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static IQueryable<TWhat> In<TWhat, TWhere>(this IEnumerable<TWhat> what, IEnumerable<TWhere> where, Func<TWhat, TWhere, bool> selector)
            => what.Where(x => @where.Any(y => selector(x, y))).AsQueryable();

        /// <summary>
        /// Фильтрация разностью: эквивалентность "WHERE ... NOT IN (...)"
        /// </summary>
        /// <typeparam name="TWhat"></typeparam>
        /// <typeparam name="TWhere"></typeparam>
        /// <param name="what"></param>
        /// <param name="where"></param>
        /// <param name="selector"></param>
        /// <returns></returns>
        public static IEnumerable<TWhat> NotIn<TWhat, TWhere>(this IEnumerable<TWhat> what, IEnumerable<TWhere> where, Func<TWhat, TWhere, bool> selector) =>
            what.Where(x => !@where.Any(y => selector(x, y)));

        /// <summary>
        /// Разбивает коллекцию на несколько строк через запятую, длина каждой не превышает maxLengh (0 - без разбиения).
        /// </summary>
        /// <param name="source"></param>
        /// <param name="maxLengh"></param>
        /// <returns></returns>
        public static IEnumerable<string> ToCommaDelimited<T>(this IEnumerable<T> source, int maxLengh = 0)
        {
            // Null items are dropped; null or empty input gives an empty sequence.
            var list = source?.Select(v => v == null ? null : v.ToString())?.NoNulls();
            if (!list.HasAny())
                return Enumerable.Empty<string>();

            if (maxLengh == 0)
                return new[] { list.Join(",") };


            // Every item gets a slot as long as the longest item plus a comma; maxLengh = 20 with
            // longest item 4 gives 20 / 5 = 4 items per string.
            var maxLength = list.Select(v => v.Length).Max() + 1;  //+1 - за счет запятых

            // If a single item cannot fit, the result is empty rather than an overlong string.
            if (maxLengh < maxLength)
                return Enumerable.Empty<string>();

            var maxInclude = maxLengh / maxLength;
            return list.PrepareBatch(maxInclude).Select(batch => batch.Join(","));
        }

        public static string ToCommaDelimitedText<T>(this IEnumerable<T> source) => source.Select(v => v.ToString()).Join(", ");
        
        /// <summary>
        /// Провести выборку строк, согласно заявленному формату
        /// </summary>
        /// <param name="allFields"></param>
        /// <param name="formats"></param>
        /// <returns></returns>
        public static IEnumerable<string> GetFieldsFormats(this IEnumerable<string> allFields, params (string field, string format)[] formats)
        {
            // Fields are looked up ignoring case; a field with no format gives null at its
            // position, so the output stays aligned with allFields. Duplicate fields in formats
            // throw.
            var dic = formats.ToDictionaryInvariant(v => v.field, v => v.format);
            return allFields.Select(f => dic.GetValueOrDefault(f));
        }


        public static Type GetElementType<T>(this IEnumerable<T> source, bool actualType) where T: class
        {
            // With actualType, the runtime type of the first non-null item is used; otherwise the
            // static element type is used.
            if (actualType && source.Any(v => v != null))
                return source.First(v => v != null).GetType();
            else
                return source.GetType().GetTypeOfEnumerableElement();
        }

        public static IEnumerable<TResult> Distinct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector)
            => source.Select(selector).Distinct();

        public static IEnumerable<TResult> Distinct<TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TResult> selector, IEqualityComparer<TResult> comparer)
            => source.Select(selector).Distinct(comparer);

        public static int IndexOf<T>(this IEnumerable<T> source, Func<T, bool> condition)
        {
            var index = 0;
            foreach (var item in source)
            {
                if (condition(item))
                    return index;
                index++;
            }
            return -1;
        }

        public static IEnumerable<object> EnumerateArray(this object array)
        {
            // Enumeration is late-bound, so array must be enumerable at runtime or this throws
            // when iterated.
            foreach (object item in (dynamic)array)
            {
                yield return item;
            }
        }

        /// <summary>
        /// Yields the items after the first one equal to item; the match itself is excluded. If
        /// there is no match, nothing is yielded.
        /// </summary>
        public static IEnumerable<T> After<T>(this IEnumerable<T> items, T item)
        {
            if (item == null)
                yield break;
            var found = false;
            foreach (var current in items)
            {
                if (!found)
                    found = current.Equals(item);
                else if (found)
                    yield return current;
            }
        }

        /// <summary>
        /// Yields items up to the first one equal to item, excluding that item; a null item in the
        /// sequence throws on Equals.
        /// </summary>
        public static IEnumerable<T> Till<T>(this IEnumerable<T> items, T item)
        {
            foreach (var current in items)
            {
                if (current.Equals(item))
                    break;
                yield return current;
            }
        }


    }
}
