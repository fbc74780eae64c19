/*
 * Update-catalog entry that adds the updater version, with a typed DeserializeCatalog that
 * forwards to the generic base parser.
 */
using System;

namespace RennoTra.Models
{
    public class AddinCatalogItem : UpdateCatalogItem
    {
        /// <summary>
        /// Версия обновителя.
        /// </summary>
        public Version UpdaterVersion { get; set; }

        public static new AddinCatalogItem[] DeserializeCatalog(string json)
        {
            return DeserializeCatalog<AddinCatalogItem>(json);
        }
    }
}
