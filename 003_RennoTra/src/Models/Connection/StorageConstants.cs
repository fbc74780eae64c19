/*
 * Fixed names and locations used for storage and updates: the config XML namespace and root name,
 * the config and catalog file names, the prefixes of update package files and the update storage
 * addresses.
 */
namespace RennoTra.Models.Connection
{
    public static class StorageConstants
    {
        /// <summary>
        /// ExcelConfig and ConnectionSettings serialization both use it. A file written under a
        /// different namespace fails to load.
        /// </summary>
        public const string ExcelConfigNamespace = "http://schemas.example/2013/rennotra";
        public const string ExcelConfigStorageRootElement = "excelConfig";
        public const int AddinVersion = 1;

        public const string ConfigName = "rennotra-462.xml";
        public const string TemplatesCatalogFileName = "TemplatesCatalog.json";

        public const string AddinsCatalogFileName = "AddinsCatalog.json";
        public const string AddinInstallerFilePrefix = "EfirAddInInstaller_";
        public const string AddinBinariesFilePrefix = "EfirAddinBinaries_";
        public const string TemplatesFilePrefix = "addin_templates_";

        /// <summary>
        /// BaseUpdatesUrl is a compile-time constant, while the two addresses below are static
        /// fields that can be reassigned at run time.
        /// </summary>
        public const string BaseUpdatesUrl = "https://addin.updates.example/add-in/";
        /// <summary>
        /// Адрес облачного хранилища для обновления надстройки
        /// </summary>
        public static string AddinUpdatesUrl = "https://addin.updates.example/add-in/install/";

        /// <summary>
        /// Адрес облачного хранилища для шаблонов расчетов
        /// </summary>
        public static string TemplatesUpdateUrl = "https://addin.updates.example/add-in/templates/";
    }
}
