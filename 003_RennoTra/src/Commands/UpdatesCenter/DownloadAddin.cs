/*
 * Version-picking download command for the add-in, backed by an AddinUpdater.
 */
using System;
using System.Linq;

using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.UI;

using DataHubAdapter;

namespace RennoTra.Commands.UpdatesCenter
{
    internal class DownloadAddin: BaseDownloadCommand<AddinCatalogItem>
    {
        public DownloadAddin(IEfirAddin addin, Func<ISystemApi> systemApi, IAddInLogger logger, ILocalStorage localStorage)
                :base(logger)
        {
            Updater = new AddinUpdater(addin, localStorage, systemApi, logger);
        }

        /// <summary>
        /// An empty catalog stops the picker with a warning before the version dialog opens.
        /// </summary>
        protected override bool CheckCatalog()
        {
            if (Updater.UpdatesCatalog.Any()) return true;
            MessageBox.ShowWarning("Нет доступных версий надстройки.", "Efir AddIn");
            return false;
        }
    }
}
