/*
 * Resolves requested typed codes against a cache whose generic type is known only at runtime and
 * returns one result per output item. FindItems is called through reflection, and codes are
 * collapsed to one entry per id. Each code is then matched to input items by typed code, cached
 * primary id or id-field value, yielding clones that carry the requested code, type and error
 * text. Codes without a match become blank or not-found items, and input items no code claimed are
 * kept with an unexpected-return error. Apart from the empty-code case, every output item is a
 * clone or a new instance, so inputs are not modified.
 */
using RennoTra.Models;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace RennoTra.Caches
{
    /// <summary>
    /// Non-generic entry points over ITypedCache, with private helpers for cloning and annotating
    /// IRequestedCode items.
    /// </summary>
    public static class NonGenericCacheExtentions
    {
        /// <summary>
        /// The items FindItems returns serve both as the data to annotate and as the cached lookup.
        /// The cache is queried only once because the same find result is passed down.
        /// </summary>
        public static IEnumerable<FindResultItem> ToFindResultDistinct(this ITypedCache cache, IEnumerable<TypedId> codes)
        {
            // The reasons dictionary holds one FindResult per code that was not a plain hit; codes
            // absent from it count as valid or found.
            var (found, result) = cache.FindNonGeneric(codes);
            // The Select overload passes each item's zero-based position, which becomes the
            // FindResultItem index.
            return found.Values.Cast<IRequestedCode>().UpdateRequestedCodesDistinct(cache, codes, (found, result)).Select(NewWithFoundTypeResultItemNG);
        }

        /// <summary>
        /// The item must implement ICacheItem and ICheckIdentifier, or the casts throw
        /// InvalidCastException. The found id (requested code plus found type) is filled only when
        /// the primary id is non-zero, otherwise it is null.
        /// </summary>
        private static FindResultItem NewWithFoundTypeResultItemNG(this IRequestedCode item, int index)
            => new FindResultItem(index, (ICacheItem)item, item.GetTypedId(), ((ICacheItem)item).GetPrimaryId() != 0 ? new TypedId(item.RequestedCode, ((ICheckIdentifier)item).FoundType) : default(TypedId?), ((ICheckIdentifier)item).IsValid);

        /// <summary>
        /// Bridges to ITypedCache&lt;T&gt;.FindItems, whose T is not known at compile time.
        /// </summary>
        private static (IDictionary<TypedId, ICacheItem> items, IDictionary<TypedId, FindResult> findResult) FindNonGeneric(this ITypedCache cache, IEnumerable<TypedId> codes)
        {
            // This takes the first closed ITypedCache<> the cache implements; a cache without one
            // makes FirstOrDefault return null, so GetMethod throws.
            var method = cache.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ITypedCache<>))
                .GetMethod("FindItems");

            // The result is read dynamically as a tuple: Item1 enumerates key/value pairs, and
            // Item2 must already be an IDictionary<TypedId, FindResult>.
            dynamic findResult = method.Invoke(cache, new object[] { codes });

            // The items are re-keyed under TypedIdComparer, so keys that compare equal under it
            // make ToDictionary throw.
            var ret = ((IEnumerable)findResult.Item1).Cast<dynamic>().Select(v => ((TypedId)v.Key, (ICacheItem)v.Value)).ToDictionary(v => v.Item1, v => v.Item2, new TypedIdComparer());
            return (ret, ((IDictionary<TypedId, FindResult>)findResult.Item2));
        }

        /// <summary>
        /// Reuses a supplied find result, or queries the cache for mapTo when none is given.
        /// </summary>
        private static IEnumerable<IRequestedCode> UpdateRequestedCodesDistinct(this IEnumerable<IRequestedCode> data, ITypedCache cache, IEnumerable<TypedId> mapTo, (IDictionary<TypedId, ICacheItem> items, IDictionary<TypedId, FindResult> findResult)? findResult = null, bool noEmpty = false)
        {
            findResult = findResult ?? cache.FindNonGeneric(mapTo);
            var (indexed, notFound) = findResult.Value.FindResultToLookup();
            // Codes are grouped by id so that each id is handled once, however often it was
            // requested.
            var codesInfo = RequestedCodeExtensions.GetCodesInfo(mapTo, indexed, cache.GetTypesOrder()).ToLookup(v => v.Id, new TypedIdComparer()).Select(v =>
            {
                // OrderBy is stable and ranks entries without DuplicateOf first. A group is marked
                // duplicate only when every entry in it is a duplicate; for example, one plain
                // request plus one duplicate yields DuplicateOf null.
                var original = v.OrderBy(i => i.DuplicateOf == null ? 0 : 1).First();
                return new CodeInfo { Id = v.Key, DuplicateOf = original.DuplicateOf, Untyped = false };
            });

            // The null selector means by-code matching is not used on this path.
            return data.UpdateRequestedCodes(findResult.Value, codesInfo, cache.IdFields.Select(f => f.FieldName).ToList(),
                noEmpty, null, cache.CacheType);
        }

        /// <summary>
        /// Maps every code in mapTo to output items, then appends the input items that no code
        /// claimed.
        /// </summary>
        private static IEnumerable<IRequestedCode> UpdateRequestedCodes(this IEnumerable<IRequestedCode> maybeData, (IDictionary<TypedId, ICacheItem> items, IDictionary<TypedId, FindResult> findResult) findResult, IEnumerable<CodeInfo> mapTo, IEnumerable<string> idFields,
            bool noEmpty, Func<IRequestedCode, string> requestedCodeSelector, CacheType cacheType)
        {
            // With no codes, the input is returned as is, with no cloning or annotation.
            if (mapTo.HasNothing())
            {
                return maybeData;
            }

            // This is a second lookup keyed by trimmed TypedIds, used when the exact key misses.
            var trimmedMap = findResult.items.Where(v => v.Key.GetTrimmed() != null).ToDictionary(v => v.Key.GetTrimmed().Value, v => v.Value, new TypedIdComparer());
            var lookupCached = maybeData?.Distinct().ToLookup(v => v.GetSecondaryId());
            // Without a selector, lookupByCode is built over an empty array, so every Contains on
            // it is false.
            var data = requestedCodeSelector == null ? Array.Empty<IRequestedCode>() : maybeData;
            var lookupByCode = data.ToLookup(v => new TypedId(requestedCodeSelector(v)));
            // Only items that carry a RequestedType take part, keyed by code plus type.
            var lookupNonCached = maybeData?.Where(v => v.RequestedType.Is()).ToLookup(v => new TypedId(v.RequestedCode, v.RequestedType), new TypedIdComparer());
            // New blank items copy the runtime type of the first input; an empty input falls back
            // to NoDataType.
            var itemType = maybeData.FirstOrDefault()?.GetType() ?? typeof(NoDataType);
            var properties = itemType.GetPropertiesDict();
            // Each id-field value of each item becomes a key (value, field name) pointing at that
            // item; entries with an empty value are dropped.
            var dataKeysMap = maybeData.SelectMany(v => idFields.Select(f => (new TypedId(v.GetPropertyValue(f, properties)?.ToString(), f), v))).Where(v => v.Item1.Id.Is()).ToDistinctDictionary(v => v.Item1, v => v.Item2, new TypedIdComparer());
            var primaryIds = findResult.items.GetPrimaryIds().ToHashSetSafe();
            // These are input items whose secondary id is not a found primary id. When nothing was
            // found, every input item counts.
            var unexpected = maybeData.Where(v => primaryIds.Count == 0 || !primaryIds.Contains(v.GetSecondaryId())).ToLookup(v => v.GetSecondaryId());
            var used = mapTo.SelectMany(code =>
            {
                // A code absent from the reasons dictionary counts as ValidOrFound.
                var reason = findResult.findResult.GetValueOrDefault(code.Id, FindResult.ValidOrFound);
                var fromData = FromData(code, reason);
                if (fromData != null)
                {
                    return fromData;
                }

                // The exact key is tried first, then the trimmed form of the key.
                if (!findResult.items.TryGetValue(code.Id, out var item) && !trimmedMap.TryGetValue(code.Id, out item))
                {
                    return NotFound(code.Id);
                }

                if (item == null)
                {
                    return NotFound(code.Id);
                }

                // A found cache entry with no matching input item still yields an empty
                // placeholder carrying the duplicate and reason notes.
                return FromCached(code, item, reason) ?? NewEmptyItem(code.Id, itemType, (code.DuplicateOf, code.Untyped), reason, cacheType);
            }).ToList();
            // Empty placeholders never claim an input item.
            var usedIds = used.Where(v => !v.IsEmpty).Select(v => v.GetSecondaryId()).ToHashSetSafe();

            // Unclaimed, non-empty input items come first with an unexpected-return error,
            // followed by the mapped items in code order.
            return maybeData.Where(v => !v.IsEmpty && !usedIds.Contains(v.GetSecondaryId()))
                .Select(v => WithRequested(v, r => r.RequestedCodeError = $"{RequestedCodeExtensions.RETURNS_NOT_EXPECTED_DESC}: {v.GetSecondaryId()}"))
                .ToList()
                .Concat(used)
                .ToList();

            // Returns null when the input data does not resolve the code, so the caller falls
            // through to the cache lookup.
            IRequestedCode[] FromData(CodeInfo code, FindResult findResultValue)
            {
                if (code.Id.Id.IsNone())
                {
                    return NewEmptyItem(code.Id, itemType, (code.DuplicateOf, code.Untyped), findResultValue, cacheType);
                }

                if (lookupByCode.Contains(code.Id))
                {
                    return lookupByCode[code.Id].Select(item => WithRequestedCode(item, code)).ToArray();
                }

                var key = new TypedId(code.Id.Id);
                // The exact typed match is tried first; lookupByCode is then tried with an untyped
                // key built from the id alone.
                if (lookupNonCached?.Contains(code.Id) == true)
                {
                    return lookupNonCached[code.Id].Select(v => UpdateDuplicateComment(CreateIRequestedClone(v), code, cacheType: cacheType)).ToArray();
                }
                else if (lookupByCode.Contains(key))
                {
                    return lookupByCode[key].Select(item => UpdateDuplicateComment(WithRequestedCode(item, code), code, cacheType: cacheType)).ToArray();
                }

                return null;
            }

            // Input items are matched by their secondary id against the cached item's primary id.
            IRequestedCode[] FromCached(CodeInfo code, ICacheItem item, FindResult notFoundResult)
            {
                if (lookupCached?.Contains(item.GetPrimaryId()) != true)
                {
                    return null;
                }

                return lookupCached[item.GetPrimaryId()].Select(v => UpdateDuplicateComment(WithRequestedCode(v, code), code, notFoundResult, cacheType)).ToArray();
            }

            // The item is cloned, so the same input item can be mapped to several codes without
            // interference.
            IRequestedCode WithRequestedCode(IRequestedCode item, CodeInfo codeInfo)
            {
                return WithRequested(item, clone =>
                {
                    clone.RequestedCode = codeInfo.Id.Id;
                    if (clone is ICheckIdentifier withFoundType)
                    {
                        withFoundType.FoundType = codeInfo.Id.Type;
                        // An Original that has an id takes precedence as the requested type over
                        // the id's own type.
                        clone.RequestedType = codeInfo.Original.Id.Is() ? codeInfo.Original.Type : codeInfo.Id.Type;
                        // The item is valid only when neither the id nor the original has a
                        // recorded failure reason.
                        withFoundType.IsValid = !findResult.findResult.ContainsKey(codeInfo.Id) && !findResult.findResult.ContainsKey(codeInfo.Original);
                    }
                    else
                    {
                        clone.RequestedType = codeInfo.Id.Type;
                    }
                });
            }

            // Order of checks: a recorded reason comes first; then, if noEmpty is set, the code is
            // dropped entirely; otherwise a generic not-found item is built.
            IRequestedCode[] NotFound(TypedId code)
            {
                if (findResult.findResult.TryGetValue(code, out var reason))
                {
                    return NotFoundWithReason(code, reason);
                }

                // With noEmpty set, a code that has neither a cached item nor a reason produces no
                // output at all.
                if (noEmpty)
                {
                    return Array.Empty<IRequestedCode>();
                }

                return NewItem(code, itemType, FindResult.NotFound.GetErrorText(cacheType: cacheType), FindData(code));
            }

            // A numeric code whose id matches unexpected input items reports those items as not
            // found, instead of building a new item.
            IRequestedCode[] NotFoundWithReason(TypedId code, FindResult reason)
            {
                // A non-numeric code, or one with no unexpected match, gets a new item carrying
                // the recorded reason's text.
                if (!long.TryParse(code.Id, out var id) || !unexpected.Contains(id))
                {
                    return NewItem(code, itemType, reason.GetErrorText(cacheType: cacheType), FindData(code));
                }

                return unexpected[id].Select(v => NewRequestedItem(code, v, FindResult.NotFound.GetErrorText(cacheType: null))).ToArray();
            }

            // Looks up input data for a code by id-field value.
            IRequestedCode FindData(TypedId code)
            {
                // An untyped code tries each id field as the type in turn and keeps the first hit.
                if (!code.Type.Is())
                {
                    return idFields.Select(f =>
                    {
                        var key = new TypedId(code.Id, f);
                        return dataKeysMap.TryGetValue(key, out var found) ? NewRequestedItem(key, found) : null;
                    }).FirstOrDefault(v => v != null);
                }

                return ((IDictionary<TypedId, IRequestedCode>)dataKeysMap).GetValueOrDefault(code);
            }
        }

        /// <summary>
        /// The result always holds exactly one item.
        /// </summary>
        private static IRequestedCode[] NewItem(this TypedId code, Type type, string errorDesc = null, IRequestedCode obj = null)
        {
            return new[] { NewRequestedItem(code, obj, errorDesc) };
        }

        /// <summary>
        /// Builds a blank item of the given type flagged IsEmpty, then adds the duplicate and
        /// reason notes using the code itself as Original.
        /// </summary>
        private static IRequestedCode[] NewEmptyItem(this TypedId code, Type type, (TypedId? dupliacteOf, bool notFound) codeInfo, FindResult findResult, CacheType cacheType)
        {
            var item = NewBlancRequestedItem(code, type, null, true);
            return new[]
            {
                 UpdateDuplicateComment(item, new CodeInfo { DuplicateOf = codeInfo.dupliacteOf, Original = code, Untyped = codeInfo.notFound }, findResult, cacheType)
            };
        }

        /// <summary>
        /// Requires a public parameterless constructor. Every writable public property is copied by
        /// value, so reference-typed values end up shared with the source.
        /// </summary>
        private static IRequestedCode CreateIRequestedClone(this IRequestedCode source, Action<IRequestedCode> cloneAction = null)
        {
            var target = Activator.CreateInstance(source.GetType()) as IRequestedCode;
            // The properties are copied before cloneAction runs, so the action's changes win.
            source.GetType().GetProperties().Where(p => p.CanWrite)
                .ForEach(p => p.SetValue(target, p.GetValue(source)));
            cloneAction?.Invoke(target);
            return target;
        }

        /// <summary>
        /// A null type produces a NoDataType.
        /// </summary>
        private static IRequestedCode NewBlancRequestedItem(this TypedId code, Type type, string errText = null, bool isEmpty = false)
        {
            // A type that does not implement IRequestedCode yields null here, and the next line
            // throws.
            var item = (type == null ? new NoDataType() : Activator.CreateInstance(type)) as IRequestedCode;
            item.IsEmpty = isEmpty;
            item.RequestedCode = code.Id;
            item.RequestedType = code.Type;
            item.RequestedCodeError = errText;
            return item;
        }

        /// <summary>
        /// A null obj gives an empty blank item, which is always a NoDataType. Otherwise obj is
        /// cloned as a non-empty item.
        /// </summary>
        private static IRequestedCode NewRequestedItem(this TypedId code, IRequestedCode obj, string errText = null)
        {
            IRequestedCode AddRequestedFields()
            {
                var item = obj.CreateIRequestedClone();
                item.IsEmpty = false;
                // Values already on obj win; code and errText fill only the fields that are null
                // on it.
                item.RequestedCode = obj.RequestedCode ?? code.Id;
                item.RequestedType = obj.RequestedType ?? code.Type;
                item.RequestedCodeError = obj.RequestedCodeError ?? errText;
                return item;
            }

            if (obj == null)
            {
                return NewBlancRequestedItem(code, obj?.GetType(), errText, true);
            }

            return AddRequestedFields();
        }

        /// <summary>
        /// The setter acts on the clone only; the request itself is not changed.
        /// </summary>
        private static IRequestedCode WithRequested(this IRequestedCode request, Action<IRequestedCode> setter)
        {
            var clone = request.CreateIRequestedClone();
            setter(clone);
            return clone;
        }

        /// <summary>
        /// Mutates the item in place and also returns it.
        /// </summary>
        private static IRequestedCode UpdateDuplicateComment(this IRequestedCode item, CodeInfo codeInfo, FindResult findResult = FindResult.ValidOrFound, CacheType? cacheType = null)
        {
            // This is true only when DuplicateOf exists and its type is set; the note then shows
            // the full DuplicateOf instead of just its id.
            var idOnly = !codeInfo.DuplicateOf?.Type.IsNone() == true;
            // The existing error, the duplicate note or comment, and the reason text are joined
            // with "; ", skipping nulls. For example, existing "E" plus a typed duplicate plus a
            // NotFound reason gives "E; <duplicate note>; <not-found text>".
            item.RequestedCodeError = new[]
            {
                    item.RequestedCodeError,
                    codeInfo.DuplicateOf == null ? item.GetFintoolComment(codeInfo) : $"Дубль {(idOnly ? codeInfo.DuplicateOf.ToString() : codeInfo.DuplicateOf.Value.Id) }",
                    findResult == FindResult.ValidOrFound ? null : findResult.GetErrorText(cacheType)
            }.NoNulls().Join("; ");
            return item;
        }

        /// <summary>
        /// Fallback item type that implements all three interfaces; the primary and secondary ids
        /// are both Id, so both id matches compare the same value.
        /// </summary>
        private class NoDataType : IRequestedCode, ICacheItem, ICheckIdentifier
        {
            public long Id { get; set; }
            public bool IsEmpty { get; set; }
            public string RequestedCode { get; set; }
            public string RequestedType { get; set; }
            public string RequestedCodeError { get; set; }
            public string FoundType { get; set; }
            public bool IsValid { get; set; }
            public string GetDescription() => null;

            public long GetPrimaryId() => Id;

            public string GetPrimaryName() => null;

            public long GetSecondaryId() => Id;
        }
    }
}
