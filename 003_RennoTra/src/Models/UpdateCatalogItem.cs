/*
 * Base of update-catalog entries with a version and a description. DeserializeCatalog parses a
 * JSON array into the requested entry type and returns an empty array on any parse error. A JSON
 * null gives null instead.
 */
using System;

namespace RennoTra.Models
{
    public abstract class UpdateCatalogItem
    {
        /// <summary>
        /// Версия.
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Описание.
        /// </summary>
        public string Description { get; set; }

        public static T[] DeserializeCatalog<T>(string json)
            where T : UpdateCatalogItem
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<T[]>(json);
            }
            catch
            {
                return [];
            }
        }
    }
}
