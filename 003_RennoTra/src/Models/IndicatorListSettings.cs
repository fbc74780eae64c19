/*
 * Holds filter items for an indicator list, with a fixed cache type.
 */
using System.ComponentModel;
using RennoTra.Caches;

namespace RennoTra.Models
{
    public class IndicatorListSettings : BaseUniversalSettings, IFilterSettings
    {
        /// <summary>
        /// Элементы фильтра
        /// </summary>
        [Description("Элементы фильтра")]
        public FilterItem[] FilterItems { get; set; }

        /// <summary>
        /// Get-only with an initializer, so every instance reports IndexesCache and cannot change
        /// it.
        /// </summary>
        public CacheType CacheType { get; } = CacheType.IndexesCache;
    }
}
