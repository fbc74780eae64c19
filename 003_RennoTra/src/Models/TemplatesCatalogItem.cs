/*
 * Update-catalog entry for templates that adds the minimum add-in version, with a typed
 * DeserializeCatalog forwarding to the generic base parser.
 */
using System;

namespace RennoTra.Models
{
    public class TemplatesCatalogItem : UpdateCatalogItem
    {
        /// <summary>
        /// Минимальная версия надстройки.
        /// </summary>
        public Version MinAddinVersion { get; set; }

        public static new TemplatesCatalogItem[] DeserializeCatalog(string json)
        {
            return DeserializeCatalog<TemplatesCatalogItem>(json);
        }
    }
}
