using System.IO;

namespace RennoTra.Models.Connection
{
    /// <summary>
    /// Структура папок аддина
    /// </summary>
    public class AppFolders
    {
        /// <summary>
        /// Root folder of the add-in. Every path below is built from it.
        /// </summary>
        private readonly string _appFolder;

        public AppFolders(string appFolder)
        {
            _appFolder = appFolder;
        }

        /// <summary>
        /// Папка аддина
        /// </summary>
        public string ApplicationFolder => _appFolder;

        /// <summary>
        /// Путь к конфигурации аддина
        /// </summary>
        public string AddInConfigPath => Path.Combine(ApplicationFolder, StorageConstants.ConfigName);

        /// <summary>
        /// Папка для шаблонов расчетов
        /// </summary>
        public string TemplatesFolder => CreateFolder(Path.Combine(_appFolder, "RennoTraTemplates"));

        /// <summary>
        /// Путь к файлу с настройками аддина
        /// </summary>
        public string AppSettingsFile => Path.Combine(_appFolder, "Configs", "appsettings.json");

        /// <summary>
        /// Путь к файлу с настройками обновления аддина
        /// </summary>
        public string UpdatesSettingsFile => Path.Combine(_appFolder, "Configs", "UpdatesSettings.json");

        /// <summary>
        /// Путь к локальному хранилищу аддина
        /// </summary>
        public string StorageFolder => CreateFolder(Path.Combine(_appFolder, "Storage"));

        /// <summary>
        /// Путь к каталогу шаблонов расчетов
        /// </summary>
        public string TemplatesCatalogFile => Path.Combine(TemplatesFolder, "TemplatesCatalog.json");

        /// <summary>
        /// Путь к папке для хранения настроек команд
        /// </summary>
        public string CommandsSettingsFolder => CreateFolder(Path.Combine(_appFolder, "CommandsSettings"));

        /// <summary>
        /// Путь к локальному хранилищу кэша
        /// </summary>
        public string LocalStorageFile => Path.Combine(StorageFolder,"addin.db");

        /// <summary>
        /// Путь к папке для хранения настроек форм
        /// </summary>
        public string FormsSettingsFolder => CreateFolder(Path.Combine(_appFolder, "FormsSettings"));

        /// <summary>
        /// The properties that go through this method create their folder on every read. Reading
        /// TemplatesCatalogFile therefore also creates the templates folder. The Configs paths do
        /// not create their folder.
        /// </summary>
        private static string CreateFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
