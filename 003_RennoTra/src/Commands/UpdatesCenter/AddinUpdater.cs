/*
 * Prepares an add-in update and launches a separate updater executable to install it.
 * DownloadUpdateAsync first makes sure the updater executable is in the Update folder under the
 * add-in root. It downloads and unpacks the updater's zip when the executable is missing or older
 * than the highest updater version in the catalog. It then downloads the chosen version's package
 * into Update/Updates/<version> and starts the updater process. Every download goes through the
 * system API delegate into a temp file, which is unpacked and then deleted. The static
 * UpdaterProcess is shared: once it is set, later calls skip all of this, and BaseUpdater reads it
 * to pick its completion message.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Diagnostics;
using System.Threading.Tasks;

using RennoTra.Log;
using RennoTra.Ribbon;
using RennoTra.Models;
using RennoTra.LocalStorage;
using RennoTra.Helpers;

using UpdateSettings = RennoTra.Models.UpdatesSettings.UpdateSettings;

namespace RennoTra.Commands.UpdatesCenter
{
    internal class AddinUpdater: BaseUpdater<AddinCatalogItem>
    {
        /// <summary>
        /// Resolved once per process; the Update folder, the updater executable and every version
        /// folder are built from this directory.
        /// </summary>
        private static readonly DirectoryInfo _addinDirectory = new DirectoryInfo(PathHelper.GetRootDir());

        private const string UpdateDirectoryName = "Update";
        private const string UpdatesDirectoryName = "Updates";
        
        private const string UpdaterName = "EfirAddInUpdater";
        private const string UpdaterFileName = "EfirAddInUpdater.exe";
        private const string UpdaterZipName = "EfirAddInUpdater.zip";

        /// <summary>
        /// If a version folder holds a file with this name, DownloadUpdateZipAsync refuses to fetch
        /// that version; the code here only reads the marker and never writes it.
        /// </summary>
        private const string FailedMarkFileName = "failed.txt";

        private readonly IEfirAddin _addin;
        private readonly IAddInLogger _logger;
        private readonly Func<DataHubAdapter.ISystemApi> _systemApi;

        public AddinUpdater(IEfirAddin addin, ILocalStorage localStorage, Func<DataHubAdapter.ISystemApi> systemApi, IAddInLogger logger)
            : base(addin, localStorage, systemApi)
        {
            _addin = addin;
            _logger = logger;
            _systemApi = systemApi;
        }

        /// <summary>
        /// Static, so all AddinUpdater instances share it and BaseUpdater.DownloadUpdate can read
        /// it. In this code it is set when the process is built and cleared only when preparation
        /// throws, so a process whose Start returned false stays assigned.
        /// </summary>
        public static Process UpdaterProcess { get; set; }
        protected override UpdateSettings UpdateSettings => UpdatesSettings.AddinSettings;
        /// <summary>
        /// A catalog file name taken from a configured update URL ending in .json overrides the
        /// default name.
        /// </summary>
        protected override string CatalogFileName => _customCatalogFileName ?? "AddinsCatalog.json";
        protected override UpdatesCenterState UpdatesCenterState => UpdatesCenterState.UCS_DownloadingAddin;

        protected override StorageSettings LatestVersionSetting => StorageSettings.LatestAddinVersion;

        public override Version GetInstalledVersion() => _addin.Version;

        protected override async Task<UpdateResult> DownloadUpdateAsync(Version version)
        {
            try
            {
                // An updater built by an earlier call makes this call return at once, so a second
                // request in the same session downloads nothing again.
                if (UpdaterProcess != null)
                    return UpdateResult.DownloadStarted;

                var updaterPath = await GetUpdaterPath();
                if (updaterPath == null)
                    return UpdateResult.ProcessStartError;

                var zipUri = GetUpdateUri(version);
                if (!await DownloadUpdateZipAsync(zipUri, version))
                    return UpdateResult.ProcessStartError;

                // Max throws on an empty catalog, and the catch below then returns
                // ProcessStartError. For a catalog of 1.2 and 1.3, choosing 1.3 gives the
                // arguments "visible latest" and choosing 1.2 gives "visible " with a trailing
                // space.
                var latest = version == UpdatesCatalog.Max(v => v.Version) ? "latest" : null;
                UpdaterProcess = BuildProcess(updaterPath, latest);
                if (UpdaterProcess.Start())
                {
                    _logger.Info($"{UpdaterFileName} запущен.");
                    return UpdateResult.DownloadSuccess;
                }
                _logger.Error($"Не удалось запустить {UpdaterFileName}");
                return UpdateResult.ProcessStartError;
            }
            catch (Exception ex)
            {
                _logger.Error($"Ошибка при подготовке обновления: {ex.Message}");
                // An updater that failed to start is not scheduled.
                UpdaterProcess = null;
                return UpdateResult.ProcessStartError;
            }
        }
        
        /// <summary>
        /// Internal and static, so the test assembly named by InternalsVisibleTo in BaseUpdater.cs
        /// can build the start info without downloading anything. Output is redirected, but the
        /// console window is not suppressed.
        /// </summary>
        internal static Process BuildProcess(string updaterPath, string latest)
        {
            return new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = updaterPath,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = false,
                    Arguments = $"visible {latest}"
                }
            };
        }

        /// <summary>
        /// Returns the executable's path, or null when the download fails or any step throws;
        /// callers treat null as a start error.
        /// </summary>
        private async Task<string> GetUpdaterPath()
        {
            try
            {
                var updateDirectory = new DirectoryInfo(Path.Combine(_addinDirectory.FullName, UpdateDirectoryName));
                var updaterPath = Path.Combine(updateDirectory.FullName, UpdaterFileName);

                var updaterExe = new FileInfo(updaterPath);

                //если в каталоге уже есть наш апдейтер, то проверяем его версию
                //если она ниже, чем последняя версия, то удаляем все относящиеся к нему файлы,
                //чтобы скачать его заново новой версии
                if (updaterExe.Exists && IsNeedUpdateUpdaterExe(updaterPath))
                {
                    // Removes every file named after the updater with any extension, not only the
                    // executable, so the stale set is replaced as a whole.
                    var updaterFiles = Directory.GetFiles(updateDirectory.FullName, $"{UpdaterName}.*");
                    _logger.Trace($"Найдены файлы для удаления: {updaterFiles.Join(", ")}");
                    updaterFiles.ForEach(File.Delete);
                    // FileInfo caches Exists, and without Refresh the stale true value would skip
                    // the download below.
                    updaterExe.Refresh();
                }

                // Uri combination appends the zip name only when BaseUri ends with a slash;
                // otherwise it replaces the last path segment.
                var zipUri = new Uri(BaseUri, UpdaterZipName);

                //скачиваем прогу для обновления
                if (!updaterExe.Exists && !await DownloadZipAsync(zipUri, updateDirectory))
                {
                    _logger.Error($"Не удалось скачать утилиту для обновления в {updaterExe.FullName}");
                    return null;
                }
                return updaterPath;
            }
            catch (Exception ex)
            {
                _logger.Error($"Ошибка при подготовке обновления: {ex.Message}");
                return null;
            }
        }

        private bool IsNeedUpdateUpdaterExe(string updaterPathAsLatest)
        {
            //если имеющийся апдейтер не старее последней версии из каталога - повторно его не скачиваем
            var latestVersion = UpdatesCatalog.Cast<AddinCatalogItem>().Max(v => v.UpdaterVersion);
            var currentVersion = new Version(FileVersionInfo.GetVersionInfo(updaterPathAsLatest).FileVersion);

            return latestVersion > currentVersion;
        }

        private async Task<bool> DownloadUpdateZipAsync(Uri zipUri, Version version)
        {
            // Each version gets its own folder, Update/Updates/<version string>.
            var updatesPath = Path.Combine(_addinDirectory.FullName, UpdateDirectoryName, UpdatesDirectoryName);
            var versionDirectory = new DirectoryInfo(Path.Combine(updatesPath, version.GetVersionString()));
            if (File.Exists(Path.Combine(updatesPath, version.GetVersionString(), FailedMarkFileName)))
            {
                _logger.Warn($"Последняя попытка обновления {UpdaterFileName} была неудачной, обновление прервано.");
                return false;
            }
            if (!await DownloadZipAsync(zipUri, versionDirectory))
            {
                _logger.Error($"Не удалось скачать обновление из {zipUri} в {versionDirectory.FullName}");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a null URL, a failed download or an extraction error. Once a temp file
        /// exists, the finally block deletes it on every path.
        /// </summary>
        private async Task<bool> DownloadZipAsync(Uri url, DirectoryInfo updateDirectory)
        {
            if (url == null)
                return false;
            // Create does nothing when the folder already exists, so repeated calls are harmless.
            updateDirectory.Create();
            var tempFile = await DownloadToTempFileAsync(url);
            if (tempFile == null)
                return false;
            try
            {
                using (var fileStream = File.OpenRead(tempFile))
                {
                    _logger.Trace($"Распаковка {tempFile} в {updateDirectory}");
                    // ExtractToDirectory throws when a target file already exists, so a folder
                    // that holds files is cleared and recreated first. Only files at the top level
                    // trigger this check.
                    if (updateDirectory.GetFiles().Any())
                    {
                        updateDirectory.DeleteRecursive();
                        updateDirectory.Create();
                    }
                    using (var archive = new ZipArchive(fileStream))
                    {
                        archive.ExtractToDirectory(updateDirectory.FullName);
                    }
                    _logger.Info($"Распаковка {tempFile} в {updateDirectory} завершена");
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Ошибка распаковки: {ex.FullMessage()}");
                return false;
            }
            finally
            {
                File.Delete(tempFile);
                _logger.Trace($"Временный файл {tempFile} удален.");
            }
            return true;
        }

        /// <summary>
        /// Returns the path of a temp file holding the downloaded bytes, or null when the API gives
        /// no stream. GetTempFileName creates an empty file, and FileMode.Create truncates and
        /// refills it.
        /// </summary>
        private async Task<string> DownloadToTempFileAsync(Uri uri)
        {
            _logger.Trace($"Скачивается {uri}");
            // A using block over a null stream is legal in C#, so the null check inside runs
            // before anything is disposed.
            using (var stream = (await _systemApi().DownloadAsync(uri)).Value)
            {
                if (stream == null)
                {
                    _logger.Warn($"Ошибка при скачивании {uri}");
                    return null;
                }
                var tempFile = Path.GetTempFileName();
                using (var streamToWriteTo = File.Open(tempFile, FileMode.Create))
                {
                    await stream.CopyToAsync(streamToWriteTo);
                }
                _logger.Info($"Файл {uri} сохранен в {tempFile}");
                return tempFile;
            }
        }

        /// <summary>
        /// Chooses the installer package when an MSI installation is detected and a binaries
        /// package otherwise. Both names end in the version string from GetVersionString plus .zip.
        /// </summary>
        private Uri GetUpdateUri(Version version)
        {
            var ok = false;
            var installed = EnvironmentInfoGatherer.IsMsiInstalled();
            if (installed && !ok)
            {
                return new Uri(BaseUri, $"EfirAddInInstaller_{version.GetVersionString()}.zip");
            }
            _logger.Warn("Не обнаружен установленный продукт ЭФиР Надстройка для Excel, обновление производится копированием файлов с заменой.");
            return new Uri(BaseUri, $"EfirAddinBinaries_{version.GetVersionString()}.zip");
        }
    }
}
