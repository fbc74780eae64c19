/*
 * Contracts for caches of ICacheItem entities keyed by TypedId codes. The base adds the primary id
 * field, clearing and a save date. The generic part resolves codes to one match or to all matches,
 * reports misses as FindResult, filters by items or by expression, and starts updates.
 */
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Caches
{
    public interface ITypedCache : IUpdateableCache
    {
        string PrimaryIdField { get; }
        void Clear();
        DateTime? CacheSaveDate { get; }
    }

    public interface ITypedCache<T> : ITypedCache where T : class, ICacheItem
    {
        IEnumerable<(TypedId CacheField, T Entity)> FillTypes(IEnumerable<TypedId> codes);
        (IDictionary<TypedId, T> found, IDictionary<TypedId, FindResult> notFound) FindItems(IEnumerable<TypedId> codes);
        (ILookup<TypedId, (TypedId CacheField, T Entity, IEnumerable<T> Stack)> found, IDictionary<TypedId, FindResult> notFound)
            FindAllItems(IEnumerable<TypedId> codes);
        IEnumerable<T> GetAll();
        bool TryGetByFilter(IEnumerable<FilterItem> filterItems, out IEnumerable<T> data);
        bool TryGetByFilter(FilterExpr filterExpr, out IEnumerable<T> data);
        void StartUpdate();
    }
}
