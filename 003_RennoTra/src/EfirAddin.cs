using System;
using System.IO;
using DataHubAdapter;
using ExcelDna.Integration;
using RennoTra.Caches;
using RennoTra.Commands;
using RennoTra.Forms;
using RennoTra.Helpers;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Models.Connection;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.Ribbon;
using Common;

namespace RennoTra
{
    /// <summary>
    /// The add-in as Excel-DNA loads it. AutoOpen joins the parts: the container, the settings,
    /// the DataHub session, the worksheet functions and commands, the application event handlers
    /// and the ribbon menus; AutoClose lets go of them.
    /// </summary>
    public class EfirAddin : IExcelAddIn, IEfirAddin
    {
        private static IAddInLogger _logger;

        /// <summary>
        /// The loaded add-in; the container hands it out as IEfirAddin.
        /// </summary>
        public static IEfirAddin Instance { get; private set; }

        /// <summary>
        /// The DataHub session; null until AutoOpen opened it or when no connection is configured.
        /// </summary>
        public static IClientAdapter Session { get; private set; }

        #region IExcelAddIn

        public void AutoOpen()
        {
            Instance = this;
            _logger = Container.Resolve<IAddInLogger>();
            _logger.Info(RS.AddInStarting);

            // The COM classes BondCalculator and CalriLinApi find their data sources here.
            ComDataSource.Sources[nameof(BondCalculator.BondCalculatorDataSource)] = new BondCalculator.BondCalculatorDataSource(EfirContainer.Container);
            ComDataSource.Sources[nameof(global::CalriLin.DataProvider.CalriLinCommand)] = new global::CalriLin.DataProvider.CalriLinCommand(EfirContainer.Container);

            Session = OpenSession(false);

            var appSettings = EfirContainer.AppSettings;
            new Registrator(appSettings, new Uri(appSettings.DocumentationBaseUrl.Trim('/') + "/#/functions/")).RegisterAll();
            GlobalEventHandlers.RegisterEvents();

            NoteUpdatedVersion();
            MenuFactory.RebuildMenu();

            _logger.Info(RS.AddInStarted);
        }

        public void AutoClose()
        {
            GlobalEventHandlers.UnregisterEvents();
            Session = null;
            EfirContainer.Container.Dispose();
            _logger?.Info(RS.AddInStopped);
            Instance = null;
        }

        #endregion

        #region Static members

        /// <summary>
        /// Edits the connection settings; the accepted ones are saved to the add-in's config file and
        /// a new session is opened with them.
        /// </summary>
        public static void ShowSettings()
        {
            var sessionService = Container.Resolve<ISessionService>();
            var form = Container.Resolve<IEditUserForm>();
            form.TestConnection = settings => sessionService.TestConnect(settings);

            var newSettings = form.SetAndGetSettings(EfirContainer.ConnectionSettings);
            if (newSettings == null)
                return;

            new ExcelConfig { ConnectionSettings = newSettings }.Save(EfirContainer.AppFolders.AddInConfigPath);
            EfirContainer.ConnectionSettings = newSettings;
            Session = ((EfirAddin)Instance).OpenSession(true);
            _logger.Info(RS.ConnectionParametersUpdated);
            EfirRibbon.InvalidateAndActivate();
        }

        /// <summary>
        /// Version of the installed templates catalog; 0.0 when there is none.
        /// </summary>
        public static Version GetTemplatesVersion()
        {
            var catalogFile = EfirContainer.AppFolders.TemplatesCatalogFile;
            return File.Exists(catalogFile) ? RibbonMenu.GetVersion(File.ReadAllText(catalogFile)) : new Version();
        }

        #endregion

        #region IEfirAddin

        public Version Version => typeof(EfirAddin).Assembly.GetName().Version;

        public Version TemplatesVersion => GetTemplatesVersion();

        public string LocalModelsVersion => typeof(Efir.DataHub.Models.Models.IFields).Assembly.GetVersion();

        public string ServerModelVersion => Container.Resolve<ISessionService>().ServerModelsVersion?.ToString();

        public int ExcelHwnd => ExcelAppExtensions.ExcelHwnd();

        public AppFolders AppFolders => EfirContainer.AppFolders;

        /// <summary>
        /// Runs the fields command (ctrl) of a command (frm) on a new sheet named after the command,
        /// as the fields button of a command's form does.
        /// </summary>
        public void RunCommand((Type frm, Type ctrl) commandTypes)
        {
            var worksheet = ExcelAppExtensions.GetExcel().GetActiveSheet();
            var binding = commandTypes.ctrl.GetBinding();
            if (binding.CommandName == commandTypes.ctrl.Name)
                binding.CommandName = $"Поля команды \"{commandTypes.frm.GetMenuName()}\"";
            binding.TableAction = TableAction.ReplaceSheet;
            EfirCommandMenu.RunCommand(commandTypes.ctrl, worksheet, binding);
        }

        public void ClearCaches(CacheType cacheType = CacheType.All)
        {
            Container.Resolve<CacheFactory>().ClearCaches(cacheType);
        }

        public void BeginDownload(UpdatesCenterState updatesCenterState)
        {
            EfirRibbon.UpdatesCenterState = updatesCenterState;
            EfirRibbon.InvalidateControl(RibbonButtons.UpdatesCenter);
        }

        public void EndDownload()
        {
            EfirRibbon.UpdatesCenterState = UpdatesCenterState.UCS_Idle;
            EfirRibbon.InvalidateControl(RibbonButtons.UpdatesCenter);
        }

        #endregion

        private IClientAdapter OpenSession(bool refreshToken)
        {
            var loginHandler = new LoginHandler(() => Container.Resolve<ISystemApi>(), this);
            return Container.Resolve<ISessionService>().CreateSession(loginHandler, Version.GetVersionString(), refreshToken);
        }

        /// <summary>
        /// The first start of a newer version than the one last used shows the "updated" state of
        /// the updates centre once.
        /// </summary>
        private void NoteUpdatedVersion()
        {
            var settings = Container.Resolve<ILocalStorage>().SettingsRepository;
            var lastUsed = settings.GetSetting<string>(StorageSettings.LastUsedAddinVersion);
            if (lastUsed.Is() && new Version(lastUsed) < Version)
                EfirRibbon.UpdatesCenterState = UpdatesCenterState.UCS_Updated;
            settings.SetSetting(StorageSettings.LastUsedAddinVersion, Version.GetVersionString());
        }
    }
}
