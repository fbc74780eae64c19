/*
 * Runs the shared flow for checking, offering and downloading updates from a JSON catalog. The
 * constructor loads the update settings and splits the configured URL into BaseUri and an optional
 * catalog file name. CheckForUpdateAsync calls GetLatestVersion, which also fills UpdatesCatalog.
 * It compares the catalog maximum with the installed and remembered versions, asks the user,
 * records the answer and may call DownloadUpdate. DownloadUpdate runs the subclass's
 * DownloadUpdateAsync on a worker thread and queues the result's UI onto Excel's macro context.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;

using RennoTra.Log;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.UI;
using RennoTra.Ribbon;
using RennoTra.LocalStorage;

using DataHubAdapter;

using ExcelDna.Integration;

using UpdateSettings = RennoTra.Models.UpdatesSettings.UpdateSettings;

[assembly: InternalsVisibleTo("RennoTraCommands.Tests")]
namespace RennoTra.Commands.UpdatesCenter
{
    internal abstract class BaseUpdater<T> where T: UpdateCatalogItem
    {
        private readonly Func<ISystemApi> _api;
        private readonly IEfirAddin _addin;
        /// <summary>
        /// For a URL ending in "/upd/custom.json", group 1 is everything up to and including
        /// "/upd/", and group 2 is "custom.json".
        /// </summary>
        private readonly Regex _isJsonUri = new Regex(@"(.*\/)([^\/]+\.json)$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private readonly ILocalStorage _localStorage;
        protected readonly string _customCatalogFileName;

        public BaseUpdater(IEfirAddin addin, ILocalStorage localStorage, Func<ISystemApi> systemApi)
        {
            _api = systemApi;
            _localStorage = localStorage;
            _addin = addin;
            UpdatesSettings = UpdatesSettings.FromFile(addin.AppFolders.UpdatesSettingsFile);
            // UpdateSettings is an abstract property that AddinUpdater reads from UpdatesSettings,
            // so the assignment above must come first.
            var match = _isJsonUri.Match(UpdateSettings.UpdateUrl);
            // With no match, the whole URL becomes the base.
            BaseUri = match.Success ? new Uri(match.Groups[1].Value) : new Uri(UpdateSettings.UpdateUrl);
            if (match.Success)
                _customCatalogFileName = match.Groups[2].Value;
        }

        protected abstract UpdateSettings UpdateSettings { get; }
        protected abstract string CatalogFileName { get; }
        public IEnumerable<T> UpdatesCatalog { get; set; }
        protected Uri BaseUri{ get; private set; }
        protected abstract UpdatesCenterState UpdatesCenterState { get; }
        protected UpdatesSettings UpdatesSettings { get; private set; }

        protected abstract StorageSettings LatestVersionSetting { get; }

        protected abstract Task<UpdateResult> DownloadUpdateAsync(Version version);
        public abstract Version GetInstalledVersion();

        /// <summary>
        /// Installed 1.2, catalog maximum 1.3 and remembered 1.3 with DontAskUpdate set give
        /// NoUpdatesFound. A catalog maximum of 1.4 makes the dialog appear.
        /// </summary>
        public async Task<UpdateResult> CheckForUpdateAsync()
        {
            var localVersion = GetInstalledVersion();
            var latestVersion = await GetLatestVersion();
            var previousLatestVersion = GetPreviousLatestVersion();

            if (latestVersion == new Version() ||
                latestVersion <= localVersion ||
                UpdateSettings.DontAskUpdate && previousLatestVersion >= latestVersion)
            {
                return UpdateResult.NoUpdatesFound;
            }

            var dialog = Container.Resolve<IUpdateFoundDialog>();
            // Which dialog variant appears depends only on the setting key the subclass supplies.
            dialog.ForAddin = LatestVersionSetting == StorageSettings.LatestAddinVersion;
            dialog.ChangeHistoryUrl = $"{EfirContainer.AppSettings.DocumentationBaseUrl}#{(dialog.ForAddin ? "addin_change_history" : "templates_change_history")}";
            var result = dialog.AskDownloadUpdate(UpdateSettings, latestVersion, localVersion, previousLatestVersion, _addin.ExcelHwnd);
            if (result == UpdateChoice.None)
                return UpdateResult.DialogCanceled;

            UpdatesSettings.Save();
            // The remembered version only moves upward, so an older catalog never lowers it.
            if (latestVersion > previousLatestVersion)
            {
                _localStorage.SettingsRepository.SetSetting(LatestVersionSetting, latestVersion.GetVersionString());
            }

            if (result == UpdateChoice.Yes)
            {
                // The remembered value read before the update above is passed as latest. For
                // latest 1.3 and remembered 0.0, version < latest is false, so DownloadUpdate
                // clears DontAskUpdate.
                DownloadUpdate(latestVersion, previousLatestVersion);
                return UpdateResult.DownloadStarted;
            }
            return UpdateResult.UpdateAvaliable;
        }
        public async Task<string> DownloadCatalogAsync()
        {
            var url = new Uri(BaseUri, CatalogFileName);
            // ConfigureAwait(false) lets the continuation run off the caller's context, which
            // keeps the blocking .Result callers from deadlocking on it.
            return await _api().DownloadJsonAsync(url).ValueOrThrow().ConfigureAwait(false);
        }

        public async Task<Version> GetLatestVersion()
        {
            var content = await DownloadCatalogAsync();

            // An empty result yields 0.0, which CheckForUpdateAsync treats as no update.
            if (content.IsNone())
                return new Version();

            // The Where is lazy, so the null-version filter is reapplied each time UpdatesCatalog
            // is enumerated.
            UpdatesCatalog = UpdateCatalogItem.DeserializeCatalog<T>(content).Where(v => v.Version != null);
            return UpdatesCatalog.HasAny() ? UpdatesCatalog.Max(v => v.Version) : new Version();
        }

        public void DownloadUpdate(Version version, Version latest = null)
        {
            // A version of 0.0 is ignored, so no download state is entered.
            if (version == new Version()) return;
            // BeginDownload is paired with EndDownload in the continuation, which runs whether the
            // worker task succeeds or faults.
            _addin.BeginDownload(UpdatesCenterState);
            Task.Run(() =>
            {
                // The inner Result blocks a pool thread, not Excel's thread.
                var result = Task.Run(async () => await DownloadUpdateAsync(version)).Result;

                // Messages, settings saves and the menu rebuild run through QueueAsMacro on
                // Excel's thread. The continuation below does not wait for this queued macro.
                ExcelAsyncUtil.QueueAsMacro(() =>
                {
                    switch (result)
                    {
                        case UpdateResult.NoUpdatesFound:
                            MessageBox.ShowInfo("Обновлений нет.", "Efir AddIn");
                            break;
                        case UpdateResult.DownloadSuccess:
                            // Picking 1.2 while the latest is 1.3 turns off automatic updates and
                            // prompts and remembers 1.3, so the user is not asked about 1.3 again.
                            if (version < latest)
                            {
                                UpdateSettings.DontAskUpdate = true;
                                UpdateSettings.AutoUpdate = false;
                                _localStorage.SettingsRepository.SetSetting(LatestVersionSetting, latest.GetVersionString());
                            }
                            else
                            {
                                UpdateSettings.DontAskUpdate = false;
                            }
                            UpdatesSettings.Save();
                            // The add-in updater's static process tells the two cases apart: it is
                            // null unless add-in preparation has built an updater.
                            if (AddinUpdater.UpdaterProcess == null)
                            {
                                MessageBox.ShowInfo("Обновление шаблонов установлено.", "Efir AddIn");
                                MenuFactory.RebuildMenu();
                            }
                            else
                            {
                                MessageBox.ShowInfo("Подготовлено обновление надстройки, для его установки необходимо закрыть приложение Excel, после установки оно запустится автоматически.", "Efir AddIn");
                                EfirRibbon.InvalidateControl(RibbonButtons.UpdatesCenter);
                            }
                            break;
                        case UpdateResult.ProcessStartError:
                            MessageBox.ShowError("Ошибка при обновлении.", "Efir AddIn");
                            break;
                    }
                });
            }).ContinueWith(t =>
            {
                _addin.EndDownload();
                EfirRibbon.InvalidateAndActivate();
            });
        }

        /// <summary>
        /// A missing setting gives 0.0, which is lower than any real version.
        /// </summary>
        private Version GetPreviousLatestVersion()
        {
            var latestVersion = _localStorage.SettingsRepository.GetSetting<string>(LatestVersionSetting);
            return latestVersion.Is() ? new Version(latestVersion) : new Version();
        }
    }
}
