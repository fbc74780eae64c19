/*
 * Matches rows returned by a data source back to the codes a caller requested, using cache lookups
 * that resolve each requested code to cached items with primary ids. When no find result is passed
 * in, the public overloads look the codes up in the cache. GetCodesInfo then ranks the codes by
 * type priority: the first code that reaches a primary id becomes the original, and later codes
 * become its duplicates. The private core walks the codes in request order and stamps the matching
 * rows, or creates placeholder and error rows, and it puts first any rows that no code claimed. A
 * reflective overload does the same for a row type known only at run time, and helpers build the
 * error texts, duplicate notes and category names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RennoTra.Caches;

namespace RennoTra.Models
{
    public static class RequestedCodeExtensions
    {
        /// <summary>
        /// Prefix of the error set on a non-empty returned row whose secondary id was not claimed
        /// by any requested code; the core appends ": " and that id.
        /// </summary>
        public static readonly string RETURNS_NOT_EXPECTED_DESC = "Сервер вернул Id, не соответствующий ни одному запрошенному коду";

        /// <summary>
        /// Variant for a light cache whose IdFields are plain field names: those names both rank
        /// types and name the row properties that are read for manual matching. Errors name the
        /// category by cacheName rather than by a cache type.
        /// </summary>
        public static IEnumerable<T> UpdateRequestedCodes<T, TCacheItem>(this IEnumerable<T> data, IVeryLightCache<TCacheItem> cache, IEnumerable<TypedId> mapTo, string cacheName, (IDictionary<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound)? findResult = null, bool noEmpty = false)
            where T : class, IRequestedCode, new()
            where TCacheItem : class, ICacheItem
        {
            // A find result supplied by the caller is reused as is; only when it is absent are the
            // codes looked up in the cache.
            findResult = findResult ?? cache.FindItems(mapTo);

            var foundLookup = findResult.Value.FindResultToLookup();
            // Builds one CodeInfo per requested code and primary id, with duplicates already
            // marked, in the order the codes were requested.
            var mapToUntyped = GetCodesInfo(mapTo, foundLookup.Found, GetTypesOrder(cache));

            return data.UpdateRequestedCodes(foundLookup, mapToUntyped, cache.IdFields, noEmpty, null, specialCacheName: cacheName);
        }

        /// <summary>
        /// Typed-cache variant: the id field names come from IdFields.FieldName, and not-found
        /// texts name the category from CacheType. A requestedCodeSelector lets rows be matched by
        /// a code they already carry before any cache item is tried.
        /// </summary>
        public static IEnumerable<T> UpdateRequestedCodes<T, TCacheItem>(this IEnumerable<T> data, ITypedCache<TCacheItem> cache, IEnumerable<TypedId> mapTo, (IDictionary<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound)? findResult = null, bool noEmpty = false, Func<T, string> requestedCodeSelector = null)
        where T : class, IRequestedCode, new()
        where TCacheItem : class, ICacheItem
        {
            findResult = findResult ?? cache.FindItems(mapTo);

            var foundLookup = findResult.Value.FindResultToLookup();
            var mapToUntyped = GetCodesInfo(mapTo, foundLookup.Found, GetTypesOrder(cache));

            return data.UpdateRequestedCodes(foundLookup, mapToUntyped, cache.IdFields.Select(f=>f.FieldName).ToList(), noEmpty, requestedCodeSelector, cacheType: cache.CacheType);
        }

        /// <summary>
        /// Rows paired with the code they were found by: each row goes to its own code, also when
        /// the cache does not know the code.
        /// </summary>
        public static IEnumerable<T> UpdateRequestedCodes<T, TCacheItem>(this IEnumerable<(TypedId Code, T Item)> data, ITypedCache<TCacheItem> cache, IEnumerable<TypedId> mapTo, (IDictionary<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound)? findResult = null)
        where T : class, IRequestedCode, new()
        where TCacheItem : class, ICacheItem
        {
            // Writes each pair's code into its row, then matches rows by that code through the
            // selector. A row therefore lands on its own code in MapDummy even when the cache
            // found nothing for it. ToArray fixes the stamped rows so the selector reads the same
            // values on every pass.
            return data.Select(v => v.Item.With(row => row.RequestedCode = v.Code.Id)).ToArray()
                .UpdateRequestedCodes(cache, mapTo, findResult, requestedCodeSelector: row => row.RequestedCode);
        }

        /// <summary>
        /// Same as the typed overload, except that CodeInfo entries resolving to the same typed id
        /// are merged into one, so each resolved code yields its rows once.
        /// </summary>
        public static IEnumerable<T> UpdateRequestedCodesDistinct<T, TCacheItem>(this IEnumerable<T> data, ITypedCache<TCacheItem> cache, IEnumerable<TypedId> mapTo, (IDictionary<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound)? findResult = null, bool noEmpty = false)
            where T : class, IRequestedCode, new()
            where TCacheItem : class, ICacheItem
        {
            findResult = findResult ?? cache.FindItems(mapTo);

            var foundLookup = findResult.Value.FindResultToLookup();

            // For example, requests ("X", untyped) and ("X", ISIN) both resolve to ("X", ISIN) and
            // fall into one group here.
            var mapToUntyped = GetCodesInfo(mapTo, foundLookup.Found, GetTypesOrder(cache)).ToLookup(v=>v.Id, new TypedIdComparer())
                .Select(v =>
            {
                // OrderBy is stable and puts entries without DuplicateOf first, so a merged code
                // counts as a duplicate only when every entry in its group was one.
                var original = v.OrderBy(i => i.DuplicateOf.HasValue ? 1 : 0).First();

                // Original is left unset, so UpdateRequestedFields falls back to the resolved type
                // for RequestedType, and the merged code is never treated as untyped.
                return new CodeInfo
                {
                    Id = v.Key,
                    DuplicateOf = original.DuplicateOf,
                    Untyped = false
                };
            });

            return data.UpdateRequestedCodes(foundLookup, mapToUntyped, cache.IdFields.Select(f => f.FieldName).ToList(), noEmpty, null, cacheType: cache.CacheType);
        }

        /// <summary>
        /// Distinct variant for a caller that already holds the found items as a lookup, so no
        /// cache search or conversion is made here.
        /// </summary>
        public static IEnumerable<T> UpdateRequestedCodesDistinct<T, TCacheItem>(this IEnumerable<T> data, ITypedCache<TCacheItem> cache, IEnumerable<TypedId> mapTo, (ILookup<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound) findResult, bool noEmpty = false)
            where T : class, IRequestedCode, new()
            where TCacheItem : class, ICacheItem
        {
            var mapToUntyped = GetCodesInfo(mapTo, findResult.Found, GetTypesOrder(cache)).ToLookup(v => v.Id, new TypedIdComparer())
                .Select(v =>
                {
                    var original = v.OrderBy(i => i.DuplicateOf.HasValue ? 1 : 0).First();

                    return new CodeInfo
                    {
                        Id = v.Key,
                        DuplicateOf = original.DuplicateOf,
                        Untyped = false
                    };
                });

            return data.UpdateRequestedCodes(findResult, mapToUntyped, cache.IdFields.Select(f => f.FieldName).ToList(), noEmpty, null, cacheType: cache.CacheType);
        }

        /// <summary>
        /// Core matcher. Each CodeInfo is answered, in order, by rows found via the selector or
        /// rows already typed (MapDummy), then by rows tied to found cache items, and finally by
        /// not-found or error rows (MapBroken). Row identity is the secondary id, which must equal
        /// a cache item's primary id.
        /// </summary>
        private static IEnumerable<T> UpdateRequestedCodes<T, TCacheItem>(this IEnumerable<T> maybeData, (ILookup<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound) findResult, IEnumerable<CodeInfo> mapTo, IEnumerable<string> idFields, bool noEmpty, Func<T, string> requestedCodeSelector, CacheType? cacheType = null, string specialCacheName = null)
        where T : class, IRequestedCode, new()
        where TCacheItem : ICacheItem
        {
            // With no codes to match, the rows are returned untouched, without any error stamping.
            if (mapTo.HasNothing())
                return maybeData;

            // Property map of T, used to read id field values by name for manual matching in
            // MapBroken.
            var properties = typeof(T).GetPropertiesDict();

            // All primary ids the cache found; a row whose secondary id is outside this set counts
            // as unexpected.
            var primaryIds = findResult.Found.SelectMany(g => g.Select(e => e.GetPrimaryId())).ToHashSetSafe();

            // Regroups found items under the trimmed form of their key, so a requested code
            // written in that trimmed form still reaches them when the exact key misses.
            var trimmedMap = findResult.Found.Where(g => g.Key.GetTrimmed() != null)
                .Select(g =>
                {
                    var trimmed = g.Key.GetTrimmed().Value;
                    return g.Select(item=> (trimmed,item));
                })
                .SelectMany(g => g)
                .ToLookup(x => x.trimmed, x=>x.item, new TypedIdComparer());

            // When the cache found nothing, every row is unexpected. MapBroken uses this lookup
            // when a not-found code parses as a number equal to a row's secondary id.
            var unexpected = maybeData.Where(v => primaryIds.Count == 0 || !primaryIds.Contains(v.GetSecondaryId())).ToLookup(v => v.GetSecondaryId());

            // Joins cache items to rows: a cache item's primary id selects the rows with that
            // secondary id.
            var lookupCached = maybeData?.Distinct().ToLookup(v => v.GetSecondaryId());

            // Empty unless a selector is given, so the selector branches of MapDummy cannot match
            // otherwise. Its keys are built from the code alone, without a type.
            var lookupByCode = ((requestedCodeSelector == null) ? Enumerable.Empty<T>() : maybeData).ToLookup(v => new TypedId(requestedCodeSelector(v)));
            
            // Rows that already carry a RequestedType, keyed by their exact requested code and
            // type; MapDummy returns them for that code without consulting the cache.
            var lookupNonCached = maybeData?.Where(v => v.RequestedType.Is()).ToLookup(v => new TypedId(v.RequestedCode, v.RequestedType), new TypedIdComparer());

            // Maps each non-empty id field value of each row, typed by the field name, to its row;
            // for example, a row with ISIN "X" gives the key ("X", "ISIN").
            var dataKeysMap = maybeData.SelectMany(v => idFields.Select(f => (new TypedId(v.GetPropertyValue(f, properties)?.ToString(), f), v)))
                .Where(v => v.Item1.Id.Is()).ToDistinctDictionary(v => v.Item1, v => v.v, new TypedIdComparer());

            // Stamps a copy of the row with the resolved code. For identifier-check rows it keeps
            // both the resolved type and the originally requested type. Such a row is valid only
            // when neither the resolved code nor the original code is listed as not found.
            T UpdateRequestedFields(T item, CodeInfo codeInfo)
            {
                return item.With(clone =>
                {
                    clone.RequestedCode = codeInfo.Id.Id;
                    if (clone is ICheckIdentifier c)
                    {
                        c.FoundType = codeInfo.Id.Type;
                        c.RequestedType = codeInfo.Original.Id.Is() ? codeInfo.Original.Type : codeInfo.Id.Type;
                        c.IsValid = !findResult.NotFound.ContainsKey(codeInfo.Id) && !findResult.NotFound.ContainsKey(codeInfo.Original);
                    }
                    else
                    {
                        clone.RequestedType = codeInfo.Id.Type;
                    }
                });
            }

            // Returns the rows whose secondary id equals the item's primary id, each stamped and
            // annotated with the duplicate note and the find-result text; returns an empty array
            // when there is none.
            T[] MapActualResponse(CodeInfo code, TCacheItem item, FindResult notFoundResult)
            {
                if (lookupCached == null || !lookupCached.Contains(item.GetPrimaryId()))
                    return Array.Empty<T>();

                return lookupCached[item.GetPrimaryId()].Select(v => UpdateDuplicateComment(UpdateRequestedFields(v, code), code, notFoundResult, cacheType, specialCacheName)).ToArray();
            }

            // Returns null when none of its checks applies, and the caller then falls back to the
            // cache. The order of the checks matters: a selector match on the exact code is
            // stamped without a duplicate note, while the later matches receive one.
            T[] MapDummy(CodeInfo code, FindResult findResultValue)
            {
                // A code with an empty id cannot match anything, so it yields a single empty
                // placeholder.
                if (code.Id.Id.IsNone())
                    return NewEmptyItem<T>(code.Id, (code.DuplicateOf, code.Untyped), findResultValue, cacheType, specialCacheName);

                if (lookupByCode.Contains(code.Id))
                {
                    return lookupByCode[code.Id].Select(item => UpdateRequestedFields(item, code)).ToArray();
                }

                var code_without_type = new TypedId(code.Id.Id);

                if (lookupNonCached != null && lookupNonCached.Contains(code.Id))
                {
                    // Rows that already carry the requested type are shallow-cloned without
                    // restamping, and no find-result text is added, because ValidOrFound is
                    // passed.
                    return lookupNonCached[code.Id].Select(v => UpdateDuplicateComment(v.CreateShallowClone(), code, FindResult.ValidOrFound, cacheType, specialCacheName)).ToArray();
                }

                if (lookupByCode.Contains(code_without_type))
                {
                    return lookupByCode[code_without_type].Select(v => UpdateDuplicateComment(UpdateRequestedFields(v, code), code, FindResult.ValidOrFound, cacheType, specialCacheName)).ToArray();
                }

                return null;
            }

            //this function processes no-key items. So there is only one case: return empty item or fail
            T[] MapBroken(TypedId code)
            {
                //unable to determine actual key fields (which may be null)
                T FirstOrDefaultManualFill()
                {
                    // An untyped code is tried against each id field in turn as its type. The
                    // first row with that field value wins, and it is copied with the code filled
                    // in where the row's own code is null.
                    if (!code.Type.Is())
                        return idFields.Select(f =>
                            {
                                var manualCode = new TypedId(code.Id, f);
                                if (!dataKeysMap.TryGetValue(manualCode, out var data))
                                    return default(T);
                                return NewRequestedItem(manualCode, data);
                            }
                        ).FirstOrDefault(v => v != null);

                    return dataKeysMap.GetValueOrDefault(code);
                }

                // A code with a recorded not-found reason carries that reason's text.
                if (findResult.NotFound.TryGetValue(code, out var reason))
                {
                    // If the code is numeric and equals the secondary id of unexpected rows, those
                    // rows become the answer and get the generic not-found text. Otherwise a
                    // single row with the reason is built.
                    if (!long.TryParse(code.Id, out var wrongId))
                        return NewItem<T>(code, reason.GetErrorText(cacheType, specialCacheName), FirstOrDefaultManualFill());

                    if (!unexpected.Contains(wrongId))
                        return NewItem<T>(code, reason.GetErrorText(cacheType, specialCacheName), FirstOrDefaultManualFill());
                    return unexpected[wrongId].Select(v => NewRequestedItem(code, v, FindResult.NotFound.GetErrorText(cacheType, specialCacheName))).ToArray();
                }

                // When the cache gave no reason, noEmpty suppresses the row entirely; otherwise a
                // generic not-found row is produced.
                if (noEmpty) return Array.Empty<T>();
                return NewItem<T>(code, FindResult.NotFound.GetErrorText(cacheType, specialCacheName), FirstOrDefaultManualFill());
            }
            
            // Codes are processed in the order of mapTo; each code can yield zero, one or many
            // rows.
            var results = mapTo
                .SelectMany(code =>
                    {
                        // A code absent from NotFound is treated as ValidOrFound, which adds no
                        // find-result text.
                        var notFoundResult = findResult.NotFound.GetValueOrDefault(code.Id, FindResult.ValidOrFound);
                        var ret1 = MapDummy(code, notFoundResult);
                        if (ret1 != null)
                            return ret1;
                        // matched items
                        else if (findResult.Found.TryGetValues(code.Id, out var found) || trimmedMap.TryGetValues(code.Id, out found))
                        {
                            // A key that is present but has no items is treated like an unknown
                            // key.
                            if (found.HasNothing())
                                return MapBroken(code.Id);

                            var mapped = found.SelectMany(item => MapActualResponse(code, item, notFoundResult)).ToArray();
                            // Found items whose rows did not come back still produce an empty
                            // placeholder, so that every resolved code appears in the output.
                            return mapped.HasAny() ? mapped : NewEmptyItem<T>(code.Id, (code.DuplicateOf, code.Untyped), notFoundResult, cacheType, specialCacheName);
                        }
                        // data is broken: error with key fields vector, etc.
                        else
                        {
                            return MapBroken(code.Id);
                        }
                    }).ToList();

            // Empty placeholders are left out, so they never count as claiming a row.
            var usedIds = results.Where(v => !v.IsEmpty).Select(v => v.GetSecondaryId()).ToHashSetSafe();

            // Non-empty input rows that no code claimed are flagged with the unexpected-id error
            // and placed before all code results. For example, an unclaimed row with secondary id
            // 42 gets the prefix followed by ": 42".
            return maybeData.Where(v => !v.IsEmpty && !usedIds.Contains(v.GetSecondaryId())).Select(v => v.With(r => r.RequestedCodeError = $"{RETURNS_NOT_EXPECTED_DESC}: {v.GetSecondaryId()}")).ToList()
                .Concat(results).ToList();
        }

        /// <summary>
        /// Resolves each requested code to its typed key and primary ids and marks duplicates. When
        /// several codes reach one primary id, the code that is typed and has the highest-priority
        /// type is the original, and the others point to it. The output keeps the request order.
        /// </summary>
        public static List<CodeInfo> GetCodesInfo<TCacheItem>(this IEnumerable<TypedId> mapTo, ILookup<TypedId, TCacheItem> found, Dictionary<string, int> typesOrder)
        where TCacheItem : class, ICacheItem
        {
            // Maps the untyped form of each found key to the typed key, so that an untyped request
            // can be resolved to the type the cache found it under.
            var untyped = found.Select(r=>r.Key)
                .ToDistinctDictionary(v => new TypedId(v.Id), v => v);

            var originals = new Dictionary<long?, TypedId>();
            var codesInfo = (mapTo ?? Enumerable.Empty<TypedId>())
                .SelectMany((v, i) =>
                {
                    // A typed code is looked up directly; an untyped code is looked up through its
                    // typed key. If it has none, the default key is used, which returns no items.
                    var primaryIds = v.Type.Is() ? found[v].Select(g => g.GetPrimaryId()) : found[untyped.GetValueOrDefault(v)].Select(r => r.GetPrimaryId());
                    // A code with nothing found still yields one entry; its id 0 becomes null, so
                    // it is never marked as a duplicate.
                    if (primaryIds.HasNothing())
                        primaryIds = new long[1];

                    // Each entry keeps its request position so that input order can be restored
                    // after the priority sort.
                    return primaryIds
                        .Select(id => id != 0 ? id : (long?)null)
                        .Select(primaryId => (operation_step: i, code: v.Type.Is() ? v : untyped.GetValueOrDefault(v, v), id: primaryId, original: v, untyped: v.Type.IsNone(), replaced: default(TypedId?)));
                })
                    .OrderBy(v => v.untyped ? 1 : 0)
                    .ThenBy(v => typesOrder.GetValueOrDefault(v.code.Type?.ToUpper(), -1))
                    .Select(v =>
                    {
                        //if inserting id already exists use original code to reference original instrument.
                        //This changes input order, so do this action in the end.
                        if (v.id.HasValue && v.id != 0 && originals.TryGetValue(v.id, out var original))
                        {
                            // Because the Select is lazy, this runs in priority order when the
                            // final OrderBy pulls the sequence. For example, if untyped "A" and
                            // ISIN-typed "B" both reach id 7, "B" is ranked first and registered,
                            // and "A" gets DuplicateOf "B".
                            v.replaced = original;
                        }
                        else if (v.id.HasValue && v.id != 0)
                        {
                            originals[v.id] = v.code;
                        }

                        return v;
                    })
                    .OrderBy(v => v.operation_step)
                    .Select(v => new CodeInfo { Id = v.code, DuplicateOf = v.replaced, Untyped = v.untyped, Original = v.original }).ToList();

            return codesInfo;

        }

        /// <summary>
        /// Builds a single empty placeholder for a code that has no rows, with its duplicate note
        /// and find-result text.
        /// </summary>
        private static T[] NewEmptyItem<T>(this TypedId code, (TypedId? DuplicateOf, bool Untyped) codeInfo, FindResult findResult, CacheType? cacheType, string cacheName) where T : class, IRequestedCode, new()
        {
            //create empty record for unknown key issuer
            return new[] { NewBlancRequestedItem<T>(code, null, true).UpdateDuplicateComment(new CodeInfo { DuplicateOf = codeInfo.DuplicateOf, Original = code, Untyped = codeInfo.Untyped }, findResult, cacheType, cacheName) };
        }        

        //this function is awkward because we do not know cached fields structure
        public static IEnumerable<IRequestedCode> UpdateRequestedCodes<TCacheItem, TRequestedCode>
            (this IEnumerable<TRequestedCode> data, Type dataType, (IDictionary<TypedId, TCacheItem> Found, IDictionary<TypedId, FindResult> NotFound) findResult,
                IEnumerable<TypedId> mapTo, List<string> typesOrder, string cacheName)
            where TCacheItem : ICacheItem
            where TRequestedCode : class, IRequestedCode, new()
        {
            // Reflective overload for a row type known only through dataType; each code has a
            // single cache item. It runs codes typed first, then in typesOrder order, so that the
            // first code per primary id is registered as the original, and it returns the rows in
            // request order.
            if (mapTo.HasNothing())
                return data;

            var lookupCached = data?.Distinct().Cast<IRequestedCode>().ToLookup(v => v.GetSecondaryId());
            var lookupNonCached = data?.Cast<IRequestedCode>().Where(v => v.RequestedType.Is()).ToLookup(v => new TypedId(v.RequestedCode, v.RequestedType));
            var originals = new Dictionary<long?, TypedId>();

            (TypedId code, long? primaryId, bool untyped, TypedId? duplicateOf) UpdateOriginals((TypedId code, long? primaryId, bool untyped, TypedId? duplicateOf) v)
            {
                if (v.primaryId.HasValue && v.primaryId != 0)
                {
                    if (originals.TryGetValue(v.primaryId, out var original))
                    {
                        v.duplicateOf = original;
                        v.untyped = original.Type.IsNone();
                    }
                    else
                    {
                        originals[v.primaryId] = v.code;
                    }
                }

                return v;
            }

            // Creates a fresh dataType row carrying the code and the error, registers the code
            // under primaryId, and appends the duplicate note. It returns nothing when dataType
            // does not implement IRequestedCode.
            IRequestedCode[] NewRequestedItem(TypedId code, long? primaryId, string errorDesc)
            {
                if (Activator.CreateInstance(dataType) is IRequestedCode item)
                {
                    item.RequestedCode = code.Id;
                    item.RequestedType = code.Type;
                    item.RequestedCodeError = errorDesc;

                    var (_, _, _, duplicateOf) = UpdateOriginals((code, primaryId, code.Type.Is(), null));

                    return new[] { item.UpdateDuplicateComment(new CodeInfo { Original = code, DuplicateOf = duplicateOf, Untyped = code.Type.IsNone() }, cacheType: default, cacheName: cacheName) };
                }

                return Array.Empty<IRequestedCode>();
            }

            IRequestedCode CloneRequestedItem(object item, TypedId code)
            {
                // Copies every public property of the source row onto a new dataType instance,
                // then overwrites the requested code and type; the source must therefore be of
                // dataType.
                var clone = Activator.CreateInstance(dataType) as IRequestedCode;
                dataType.GetProperties().ForEach(prop => prop.SetValue(clone, prop.GetValue(item)));
                clone.RequestedCode = code.Id;
                clone.RequestedType = code.Type;
                return clone;
            }

            // Clones the rows whose secondary id equals the item's primary id and stamps them with
            // the code. It returns null when there is none, so that the caller creates a bare row
            // instead.
            IEnumerable<IRequestedCode> MapActualResponse(TypedId code, TCacheItem item, FindResult findResultValue)
            {
                if (lookupCached != null && lookupCached.Contains(item.GetPrimaryId()))
                {
                    var (_, _, isUntyped, duplicateOf) = UpdateOriginals((code, item.GetPrimaryId(), code.Type.IsNone(), null));

                    var codeInfo2 = new CodeInfo
                    {
                        Original = code,
                        DuplicateOf = duplicateOf,
                        Untyped = isUntyped
                    };

                    return lookupCached[item.GetPrimaryId()].Select(v => CloneRequestedItem(v, code)
                        .UpdateDuplicateComment(codeInfo2, findResultValue, cacheName: cacheName));
                }

                return null;
            }

            // Returns rows that already carry this exact code and type, registered by the first
            // row's secondary id. The duplicate note is written onto those input rows themselves,
            // not onto copies.
            IEnumerable<IRequestedCode> MapDummy(TypedId code)
            {
                if (lookupNonCached != null && lookupNonCached.Contains(code))
                {
                    var (_, _, isUntyped, duplicateOf) = UpdateOriginals((code, lookupNonCached[code].First()?.GetSecondaryId(), code.Type.IsNone(), null));

                    var codeInfo2 = new CodeInfo
                    {
                        Original = code,
                        DuplicateOf = duplicateOf,
                        Untyped = isUntyped
                    };

                    return lookupNonCached[code].Select(r => r.UpdateDuplicateComment(codeInfo2,cacheName: cacheName));
                }

                return null;
            }

            // Builds a single not-found row, with the recorded reason's text when there is one and
            // the generic not-found text otherwise.
            IEnumerable<IRequestedCode> MapNotFound(TypedId code)
            {
                if (findResult.NotFound.TryGetValue(code, out var reason))
                    return NewRequestedItem(code, null, reason.GetErrorText(specialCacheName: cacheName));

                return NewRequestedItem(code, null, FindResult.NotFound.GetErrorText(specialCacheName: cacheName));
            }

            // The sort fixes the order in which UpdateOriginals registers codes, because the lazy
            // SelectMany runs in sorted order when the step OrderBy pulls it. A type missing from
            // typesOrder gets index -1 and therefore sorts ahead of the listed types.
            return mapTo.Select((v, i) => (code: v, step: i, untyped: v.Type.IsNone()))
                .OrderBy(v => v.untyped ? 1 : 0)
                .ThenBy(v => typesOrder.IndexOf(v.code.Type?.ToUpper()))
                .ToList()
                .SelectMany(v =>
                {
                    var code = v.code;
                    var notFoundResult = findResult.NotFound.GetValueOrDefault(code, FindResult.ValidOrFound);
                    var result = MapDummy(code);
                    if (result == null)
                    {
                        if (!findResult.Found.TryGetValue(code, out var item))
                        {
                            result = MapNotFound(code);
                        }
                        else
                        {
                            // A key that maps to a null item counts as not found. When a found
                            // item has no returned rows, a bare row is still created and
                            // registered under the item's primary id.
                            result = item == null ? MapNotFound(code) : MapActualResponse(code, item, notFoundResult);
                            if (result == null)
                                result = NewRequestedItem(code, item.GetPrimaryId(), null);
                        }
                    }

                    return result.Select(r => (item: r, step: v.step));
                })
                .OrderBy(v => v.step)
                .Select(v => v.item)
                .ToArray();
        }

        /// <summary>
        /// Wraps one requested row in an array; with no source object it is an empty placeholder
        /// carrying the error.
        /// </summary>
        public static T[] NewItem<T>(this TypedId code, string errorDesc = null, T obj = null) where T : class, IRequestedCode, new()
        {
            return new[] { NewRequestedItem(code, obj, errorDesc) };
        }

        public static TypedId GetTypedId<T>(this T item) where T : IRequestedCode
        {
            return new TypedId(item.RequestedCode, item.RequestedType);
        }

        /// <summary>
        /// Creates a new row holding only the code, its type and the error; isEmpty marks it as a
        /// placeholder.
        /// </summary>
        public static T NewBlancRequestedItem<T>(this TypedId code, string errText = null, bool isEmpty = false) where T : class, IRequestedCode, new()
        {
            return new T
            {
                IsEmpty = isEmpty,
                RequestedCode = code.Id,
                RequestedType = code.Type,
                RequestedCodeError = errText
            };
        }

        /// <summary>
        /// Copies obj while keeping its own code, type and error wherever they are set, filling the
        /// gaps from code and errText; the copy is never marked empty. Without obj it returns an
        /// empty placeholder.
        /// </summary>
        private static T NewRequestedItem<T>(this TypedId code, T obj, string errText = null) where T : class, IRequestedCode, new()
        {
            T AddRequestedFields()
            {
                var item = obj.CreateShallowClone();
                item.IsEmpty = false;
                item.RequestedCode = obj.RequestedCode ?? code.Id;
                item.RequestedType = obj.RequestedType ?? code.Type;
                item.RequestedCodeError = obj.RequestedCodeError ?? errText;
                return item;
            }

            return obj != null ? AddRequestedFields() : NewBlancRequestedItem<T>(code, errText, true);
        }

        /// <summary>
        /// Rebuilds the row error from up to three parts joined by "; ": the existing error, which
        /// is dropped if it already has a duplicate note so that repeated calls do not stack notes;
        /// a duplicate note or the instrument comment; and the find-result text unless it is
        /// ValidOrFound.
        /// </summary>
        private static T UpdateDuplicateComment<T>(this T item, CodeInfo codeInfo, FindResult findResult = FindResult.ValidOrFound, CacheType? cacheType = null, string cacheName = null) where T : IRequestedCode
        {
            // True when the duplicate is absent or untyped; in that case the note shows only the
            // bare id instead of the full typed id text.
            var code = codeInfo.DuplicateOf == null || !codeInfo.DuplicateOf.Value.Type.Is();
            item.RequestedCodeError = new[] { !item.RequestedCodeError.ContainsInvariant("Дубль") ? item.RequestedCodeError : null
                , codeInfo.DuplicateOf != null ? $"Дубль {(code ? codeInfo.DuplicateOf.Value.Id : codeInfo.DuplicateOf.ToString())}" : GetFintoolComment(item, codeInfo)
                , findResult != FindResult.ValidOrFound ? findResult.GetErrorText(cacheType,cacheName) : null }
                .NoNulls().Join("; ");
            return item;
        }

        /// <summary>
        /// Any result other than NotFound uses its enum description. NotFound names the category,
        /// and a special cache name takes precedence over the name derived from the cache type.
        /// </summary>
        public static string GetErrorText(this FindResult findResult, CacheType? cacheType = null, string specialCacheName = null)
        {
            if (findResult != FindResult.NotFound)
                return findResult.GetEnumDescription();
            return "Не найден в категории \"" + (specialCacheName ?? cacheType.GetCacheName()) + "\"";
        }        

        public static string GetCacheName(this CacheType cacheType) => GetCacheName((CacheType?)cacheType);

        /// <summary>
        /// Display name of each cache category; null or an unlisted type yields the undefined
        /// label.
        /// </summary>
        public static string GetCacheName(this CacheType? cacheType)
        {
            return cacheType switch
            {
                CacheType.FintoolCache => "Глобальные инструменты",
                CacheType.CompaniesCache => "Компании",
                CacheType.CountriesCache => "Страны",
                CacheType.CurrenciesCache => "Валюты",
                CacheType.IndexesCache => "Индексы",
                CacheType.FuturesCache => "Фьючерсы",
                CacheType.OptionsCache => "Опционы",
                CacheType.TradingInstrumentsCache => "Торговые инструменты",
                CacheType.MoexSecuritiesCache => "Инструменты MOEX",
                CacheType.RuPriceSecuritiesCache => "Инструменты ЦЦ НРД",
                CacheType.DfaInstrumentsCache => "Инструменты ЦФА",
                _ => "<не определено>",
            };
        }

        /// <summary>
        /// Builds an error from the duplicate note, which always shows the full typed id, the
        /// not-found reason for this code, and the instrument comment, joined by "; ".
        /// </summary>
        public static string GetRequestedCodeError<T>(this T item, TypedId code, CodeInfo codeInfo, IDictionary<TypedId, FindResult> notFound, CacheType cacheType)
        {
            string GetDuplicateComment()
            {
                if (!codeInfo.DuplicateOf.HasValue)
                    return null;
                return $"Дубль {codeInfo.DuplicateOf}";
            }

            string GetNotFoundMsg()
            {
                if (!notFound.TryGetValue(code, out var reason))
                    return null;
                return reason.GetErrorText(cacheType);
            }

            return new[] { GetDuplicateComment(), GetNotFoundMsg(), GetFintoolComment(item, codeInfo) }
                .NoNulls().Join("; ");
        }

        /// <summary>
        /// Only instrument rows that are not duplicates get a comment. One comment is for an
        /// instrument that has no trading instrument mapped (id_iss is 0). The other is for a bond
        /// that is not marked as matched; a bond marked as matched gets none.
        /// </summary>
        internal static string GetFintoolComment(this object item, CodeInfo codeInfo)
        {
            if (item is SelectFintoolCacheFieldsEx fintool)
            {
                if (!codeInfo.DuplicateOf.HasValue)
                {
                    if (fintool.id_iss == 0)
                    {
                        return $"Глобальный инструмент найден ({fintool.GetInstrumentType()}), но ему не сопоставлен торговый инструмент";
                    }
                    if (fintool.IsBond())
                    {
                        if (fintool.ismatched != true)
                            return $"{fintool.GetDescription()}; Глобальный инструмент найден, но он не сверен с НРД";
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Maps each id field name to its position. A lower position ranks that type earlier when
        /// GetCodesInfo picks the original among duplicates, and callers upper-case the type before
        /// looking it up.
        /// </summary>
        private static Dictionary<string, int> GetTypesOrder<T>(this IVeryLightCache<T> cache)
        {
            return cache.IdFields
                .Select((v, i) => (v, i))
                .ToDictionaryInvariant(v => v.v, v => v.i);
        }

        /// <summary>
        /// Same ranking as the light-cache overload, built from the names of the typed cache's
        /// IdFields.
        /// </summary>
        internal static Dictionary<string, int> GetTypesOrder(this ITypedCache cache)
        {
            return cache.IdFields
                .Select((v, i) => (v, i))
                .ToDictionaryInvariant(v => v.v.Name, v => v.i);
        }
    }
}
