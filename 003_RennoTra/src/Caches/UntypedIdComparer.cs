/*
 * Matches TypedId keys by Id alone, ignoring case and Type, so keys that differ only in Type
 * collapse into one entry.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace RennoTra.Caches
{
    public class UntypedIdComparer : IEqualityComparer<TypedId>
    {
        public bool Equals(TypedId x, TypedId y) =>
            string.Equals(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase);

        public int GetHashCode(TypedId obj) =>
            System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Id ?? string.Empty);
    }
}
