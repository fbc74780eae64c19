/*
 * Runs the searchable ribbon menu dictionary form. SetForm hands the form four callbacks: one
 * loads the menus, one writes search results to a sheet, and one acts on the chosen entry.
 * Depending on the entry's kind, the choice runs a command found by reflection, opens a
 * documentation page, inserts a worksheet function or opens a workbook from a template.
 */
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Models.UI;
using RennoTra.Providers;
using RennoTra.Ribbon;
using NetOffice.ExcelApi;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System;

namespace RennoTra.Commands.HelpHandler
{
    internal class RibbonDictionary : BaseNonmodalCommand<IRibbonDictionaryForm, RibbonMenu, CompanyGroupChainsFieldsCmd>
        , INonbindableCommand
    {
        private readonly IEfirRibbon _ribbon;
        private readonly IAppSettings _settings;
        private readonly IResourceFieldsProvider _provider;
        private readonly ISubscriptionProvider _subscriptionProvider;

        public RibbonDictionary(IEfirRibbon ribbon,
            IAppSettings settings,
            IResourceFieldsProvider provider,
            ISubscriptionProvider subscriptionProvider)
        {
            _ribbon = ribbon;
            _settings = settings;
            _provider = provider;
            _subscriptionProvider = subscriptionProvider;
        }

        /// <summary>
        /// No list options are built here; results reach the sheet through DisplayResults instead.
        /// </summary>
        public override Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(RibbonMenu settings)
        {
            return null;
        }

        protected override void SetForm(IRibbonDictionaryForm form, RibbonMenu settings, Worksheet worksheet)
        {
            // The form calls back into these methods, so it needs no direct access to the
            // providers.
            form.GetMenus = GetMenus;
            form.RibbonLabels = _ribbon.RibbonLabels;
            form.DisplayResults = DisplayResults;
            form.OnSuccess = OnSuccess;
        }

        private Task<IEnumerable<RibbonMenu>> GetMenus(bool refreshSubscriptions)
        {
            // The flag passes straight through, letting the form ask for subscriptions to be
            // refreshed before menus are listed.
            return MenuFactory.GetAllObjectsAsync(refreshSubscriptions);
        }

        private void DisplayResults(IEnumerable<SearchResult> searchResults, bool isShortView, object sheet)
        {
            var fields = _provider.GetFields<MenuColumns>();
            // The short view keeps only fields flagged IsDefault; Fields and Captions below come
            // from the same sequence, so they stay aligned.
            if (isShortView)
                fields = fields.Where(v => v.IsDefault);

            ((Worksheet)sheet).UpdateListObject(binding: null, updateOptions: new ListObjectUpdateOptions<SearchResult>(searchResults)
            {
                Fields = fields.Select(v => v.Code),
                Captions = fields.Select(v => v.NameRus),
                ListObjectName = "RibbonDictionary"
            });
        }

        /// <summary>
        /// A null selection does nothing.
        /// </summary>
        private void OnSuccess(RibbonMenu menu, object sheet)
        {
            if (menu == null)
                return;
            var worksheet = (Worksheet)sheet;
            switch (menu.ObjectType)
            {
                case RibbonMenu.ObjectTypeEnum.CommandMenu:
                    // The handler name is matched against every concrete IEfirCommand class in
                    // this assembly; if none matches, nothing runs.
                    var type = Assembly.GetExecutingAssembly().GetTypes().FirstOrDefault(t =>
                        t.IsClass && !t.IsAbstract && typeof(IEfirCommand).IsAssignableFrom(t) && t.Name.EqualsInvariant(menu.Handler));
                    if (type != default)
                        EfirCommandMenu.RunCommand(type, (Worksheet)sheet);
                    break;
                case RibbonMenu.ObjectTypeEnum.ComMethod:
                    // The link is built from three menu levels: a grandparent "A", a parent "B"
                    // and a menu "C" give "#/cominterfaces/A/B.C".
                    var comName = menu.Parent.Parent.Name;
                    var methodName = menu.Parent.Name;
                    Process.Start(_settings.DocumentationBaseUrl + $"#/cominterfaces/{comName}/{methodName}.{menu.Name}");
                    break;
                case RibbonMenu.ObjectTypeEnum.ComClass:
                    // Class entries use two levels, parent and entry name, and reuse the variables
                    // from the method case.
                    comName = menu.Parent.Name;
                    methodName = menu.Name;
                    // Entries under the RennoTra class get no documentation link.
                    if (comName == "RennoTra")
                        return;
                    Process.Start(_settings.DocumentationBaseUrl + $"#/cominterfaces/{comName}/{methodName}");
                    break;
                case RibbonMenu.ObjectTypeEnum.Function:
                    // The menu name is handed to the ribbon as the function to insert.
                    _ribbon.InsertFunction(worksheet.Application, menu.Name);
                    break;
                case RibbonMenu.ObjectTypeEnum.Template:
                    OpenTemplate(worksheet.Application, menu.RelativeFilePath);
                    break;
                default:
                    break;
            }
        }

        private static void OpenTemplate(Application excelApp, string relativePath)
        {
            // When no path is given, nothing is opened.
            if (relativePath.IsNone())
                return;
            var file = Path.Combine(EfirAddin.Instance.AppFolders.TemplatesFolder, relativePath);
            // A template missing from the templates folder is skipped without any message; an
            // existing one becomes a new workbook based on that file.
            if (File.Exists(file))
                excelApp.Workbooks.Add(file);
        }
    }
}
