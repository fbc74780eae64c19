/*
 * Flattens column groups into one sequence of their columns in group order, throwing
 * ArgumentNullException at once for a null collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class CompanyColumnGroupExt
    {
        public static IEnumerable<CompanyColumn> GetColumns(this IEnumerable<CompanyColumnGroup> groups)
        {
            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }
            return groups.SelectMany(g => g.Columns);
        }
    }
}
