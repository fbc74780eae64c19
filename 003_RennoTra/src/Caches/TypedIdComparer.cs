/*
 * Equality comparer for TypedId that matches both Id and Type ordinally and ignoring case, so a
 * set or dictionary using it treats ("ab","X") and ("AB","x") as one key.
 */
#nullable enable
using System;
using System.Collections.Generic;

namespace RennoTra.Caches
{
    public class TypedIdComparer : IEqualityComparer<TypedId>
    {
        public bool Equals(TypedId x, TypedId y) =>
            string.Equals(x.Id, y.Id, System.StringComparison.OrdinalIgnoreCase) && string.Equals(x.Type, y.Type, System.StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Null parts hash as empty strings, so hashing does not throw on them.
        /// </summary>
        public int GetHashCode(TypedId obj) =>
            System.HashCode.Combine(System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Id ?? string.Empty), System.StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Type ?? string.Empty));
    }
}
