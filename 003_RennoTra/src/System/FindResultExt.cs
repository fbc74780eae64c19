/*
 * Extension helpers that turn cache lookups into item queries and prepare typed ids for those
 * lookups. Each MakeDoubleQueryAsync overload takes a cache find result split into found items and
 * not-found entries. It first queries by the found items' distinct primary ids, then queries the
 * remaining ids, and concatenates both results. Whichever query fails first is returned instead.
 * The other helpers fill id types through a cache, validate typed ids against the cache's id
 * fields, swap matching ISIN 144A codes for ISIN codes, and flatten multi-valued cache hits into a
 * lookup.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using Efir.DataHub.Models;
using BridaZo.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace System
{
    public static class FindResultExt
    {
        public static async Task<IQueryResult<IEnumerable<TResponseItem>>> MakeDoubleQueryAsync<TResponseItem, TCacheItem>
            (this (IDictionary<TypedId, TCacheItem> Results, IDictionary<TypedId, FindResult> NotFoundResults) findResult
            , Func<IEnumerable<long>, Task<IQueryResult<IEnumerable<TResponseItem>>>> foundQuery
            , Func<IEnumerable<TypedId>, Task<IQueryResult<IEnumerable<TResponseItem>>>> notFoundQuery)
            where TCacheItem : class, ICacheItem
        {
            var primaryIds = findResult.Results.GetPrimaryIds();

            // With no primary ids, the found query is skipped and an empty successful result
            // stands in, so the not-found query can still run.
            var foundResult = primaryIds.HasAny()
                ? await foundQuery(primaryIds)
                : QueryResult.FromResult(Enumerable.Empty<TResponseItem>());

            // A failed found query is returned as is, and the not-found query is never called.
            if (foundResult.Fail || findResult.NotFoundResults.HasNothing())
                return foundResult;

            // Only entries marked FindResult.Error are queried again, expanded through
            // GetCorrectedTypedIds and deduplicated. This overload calls notFoundQuery even when
            // that set is empty.
            var notFoundTypedIds = findResult.NotFoundResults
                .Where(v => v.Value == FindResult.Error)
                .SelectMany(v => v.Key.GetCorrectedTypedIds())
                .Distinct();

            var notFoundResult = await notFoundQuery(notFoundTypedIds);

            return notFoundResult.Fail
                ? notFoundResult
                : new QueryResult<IEnumerable<TResponseItem>>(foundResult.Value.Concat(notFoundResult.Value));
        }

        public static async Task<IQueryResult<IEnumerable<TResponseItem>>> MakeDoubleQueryAsync<TResponseItem, TCacheItem>
            (this (IDictionary<TypedId, TCacheItem> Results, IDictionary<TypedId, FindResult> NotFoundResults) findResult
            , Func<IEnumerable<long>, Task<IQueryResult<IEnumerable<TResponseItem>>>> foundQuery
            , Func<IEnumerable<string>, Task<IQueryResult<IEnumerable<TResponseItem>>>> notFoundQuery)
            where TCacheItem : class, ICacheItem
        {
            var primaryIds = findResult.Results.GetPrimaryIds();

            var foundResult = primaryIds.HasAny()
                ? await foundQuery(primaryIds)
                : QueryResult.FromResult(Enumerable.Empty<TResponseItem>());

            if (foundResult.Fail || findResult.NotFoundResults.HasNothing())
                return foundResult;

            // Found keys are compared by Id alone, ignoring type. If the cache found "X" under one
            // type and a not-found key corrects to "X", "X" is not queried again.
            var findResultFoundHashSet = findResult.Results.Keys.Select(key => key.Id).ToHashSet();
            // Every not-found key is used here, whatever its FindResult value.
            var notFoundResults = findResult.NotFoundResults.Keys
                .SelectMany(id => id.GetCorrectedIds())
                .Where(id => !findResultFoundHashSet.Contains(id))
                .Distinct();

            // When every corrected id was already found, the not-found query is skipped and only
            // the found items are returned.
            var notFoundResult = notFoundResults.HasAny()
                ? await notFoundQuery(notFoundResults)
                : QueryResult.FromResult(Enumerable.Empty<TResponseItem>());

            return notFoundResult.Fail
                ? notFoundResult
                : new QueryResult<IEnumerable<TResponseItem>>(foundResult.Value.Concat(notFoundResult.Value));
        }

        /// <summary>
        /// Output keeps the order and count of the input codes. A code is replaced only when its
        /// cached item's isin144a equals the code under invariant comparison and isincode passes
        /// Is(). Otherwise the original Id is returned.
        /// </summary>
        public static IEnumerable<string> Isin144aToIsin(this IFinToolCache finToolCache, IEnumerable<string> codes)
        {
            var tcodes = codes.ToTypedIds();
            var map = finToolCache.FindItems(tcodes).Item1.Untyped();
            return tcodes.Select(code =>
            {
                var fintool = map.GetValueOrDefault(code);
                return !(fintool is null)
                    && fintool.isin144a?.EqualsInvariant(code.Id) == true
                    && fintool.isincode.Is()
                        ? fintool.isincode
                        : code.Id;
            });
        }

        public static IEnumerable<TypedId> FillTypesDistinct<T>(this IEnumerable<TypedId> codes, ITypedCache<T> cache) where T : class, ICacheItem
            => cache.FillIdsTypes(codes).Distinct();

        /// <summary>
        /// FillTypes yields tuples, and only the typed id in the first element is kept.
        /// </summary>
        public static IEnumerable<TypedId> FillIdsTypes<T>(this ITypedCache<T> cache, IEnumerable<TypedId> codes) where T : class, ICacheItem
            => cache.FillTypes(codes).Select(v => v.Item1);

        public static IEnumerable<long> GetPrimaryIds<T>(this (IDictionary<TypedId, T> Results, IDictionary<TypedId, FindResult> NotFoundResults) findResult) where T : ICacheItem
            => findResult.Results.Values.Select(f => f.GetPrimaryId()).Distinct();

        /// <summary>
        /// Checks run in order: a missing type gives NotSet, a type not among the field names gives
        /// WrongType, and a field without a validator gives NotSet. Otherwise the validator's
        /// result decides. When it reports NotSet, the id is rebuilt with the validator's second
        /// value as the third TypedId argument.
        /// </summary>
        internal static IEnumerable<(TypedId TypedId, FindResult ResultError)> ValidateIds(this IEnumerable<CacheIdField> idFields, IEnumerable<TypedId> typedIds)
        {
            var idCodes = idFields.Select(v => v.Name).ToHashSetInvariant();
            var validators = idFields.NoNulls(v => v.Validator).ToDictionaryInvariant(v => v.Name, v => v.Validator);

            var validateResluts = typedIds.Select(v =>
            {
                if (v.Type.IsNone())
                    return (v, FindResult.NotSet);

                if (!idCodes.Contains(v.Type))
                    return (v, FindResult.WrongType);

                if (!validators.TryGetValue(v.Type, out var validator))
                    return (v, FindResult.NotSet);

                var validateResult = validator.ValidateCode(v.Id);

                return validateResult.Item1 != FindResult.NotSet
                    ? (v, validateResult.Item1)
                    : (new TypedId(v.Id, v.Type, validateResult.Item2), FindResult.NotSet);
            });

            // ToList runs every validator once here, so later enumeration does not validate again.
            return validateResluts.ToList();
        }

        /// <summary>
        /// Each found entry contributes its Item2 value first, followed by its Item3 values, all
        /// under the group's typed id. Errors from FindAllItems pass through unchanged.
        /// </summary>
        public static (ILookup<TypedId, T> Results, IDictionary<TypedId, FindResult> Errors) GetAllIssues<T>
            (this ITypedCache<T> cache, IEnumerable<TypedId> instrumentTypedIds) where T : class, ICacheItem
        {
            var found = cache.FindAllItems(instrumentTypedIds.FillTypesDistinct(cache));

            return
                (found.Item1
                    .SelectMany(group =>
                        group.SelectMany(x =>
                            x.Item3.Prepend(x.Item2)
                                .Select(value => (group.Key, value))
                        ))
                    .ToLookup(x => x.Key, x => x.value), found.Item2);
        }
    }
}
