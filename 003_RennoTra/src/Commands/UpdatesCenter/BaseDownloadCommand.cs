/*
 * Lets the user pick a specific version from the downloaded catalog and download it. ShowForm
 * blocks until the catalog arrives, stores the parsed list in the updater and lets the subclass
 * veto it through CheckCatalog. It then passes the dialog's choice, together with the catalog
 * maximum, to DownloadUpdate. It always returns false, and exceptions are only logged.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using RennoTra.Forms;
using RennoTra.Log;
using RennoTra.Models;

using NetOffice.ExcelApi;

namespace RennoTra.Commands.UpdatesCenter
{
    internal abstract class BaseDownloadCommand<T>: ICommandWithForm, INonbindableCommand 
        where T: UpdateCatalogItem
    {
        private readonly IAddInLogger _logger;

        public BaseDownloadCommand(IAddInLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Subclass constructors assign this; ShowForm dereferences it without a check.
        /// </summary>
        protected BaseUpdater<T> Updater { get; set; }

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            try
            {
                // Task.Run with Result blocks the calling thread until the async download
                // finishes; a failure arrives as an AggregateException and is caught below.
                var content = Task.Run(async () => await Updater.DownloadCatalogAsync()).Result;

                // Unlike GetLatestVersion, this keeps catalog entries whose Version is null.
                Updater.UpdatesCatalog = UpdateCatalogItem.DeserializeCatalog<T>(content);

                if (!CheckCatalog()) return false;
                var version = EfirContainer.Resolve<IInstallUpdateDialog>()
                    .InstallVersion(worksheet.Application.Hwnd, Updater.UpdatesCatalog, Updater.GetInstalledVersion());

                // Only a result above new Version() starts a download.
                if (version > new Version())
                {
                    // Passing the catalog maximum lets DownloadUpdate notice an older pick, such
                    // as 1.2 when 1.3 exists, and switch off automatic prompts.
                    var latest = Updater.UpdatesCatalog.Max(v => v.Version);
                    Updater.DownloadUpdate(version, latest);
                }
            }
            catch (Exception ex)
            {
                _logger.ErrorException("Ошибка при загрузке обновления", ex);
            }
            return false;
        }

        protected abstract bool CheckCatalog();
    }
}
