/*
 * Indexes items of T by one or more identifier properties. Each item is stored once per non-null
 * property value, under a TypedId made of that value's text and the property name. The public
 * constructors read the values by reflection. Create instead takes ready keys and records each
 * key's Type as an id field. Every lookup goes through GetTypedCache, and FindItems sorts the
 * requested ids into found items and failures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RennoTra.Caches
{
    public class VeryLightCache<T> : IVeryLightCache<T>
    {
        private static readonly IEqualityComparer<TypedId> _comparer = new TypedIdComparer();
        private readonly HashSet<string> _idFields;

        private readonly Dictionary<TypedId, T> _typedCache;
        private Dictionary<string, PropertyInfo> _properties;

        public IEnumerable<string> IdFields => _idFields.AsEnumerable();

        /// <summary>
        /// Only entries keyed by the first id field in set order are returned, so each item appears
        /// once; items with a null value for that field are left out.
        /// </summary>
        public IEnumerable<T> Values => _typedCache
            .Where(v => v.Key.Type.EqualsInvariant(_idFields.First()))
            .Select(v => v.Value);

        public VeryLightCache(IEnumerable<T> data, params string[] idFields) : this(data, (IEnumerable<string>)idFields)
        {
        }

        public VeryLightCache(IEnumerable<T> data, IEnumerable<string> idFields)
        {
            _typedCache = new Dictionary<TypedId, T>(_comparer);

            // An empty field list is rejected before any data is read.
            if (idFields.HasNothing()) throw new ArgumentException(nameof(idFields));
            _idFields = idFields.ToHashSetInvariant();

            if (data.HasNothing()) return;

            // Properties come from the runtime type of the first non-null item; if data is empty
            // or all null, the cache stays empty and _properties stays null.
            _properties = data.FirstOrDefault(v => v != null)?.GetType().GetPropertiesDict();
            if (_properties == null) return;

            data.ForEach(v => _idFields.ForEach(f =>
            {
               object value = v.GetPropertyValue(f, _properties);
               // Values are compared as text, so the first item wins: two items with Code "A" keep
               // only the earlier one under ("A", Code).
               if (value != null) _typedCache.TryAdd(new TypedId(value.ToString(), f), v);
            }));
        }

        /// <summary>
        /// Used only by Create: id fields are matched ignoring case and properties come from
        /// typeof(T).
        /// </summary>
        private VeryLightCache(IEqualityComparer<TypedId> comparer)
        {
            _typedCache = new Dictionary<TypedId, T>(comparer);
            _idFields = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
            _properties = typeof(T).GetPropertiesDict();
        }

        /// <summary>
        /// Кэш по готовым ключам: каждая строка даёт свой ключ и элемент, типы ключей становятся
        /// полями идентификаторов. Без throwOnDuplicate повторный ключ пропускается (первый выигрывает).
        /// </summary>
        public static VeryLightCache<T> Create<TSource>(IEnumerable<TSource> data, Func<TSource, TypedId> keySelector,
            Func<TSource, T> itemSelector, bool throwOnDuplicate, IEqualityComparer<TypedId> comparer)
        {
            var cache = new VeryLightCache<T>(comparer);
            foreach (var row in data ?? Enumerable.Empty<TSource>())
            {
                var key = keySelector(row);
                // itemSelector runs even for a duplicate key; without throwOnDuplicate the
                // duplicate is dropped silently.
                if (!cache._typedCache.TryAdd(key, itemSelector(row)) && throwOnDuplicate)
                    throw new ArgumentException($"Повторный ключ {key.Type}:{key.Id}", nameof(data));
                cache._idFields.Add(key.Type);
            }
            return cache;
        }

        public (IDictionary<TypedId, T> entity, IDictionary<TypedId, FindResult> errors) FindItems(IEnumerable<TypedId> codes)
        {
            if (!codes.HasAny()) return (new Dictionary<TypedId, T>(), new Dictionary<TypedId, FindResult>());

            // Ids are deduplicated and null ids dropped; the lookup result is an array, so the two
            // filters below do not repeat the lookups.
            IEnumerable<(TypedId id, T item, FindResult result)> result = GetItemsDictionary(codes.Distinct().NoNulls(v => v.Id));

            IDictionary<TypedId, T> items = result
                .Where(v => v.result == FindResult.None)
                .ToDistinctDictionary(v => v.id, v => v.item, _comparer);

            IDictionary<TypedId, FindResult> badResults = result
                .Where(v => v.result != FindResult.None)
                .ToDistinctDictionary(v => v.id, v => v.result, _comparer);

            return (items, badResults);
        }

        public IEnumerable<(TypedId CacheField, T Entity)> FillTypes(IEnumerable<TypedId> codes)
        {
            if (codes.HasNothing()) return Enumerable.Empty<(TypedId, T)>();

            // Lazy: each code is resolved through GetTypedCache only when enumerated.
            return codes
                .Select(GetTypedCache);
        }

        private IEnumerable<(TypedId codeId, T item, FindResult result)> GetItemsDictionary(IEnumerable<TypedId> codes)
        {
            return codes
                .Select(v =>
                {
                    // A key whose Type passes Is() but names no id field fails as BadType without
                    // any lookup.
                    if (v.Type.Is() && !_idFields.Contains(v.Type)) return (v, default(T), FindResult.BadType);

                    (_, T typedValue) = GetTypedCache(v);

                    if (typedValue == null) return (v, default(T), FindResult.NotFound);

                    // For an untyped key the type is found again from the item's properties, e.g.
                    // Id "42" matching Number 42 becomes ("42", Number).
                    string detectedType = v.Type.Is() ? v.Type : _idFields
                        .FirstOrDefault(f => typedValue.GetPropertyValue(f, _properties)?.ToString().EqualsInvariant(v.Id) == true);

                    return (v.Type.Is() ? v : new TypedId(v.Id, detectedType), typedValue, FindResult.None);
                })
                .ToArray();
        }

        private (TypedId, T) GetTypedCache(TypedId typeId)
        {
            // A key whose Id passes IsNone() never matches.
            if (typeId.Id.IsNone()) return (default, default);

            if (typeId.Type.Is()) return (typeId, _typedCache.GetValueOrDefault(typeId));

            // Fields are tried in set order, so if the same value exists under two fields, the
            // earlier field wins.
            foreach (string field in _idFields)
            {
                TypedId typedId = new TypedId(typeId.Id, field);

                if (_typedCache.TryGetValue(typedId, out T value)) return (typedId, value);
            }

            return (typeId, default);
        }
    }
}
