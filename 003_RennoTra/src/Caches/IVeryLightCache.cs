/*
 * Lighter cache shape: id field names, all values, and code lookup that returns found items plus
 * per-code errors.
 */
using System;
using System.Collections.Generic;

namespace RennoTra.Caches
{
    public interface IVeryLightCache
    {
        IEnumerable<string> IdFields { get; }
    }

    public interface IVeryLightCache<T> : IVeryLightCache
    {
        IEnumerable<T> Values { get; }
        (IDictionary<TypedId, T> entity, IDictionary<TypedId, FindResult> errors) FindItems(IEnumerable<TypedId> codes);
        IEnumerable<(TypedId CacheField, T Entity)> FillTypes(IEnumerable<TypedId> codes);
    }
}
