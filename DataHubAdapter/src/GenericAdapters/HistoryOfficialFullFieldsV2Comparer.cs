/*
 * Matches official history records on time and id_iss alone, letting Distinct or a HashSet drop
 * rows that repeat that pair.
 */
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Archive;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// Компаратор HistoryOfficialFullFieldsV2
    /// </summary>
    class HistoryOfficialFullFieldsV2Comparer<T> : IEqualityComparer<T> where T : HistoryOfficialFullFieldsV2, new()
    {
        /// <summary>
        /// Compare
        /// </summary>
        public bool Equals(T x, T y)
        {
            return ((x.time == y.time) && (x.id_iss == y.id_iss));
        }
        /// <summary>
        /// GetHashCode
        /// </summary>
        public int GetHashCode(T item)
        {
            // Hashing the joined text keeps hashes consistent with Equals, since matching pairs
            // produce the same string.
            return string.Format("{0}{1}", item.time, item.id_iss).GetHashCode();
        }
    }
}
