/*
 * Extension helpers that turn raw codes into TypedId arrays, look them up in caches and reshape
 * the resulting pair of found and not-found dictionaries into log messages, summaries, keyed
 * dictionaries and FindResultItem rows. Lookups go through the cache's FindItems, FindAllItems or
 * TryFindItems, and their output feeds the ToFindResult overloads, WarnNotFound and
 * HasNoValidCodes, or CheckIdentifiers. Deduplication of TypedId keys goes through
 * TypedIdComparer, so codes that comparer treats as equal collapse to one entry.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace System
{
    public static class TypedIdExt
    {
        /// <summary>
        /// One shared comparer instance used by Distinct, ToTypedIdDictionary and ToHashSet, so all
        /// three judge equal codes the same way.
        /// </summary>
        static readonly TypedIdComparer _typedIdComparer = new TypedIdComparer();

        /// <summary>
        /// Тип кода ИНН, как его называет кэш компаний.
        /// </summary>
        public const string TYPE_INN = "inn";

        /// <summary>
        /// Uses the shared comparer rather than TypedId's own equality, so duplicates are decided
        /// by that comparer's rules.
        /// </summary>
        public static IEnumerable<TypedId> Distinct(this IEnumerable<TypedId> data)
            => data.Distinct(_typedIdComparer);

        /// <summary>
        /// True only when Id parses as a 64-bit integer; a null, non-numeric or overflowing Id
        /// gives false.
        /// </summary>
        public static bool IsNumeric(this TypedId code)
            => long.TryParse(code.Id, out var _);

        /// <summary>
        /// Null input yields null rather than an empty array; order and duplicates follow the
        /// input.
        /// </summary>
        public static string[] GetIds(this IEnumerable<TypedId> typedIds)
            => typedIds?.Select(v => v.Id).ToArray();

        /// <summary>
        /// Null input yields null through the conditional chain; otherwise the ids are joined with
        /// ", ".
        /// </summary>
        public static string GetJoinedIds(this IEnumerable<TypedId> typedIds)
            => typedIds?.GetIds().Join(", ");

        /// <summary>
        /// Writes one warning per not-found result group and an error when nothing was found, then
        /// returns true when Found is empty. callerName is filled in by the compiler with the
        /// calling member's name and prefixes every message.
        /// </summary>
        public static bool HasNoValidCodes<T>(this (IDictionary<TypedId, T> Found, IDictionary<TypedId, FindResult> NotFound) findResult,
                                              IAddInLogger logger,
                                              [CallerMemberName] string callerName = "")
        {
            findResult.WarnNotFound(logger, callerName);

            // any is false exactly when Found is empty, and in that case summaryMessage is always
            // one of the two fixed texts, so the error never carries a null message.
            var (any, summaryMessage, _) = findResult.GetFindResultSummary();
            if (!any)
                logger.Error($"{callerName}: {summaryMessage}");
            // Same condition as !any above, so a true result always comes with the logged error.
            return !findResult.Found.Any();
        }

        public static void WarnNotFound<T>(this (IDictionary<TypedId, T> Found, IDictionary<TypedId, FindResult> NotFound) findResult,
                                           IAddInLogger logger,
                                           [CallerMemberName] string callerName = "")
        {
            // Each warning covers one distinct FindResult value together with all codes that
            // received it.
            if(findResult.NotFound.Any())
                findResult.NotFound.GetFindResultDescr().ForEach(v => logger.Warn($"{callerName}: {v}"));
        }

        public static (bool Any, string SummaryMessage, IEnumerable<string> ResultDescr) GetFindResultSummary<T>(this (IDictionary<TypedId, T> Found, IDictionary<TypedId, FindResult> NotFound) findResult)
        {
            var notFoundDescr = findResult.NotFound.GetFindResultDescr();
            // Both dictionaries empty gives the "no codes given" text, only not-found entries give
            // the "no valid code" text, and anything found leaves the message null.
            var summaryMessage = findResult.Found.HasNothing() && findResult.NotFound.HasNothing()
                ? "Не задано ни одного кода"
                : findResult.Found.HasNothing() && findResult.NotFound.Any()
                ? "Не задано ни одного корректного кода"
                : default;

            // ResultDescr is a lazy query over NotFound and is re-evaluated each time it is
            // enumerated.
            return (findResult.Found.Any(), summaryMessage, notFoundDescr);
        }

        static IEnumerable<string> GetFindResultDescr(this IDictionary<TypedId, FindResult> notFound)
        {
            // For each distinct result value the whole dictionary is scanned again; e.g. A and C
            // with result X and B with result Y give two lines, one listing A, C and one listing
            // B.
            var forDescription = notFound.Select(v => v.Value).Distinct();
            return forDescription.Select(result => notFound.Where(v => v.Value == result).Select(v => v.Key).Pipe(v => $"Результат поиска кодов: {result.GetEnumDescription()}: {v.GetJoinedIds()}"));
        }

        public static Dictionary<long?, (TypedId Code, TSource Source)> ToPrimaryIdDictionary<TSource>(this IDictionary<TypedId, TSource> source)
            where TSource : ICacheItem
        {
            // Groups entries by the item's primary id and keeps the first entry of each group, so
            // several codes resolving to the same record collapse into one; groups are never
            // empty, so FirstOrDefault always finds a row.
            return source.ToLookup(v => v.Value.GetPrimaryId())
                         .ToDictionary(id => new long?(id.Key),
                                       rows => { var tuple = rows.FirstOrDefault(); return (tuple.Key, tuple.Value); });
        }

        /// <summary>
        /// Null input gives null; Distinct here resolves to this class's TypedId overload, so
        /// duplicates are removed with the shared comparer.
        /// </summary>
        public static TypedId[] ToTypedIds(this IEnumerable<string> ids, string type = default)
            => ids?.Select(id => new TypedId(id, type)).Distinct().ToArray();

        /// <summary>
        /// Each element is passed through getter before being wrapped with the optional type.
        /// </summary>
        public static TypedId[] ToTypedIds<T, TResult>(this IEnumerable<T> ids, Func<T, TResult> getter, string type = default)
            => ids.Select(id => new TypedId(getter(id), type)).Distinct().ToArray();

        /// <summary>
        /// Each element is wrapped by its ToString form; a null element gives a TypedId with a null
        /// Id.
        /// </summary>
        public static TypedId[] ToTypedIds<T>(this IEnumerable<T> ids, string type = default)
            => ids?.Select(id => new TypedId(id?.ToString(), type)).Distinct().ToArray();

        public static IEnumerable<FindResultItem> ToFindResultDistinct<T>(this ITypedCache<T> cache, IEnumerable<TypedId> codes)
            where T : class, ICacheItem, IRequestedCode, ICheckIdentifier, new()
        {
            var result = cache.FindItems(codes);
            // The method group matches Select's indexed overload, so each row gets its zero-based
            // position after UpdateRequestedCodesDistinct has processed the found items.
            return result.found.Values.UpdateRequestedCodesDistinct(cache, codes, result).Select(NewWithFoundTypeResultItem);
        }

        public static IEnumerable<FindResultItem> ToFindResult<T>(this (IDictionary<TypedId, T> Found, IDictionary<TypedId, FindResult> NotFound) findResult)
            where T : class, ICacheItem, IRequestedCode, new()
        {
            // Every found row gets index 0, and not-found rows carry only the code and its result,
            // with no item.
            return findResult.Found.Select(v => v.Value.NewWithoutFoundTypeResultItem(0, findResult.NotFound))
                             .Concat(findResult.NotFound.Select(v => new FindResultItem(default, v.Key, v.Value)));
        }

        public static IEnumerable<FindResultItem> ToFindResult<T>(this IVeryLightCache<T> cache, IEnumerable<TypedId> codes)
           where T : class, ICacheItem
        {
            var (found, notFound) = cache.FindItems(codes);

            // The final pass overwrites Number with a 1-based position across found rows followed
            // by not-found rows; e.g. two found and one missing code give 1, 2, 3.
            return found.Select(v => v.Value.NewWithoutFoundTypeResultItem(default, v.Key, notFound))
                        .Concat(notFound.Select(v => new FindResultItem(default, v.Key, v.Value)))
                        .ForEach((v, i) => v.Number = i + 1);
        }

        public static IEnumerable<FindResultItem> ToFindResult<T>(this ITypedCache<T> cache, IEnumerable<TypedId> codes)
            where T : class, ICacheItem, ICheckIdentifier, new()
        {
            var result = cache.FindItems(codes);
            // Unlike the IVeryLightCache overload, rows here keep the zero-based index from
            // Select.
            return result.found.Values.UpdateRequestedCodes(cache, codes, result).Select((v, i) => v.NewWithFoundTypeResultItem(i));
        }

        static FindResultItem NewWithoutFoundTypeResultItem<T>(this T item, int index, TypedId code, IDictionary<TypedId, FindResult> notFound)
            where T : ICacheItem
        {
            // The row is valid when the code that matched the item is absent from notFound; the
            // found type is left empty.
            return new FindResultItem(index, item, code, default, !notFound.ContainsKey(code));
        }

        static FindResultItem NewWithoutFoundTypeResultItem<T>(this T item, int index, IDictionary<TypedId, FindResult> notFound)
            where T : IRequestedCode, ICacheItem
        {
            // Both the key and the found type come from the item's own TypedId, and the found type
            // is set only when the item has a non-default primary id.
            return new FindResultItem(index, item, item.GetTypedId(), item.GetPrimaryId() != default ? (TypedId?)item.GetTypedId() : null, !notFound.ContainsKey(item.GetTypedId()));
        }

        public static FindResultItem NewWithFoundTypeResultItem<T>(this T item, int index)
           where T : ICheckIdentifier, ICacheItem
        {
            // The found type is rebuilt from RequestedCode and FoundType, and validity comes from
            // IsValid rather than from a not-found dictionary.
            return new FindResultItem(index, item, item.GetTypedId(), item.GetPrimaryId() != default ? (TypedId?)new TypedId(item.RequestedCode, item.FoundType) : null, item.IsValid);
        }

        public static IDictionary<TypedId, T> Untyped<T>(this IDictionary<TypedId, T> dict)
        {
            // Rekeys the dictionary through UntypedIdComparer, so keys equal under that comparer
            // end up as one entry.
            return dict.ToDistinctDictionary(v => v.Key, v => v.Value, new UntypedIdComparer());
        }

        public static IEnumerable<FindResultItem> ToFindResult<T>(this IDictionary<TypedId, T> found)
           where T : ICacheItem, IRequestedCode
        {
            // Validity is whether the item's own TypedId is also a key; an item reached only
            // through a different code is marked invalid.
            return found.Select((v, i) => new FindResultItem(i, v.Value, v.Key, v.Key, found.ContainsKey(v.Value.GetTypedId())));
        }

        public static bool TryFindItem<T>(this ITypedCache<T> cache, TypedId id, out (TypedId Code, T Item, FindResult FindResult) result)
            where T : class, ICacheItem
        {
            // Wraps the single id in a one-element sequence and reuses the batch lookup.
            var success = cache.TryFindItems(id.Yield(), out var items);
            var (found, notFound) = items;

            // A found result needs no not-found entry at all; otherwise the first not-found code
            // and its result are returned with a default item. The return value comes from
            // TryFindItems and is decided separately from result.
            result = found.Count > 0 && notFound.Count == 0
                ? (found.Keys.First(), found.Values.First(), FindResult.ValidOrFound)
                : (notFound.Keys.FirstOrDefault(), default, notFound.Values.FirstOrDefault());

            return success;
        }

        public static bool TryFindItem<T>(this ITypedCache<T> cache, string id, out T item)
            where T : class, ICacheItem
        {
            // Builds a TypedId with no type; item is reset to default whenever the lookup returns
            // false.
            if (cache.TryFindItem(new TypedId(id), out var result))
            {
                item = result.Item;
                return true;
            }

            item = default;
            return false;
        }

        public static bool TryFindItems<T>(this ITypedCache<T> cache,
                                           IEnumerable<TypedId> codes,
                                           out (IDictionary<TypedId, T> Found, IDictionary<TypedId, FindResult> NotFound) result)
            where T : class, ICacheItem
        {
            var (found, notFound) = cache.FindAllItems(codes);
            // FindAllItems returns groups of matches, and only the first tuple of each group
            // supplies the key and the value.
            var itemsFound = found.ToDistinctDictionary(v => v.First().Item1, v => v.First().Item2, new TypedIdComparer());
            result = (itemsFound, notFound);
            // True when at least one code produced a match.
            return result.Found.Count > 0;
        }

        public static IEnumerable<long> GetPrimaryIds<T>(this IDictionary<TypedId, T> found)
            where T : ICacheItem
        {
            // Yields each distinct primary id greater than zero, so zero and negative ids are
            // dropped.
            return found.Values.Distinct(v => v.GetPrimaryId()).Where(v => v > 0);
        }

        public static IDictionary<TypedId, T> ToTypedIdDictionary<T>(this IEnumerable<T> data)
            where T : IRequestedCode
        {
            // Keys come from each item's TypedId, and items with keys equal under the shared
            // comparer reduce to one entry.
            return data.ToDistinctDictionary(v => v.GetTypedId(), v => v, _typedIdComparer);
        }

        public static Dictionary<TypedId, TElement> ToDistinctDictionary<TSource, TElement>(this IEnumerable<TSource> source,
                                                                                            Func<TSource, TypedId> keySelector,
                                                                                            Func<TSource, TElement> elementSelector)
        {
            var comparer = new TypedIdComparer();
            // The lookup and Distinct share one comparer, so every distinct key has a group; the
            // value comes from the earliest source element with that key. The source is enumerated
            // twice.
            var lkp = source.ToLookup(keySelector, comparer);
            return source.Distinct(keySelector, comparer)
                         .ToDictionary(v => v, v => elementSelector(lkp[v].First()), comparer);
        }

        public static string ConvertToIsin(this IFinToolCache finToolCache, string code)
            => finToolCache.FindItems(new TypedId(code).Yield()).found.FirstOrDefault().Value?.isincode ?? code;

        public static HashSet<TypedId> ToHashSet(this IEnumerable<TypedId> typedIds)
        {
            // Uses the shared comparer, so membership matches the Distinct overload above.
            return new HashSet<TypedId>(typedIds, _typedIdComparer);
        }

        public static IEnumerable<T> CheckIdentifiers<T>(this ITypedCache<T> cache, IEnumerable<TypedId> codes)
            where T : class, ICacheItem, ICheckIdentifier, new()
        {
            var (found, notFound) = cache.FindAllItems(codes);
            // Maps each id field name to its position in IdFields, which GetCodesInfo uses
            // alongside the candidates.
            var identifierIndexes = cache.IdFields.Select((item, index) => (item, index)).ToDictionaryInvariant(v => v.item.Name, v => v.index);
            // The first match of each group becomes the candidate checked for its code.
            var forCheck = found.ToDistinctDictionary(v => v.FirstOrDefault().Item1, v => v.FirstOrDefault().Item2);
            return Enumerable.SelectMany(RequestedCodeExtensions.GetCodesInfo(codes, forCheck.ToLookup(kv => kv.Key, kv => kv.Value, new TypedIdComparer()), identifierIndexes),
                                         codeInfo =>
                                         {
                                             // A matched code yields at least one clone per match
                                             // group; an unmatched code yields exactly one empty
                                             // placeholder.
                                             if (found.Contains(codeInfo.Original))
                                                 return found[codeInfo.Original].SelectMany(kvp =>
                                                 {
                                                     T New(TypedId code, T item)
                                                     {
                                                         // Cloning leaves the cached item untouched while
                                                         // per-request fields are written; being shallow,
                                                         // reference members stay shared.
                                                         var clone = item.CreateShallowClone();
                                                         clone.RequestedCode = code.Id;
                                                         clone.FoundType = code.Type;
                                                         clone.IsValid = !notFound.ContainsKey(code);
                                                         // RequestedType is overwritten only for typed
                                                         // requests; untyped ones keep the value copied from
                                                         // the cached item.
                                                         if (!codeInfo.Untyped)
                                                             clone.RequestedType = code.Type;
                                                         clone.RequestedCodeError = item.GetRequestedCodeError(code, codeInfo, notFound, cache.CacheType);
                                                         return clone;
                                                     }

                                                     var first = New(kvp.Item1, kvp.Item2);
                                                     // Item3 holds further items found for the same code,
                                                     // and each gets its own clone with the same
                                                     // requested code.
                                                     var rest = kvp.Item3.Select(v => New(kvp.Item1, v));
                                                     return first.Yield().Concat(rest).ToArray();
                                                 });
                                             else
                                             {
                                                 T[] EmptyT(TypedId code, FindResult findResult)
                                                 {
                                                     var item = new T();
                                                     item.RequestedCode = code.Id;
                                                     item.RequestedType = code.Type;
                                                     item.RequestedCodeError = findResult.GetErrorText(cache.CacheType);
                                                     // IsEmpty flags that the row carries no cached data,
                                                     // only the request and its error text.
                                                     item.IsEmpty = true;
                                                     return new T[] { item };
                                                 }

                                                 // A code absent from both collections is reported
                                                 // with FindResult.NotFound.
                                                 return notFound.TryGetValue(codeInfo.Original, out var findResult) ? EmptyT(codeInfo.Original, findResult)
                                                                                                                     : EmptyT(codeInfo.Original, FindResult.NotFound);
                                             }
                                         }).ToArray();
        }
    }
}
