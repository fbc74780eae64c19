/*
 * Records count as equal when time and id_iss both match; other fields are ignored, so Distinct or
 * a set keeps one per pair.
 */
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Archive;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// Компаратор HistoryFullFields
    /// </summary>
    class HistoryFullFieldsComparer<T> : IEqualityComparer<T> where T : HistoryFullFields, new()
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
            // Equal pairs format to identical text, giving equal records one hash.
            return string.Format("{0}{1}", item.time, item.id_iss).GetHashCode();
        }
    }
}
