/*
 * Runs the add-in check and then the templates check, each blocking the caller, and reduces the
 * two results to one. The templates check is skipped when an add-in download has already started.
 * An add-in result other than NoUpdatesFound wins over the templates result.
 */
using System;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.UI;

using NetOffice.ExcelApi;

namespace RennoTra.Commands.UpdatesCenter
{
    internal class CheckUpdatesCommand : INonbindableCommand, ICommandWithForm
    {
        private readonly AddinUpdater _addinUpdater;
        private readonly TemplatesUpdater _templatesUpdater;

        public CheckUpdatesCommand(IEfirAddin efirAddin, ILocalStorage localStorage, ISystemApi systemApi, IAddInLogger addInLogger)
        {
            // Both updaters wrap the same systemApi instance in lambdas that always return it.
            _addinUpdater = new AddinUpdater(efirAddin, localStorage, () => systemApi, addInLogger);
            _templatesUpdater = new TemplatesUpdater(efirAddin, localStorage, () => systemApi, addInLogger);
        }

        public bool ShowForm(Worksheet worksheet, ListObjectBinding binding, bool editMode)
        {
            // Only NoUpdatesFound produces a message here; the other outcomes show their own
            // messages through the updaters' dialogs or DownloadUpdate.
            if (CheckUpdates() == UpdateResult.NoUpdatesFound)
            {
                MessageBox.ShowInfo("Обновлений не найдено", "Центр обновлений");
            }
            return false;
        }

        public UpdateResult CheckUpdates(CheckUpdate checkUpdate = CheckUpdate.Both)
        {
            var addinResult = UpdateResult.NoUpdatesFound;
            if (checkUpdate == CheckUpdate.Both || checkUpdate == CheckUpdate.Addin)
            {
                addinResult = Task.Run(async () => await _addinUpdater.CheckForUpdateAsync()).Result;
            }

            var templatesResult = UpdateResult.NoUpdatesFound;
            // Once an add-in download has started, the templates check is skipped, so that run can
            // lead to no more than one download.
            if ((checkUpdate == CheckUpdate.Both || checkUpdate == CheckUpdate.Templates) 
                && addinResult != UpdateResult.DownloadStarted)
            {
                templatesResult = Task.Run(async () => await _templatesUpdater.CheckForUpdateAsync()).Result;
            }

            // An add-in result of UpdateAvaliable with a templates result of DownloadStarted
            // returns UpdateAvaliable.
            if (addinResult != UpdateResult.NoUpdatesFound ||
                templatesResult != UpdateResult.NoUpdatesFound)
            {
                if (addinResult != UpdateResult.NoUpdatesFound)
                {
                    return addinResult;
                }
                return templatesResult;
            }

            return UpdateResult.NoUpdatesFound;
        }
    }
}
