/*
 * Version-picking download command for template catalogs, backed by a TemplatesUpdater that checks
 * add-in compatibility.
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
    internal class DownloadTemplates: BaseDownloadCommand<TemplatesCatalogItem>
    {
        private readonly IEfirAddin _addin;

        public DownloadTemplates(IEfirAddin addin, Func<ISystemApi> systemApi, IAddInLogger logger, ILocalStorage localStorage)
                :base(logger)
        {
            _addin = addin;
            Updater = new TemplatesUpdater(addin, localStorage, systemApi, logger);
        }

        /// <summary>
        /// Continues when at least one entry has no minimum add-in version or a minimum at or below
        /// the installed add-in. With add-in 2.0 installed and entries requiring 2.1 and 3.0, the
        /// warning is shown instead.
        /// </summary>
        protected override bool CheckCatalog()
        {
            var isDeveloper = false;
            var check = Updater.UpdatesCatalog.Any(v => v.MinAddinVersion == null ||
                                                        _addin.Version >= v.MinAddinVersion || isDeveloper);
            if (check) return true;
            MessageBox.ShowWarning("Нет совместимых версий каталогов шаблонов.", "Efir AddIn");
            return false;
        }
    }
}
