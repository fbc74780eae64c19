/*
 * Exercises the updates centre commands against the fixture's server. The constructor rewrites the
 * updates settings file in the bin folder so that both update URLs point under the server's
 * /updates/ path, with template auto-update on. Publish writes catalogs and packages into the
 * server's data folder at the matching path. Each test runs a command, drives the dialog it opens,
 * and then checks the last queued message, the server's request log or the installed files. The
 * fixture is shared by the collection, so each test republishes the catalogs it relies on and
 * counts requests relative to what was logged before.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Help
{
    /// <summary>
    /// The updates centre (Commands/UpdatesCenter) against the update server's stand-in: the DataHub stand-in serves
    /// {data folder}/updates, and Configs/UpdatesSettings.json points the add-in there.
    /// </summary>
    [Collection(AddinFixture.Collection)]
    public class UpdatesTests
    {
        private readonly AddinFixture _addin;

        public UpdatesTests(AddinFixture addin)
        {
            _addin = addin;
            Settings(templatesAutoUpdate: true);
        }

        private string Bin => AppDomain.CurrentDomain.BaseDirectory;

        private string SettingsFile => Path.Combine(Bin, "Configs", "UpdatesSettings.json");

        /// <summary>
        /// Overwrites the whole file. The server address is concatenated directly, so it must end
        /// with '/' to give URLs such as .../updates/addin/.
        /// </summary>
        private void Settings(bool templatesAutoUpdate) => File.WriteAllText(SettingsFile, new JObject
        {
            ["AddinSettings"] = new JObject { ["UpdateUrl"] = _addin.Server.Address + "updates/addin/" },
            ["TemplatesSettings"] = new JObject { ["UpdateUrl"] = _addin.Server.Address + "updates/templates/", ["AutoUpdate"] = templatesAutoUpdate }
        }.ToString());

        /// <summary>Puts a file on the update server.</summary>
        private string Publish(string path, string text)
        {
            var file = Path.Combine(_addin.Server.DataFolder, "updates", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Returns the newest message and drains the queue, so messages left by earlier commands
        /// cannot satisfy a later check.
        /// </summary>
        private string LastMessage()
        {
            // Fails the test if no message arrives within the limit of 20 passed to WaitUntil.
            Assert.True(_addin.WaitUntil(() => !_addin.Messages.IsEmpty, 20));
            string message = null;
            while (_addin.Messages.TryDequeue(out var m))
                message = m;
            return message;
        }

        [Fact]
        public void CheckUpdatesOffersANewerAddinAndSaysNoneOtherwise()
        {
            Publish("addin/AddinsCatalog.json", "[{\"Version\":\"2.26.218.6\"},{\"Version\":\"2.27.1.0\",\"Description\":\"Новая\"}]");
            Publish("templates/TemplatesCatalog.json", "[]");
            // The check runs on a background thread, which shows the dialog while the Excel thread waits.
            var check = Task.Run(() => _addin.RunCommand("CheckUpdatesCommand"));
            string text = null;
            // Waits for the dialog on its own thread, reads the first label in control order, and
            // then skips the offer so the background check can finish.
            _addin.OnFormThread<UpdateFoundDialog>(f =>
            {
                text = Commands.Commands.All(f).OfType<Label>().First().Text;
                Commands.Commands.All(f).OfType<Button>().Single(b => b.Text == "Пропустить").PerformClick();
            });
            check.Wait();
            Assert.StartsWith("Доступна новая версия надстройки: 2.27.0001.0.", text);

            Publish("addin/AddinsCatalog.json", "[{\"Version\":\"2.26.218.6\"}]");
            _addin.RunCommand("CheckUpdatesCommand");
            Assert.Equal("Центр обновлений: Обновлений не найдено", LastMessage());
        }

        [Fact]
        public void DownloadTemplatesInstallsTheChosenVersionAndTheRibbonOpensItsTemplates()
        {
            Publish("templates/TemplatesCatalog.json", "[{\"Version\":\"5.1.0.0\"},{\"Version\":\"5.2.0.0\",\"Description\":\"Позже\"}]");
            Publish("templates/addin_templates_5.1.0000.0.json", "{\"Version\":\"5.1.0.0\",\"Menu\":{\"RegulatoryRiskMenu\":[{\"Name\":\"Отчет о риске\",\"RelativeFilePath\":\"Risk/report.xlsx\"}]}}");
            var content = Path.Combine(_addin.Server.DataFolder, "templates-5.1");
            Directory.CreateDirectory(Path.Combine(content, "Risk"));
            File.WriteAllText(Path.Combine(content, "Risk", "report.xlsx"), "report");
            // ZipFile is loaded by its assembly-qualified name, and true makes a missing type
            // throw. CreateFromDirectory puts Risk/report.xlsx at the root of the archive.
            Type.GetType("System.IO.Compression.ZipFile, System.IO.Compression.FileSystem, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089", true)
                .GetMethod("CreateFromDirectory", new[] { typeof(string), typeof(string) }).Invoke(null, new object[] { content, Path.Combine(_addin.Server.DataFolder, "updates", "templates", "addin_templates_5.1.0000.0.zip") });

            _addin.RunCommand("DownloadTemplates");
            // No edits are made (null). The control chosen is the version group whose text starts
            // with "5.1", and its own download button is clicked.
            _addin.SubmitForm<InstallUpdateDialog>(null, f => (Button)Commands.Commands.All(f).Single(c => c.Name == "gbVersion" && c.Text.StartsWith("5.1")).Controls.Find("cmdDownload", true)[0]);

            Assert.Equal("Efir AddIn: Обновление шаблонов установлено.", LastMessage());
            var templates = Path.Combine(Bin, "RennoTraTemplates");
            Assert.Equal("report", File.ReadAllText(Path.Combine(templates, "Risk", "report.xlsx")));
            // The installed catalog must record the chosen version, not the newer 5.2.0.0.
            Assert.Contains("\"5.1.0.0\"", File.ReadAllText(Path.Combine(templates, "TemplatesCatalog.json")));

            // The rebuilt menu opens the template as a new workbook.
            var books = _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Count);
            _addin.RunCommand("Отчет о риске");
            // Running the menu entry's name opens exactly one new workbook.
            Assert.Equal(books + 1, _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Count));
        }

        [Fact]
        public void DownloadAddinReportsAnUpdateThatCannotBePrepared()
        {
            // The server has the version but no updater utility: nothing is started.
            Publish("addin/AddinsCatalog.json", "[{\"Version\":\"2.27.1.0\",\"UpdaterVersion\":\"1.0\"}]");
            _addin.RunCommand("DownloadAddin");
            _addin.SubmitForm<InstallUpdateDialog>(null, f => (Button)f.Controls.Find("cmdDownload", true)[0]);

            Assert.Equal("Efir AddIn: Ошибка при обновлении.", LastMessage());
            // Request log entries read "METHOD path -> status".
            Assert.Contains("GET /updates/addin/EfirAddInUpdater.zip -> 404", _addin.Requests);
            // After the failure, the updates centre button's enabled callback must return true.
            Assert.Equal(true, _addin.OnExcelThread(() => _addin.Host.Callback("GetUpdatesCenterEnabled", new ExcelHost.RibbonControl("UpdatesCenter", null, null))));
        }

        [Theory]
        [InlineData("DownloadAddin", "addin/AddinsCatalog.json", "[]", "Efir AddIn: Нет доступных версий надстройки.")]
        [InlineData("DownloadTemplates", "templates/TemplatesCatalog.json", "[{\"Version\":\"9.0\",\"MinAddinVersion\":\"99.0\"}]", "Efir AddIn: Нет совместимых версий каталогов шаблонов.")]
        public void DownloadSaysWhenTheCatalogHasNoVersionToInstall(string command, string catalog, string content, string message)
        {
            // The first case has an empty add-in catalog. In the second, the only template version
            // requires add-in 99.0, so none is compatible. Either way the command only reports and
            // opens no dialog.
            Publish(catalog, content);
            _addin.RunCommand(command);
            Assert.Equal(message, LastMessage());
        }

        [Fact]
        public void EditUpdatesSettingsSavesTheSettingsAndChecksTemplatesWhenTheirAutoUpdateIsTurnedOn()
        {
            // Starting with auto-update off makes ticking the box a real change.
            Settings(templatesAutoUpdate: false);
            Publish("templates/TemplatesCatalog.json", "[]");
            // The request log accumulates across tests, so the expected count is relative to this
            // baseline.
            var checks = _addin.Requests.Count(r => r.StartsWith("GET /updates/templates/TemplatesCatalog.json"));

            _addin.RunCommand("EditUpdatesSettings");
            _addin.SubmitForm<UpdatesSettingsForm>(f => Commands.Commands.All(f).OfType<GroupBox>().Single(g => g.Text == "Шаблоны")
                .Controls.OfType<CheckBox>().Single(c => c.Text == "Проверять обновления автоматически").Checked = true);

            Assert.True((bool)JObject.Parse(File.ReadAllText(SettingsFile))["TemplatesSettings"]["AutoUpdate"]);
            // Exactly one new catalog request: the check triggered by turning auto-update on.
            Assert.Equal(checks + 1, _addin.Requests.Count(r => r.StartsWith("GET /updates/templates/TemplatesCatalog.json")));
        }

        [Fact]
        public void ImportDataFromPrevVersionRunsTheWorkbooksImportMacroWithTheChosenFile()
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            var file = Path.Combine(_addin.Server.DataFolder, "previous.xlsx");
            // The file only has to exist for the dialog to accept it.
            File.WriteAllText(file, "");
            // Mono's file dialog opens in the folder it used last, or else on the desktop, which a fresh machine may not have.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            var macros = _addin.OnExcelThread(() =>
            {
                var book = _addin.Host.Excel.Workbooks.Add();
                // Component type 1 is a standard module. Its name and ImportData sub are what
                // HasImportMacro and the import command look for.
                var module = book.VBProject.VBComponents.Add(1);
                module.Name = "ImportDataFromOldVersion";
                module.CodeModule.AddFromString("Public Sub ImportData(file As String)\nEnd Sub");
                // Macros is a log of macro calls, and its current length marks where this test's
                // calls begin.
                return _addin.Host.Excel.Macros.Count;
            });

            // A cancelled file choice runs nothing.
            Assert.Equal(true, _addin.OnExcelThread(() => _addin.Host.Callback("HasImportMacro", Button())));
            _addin.OnExcelThread(() => _addin.Host.Callback("OnRunCommand", Button()));
            _addin.OnExcelThread(() => FileDialogButton("Cancel").PerformClick());
            Assert.Equal(macros, _addin.OnExcelThread(() => _addin.Host.Excel.Macros.Count));

            _addin.OnExcelThread(() => _addin.Host.Callback("OnRunCommand", Button()));
            _addin.OnExcelThread(() =>
            {
                // The file-name box is the control whose type is exactly ComboBox with DropDown
                // style, which excludes subclasses and drop-down lists.
                Commands.Commands.All(FileDialog()).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                FileDialogButton("Open").PerformClick();
            });
            // The command goes on once the dialog is closed.
            System.Threading.SpinWait.SpinUntil(() => _addin.OnExcelThread(() => _addin.Host.Excel.Macros.Count) > macros, 10000);
            // Exactly one new call is expected: ImportData with the chosen path as its only
            // argument.
            Assert.Equal(("ImportData", file), _addin.OnExcelThread(() => _addin.Host.Excel.Macros.Skip(macros).Select(m => (m.Macro, (string)m.Args.Single())).Single()));
        }

        /// <summary>The ribbon's import button, as Office hands it to its callbacks.</summary>
        private ExcelHost.RibbonControl Button() => new ExcelHost.RibbonControl("ImportDataFromOldVersion", "RennoTra.Commands.UpdatesCenter.ImportDataFromPrevVersion", _addin.Host.Excel.ActiveWindow);

        /// <summary>
        /// Takes the last matching visible form, and throws if the dialog is not open.
        /// </summary>
        private static Form FileDialog() => Application.OpenForms.Cast<Form>().Last(f => f.Visible && f.Text == "Выберите файл для импорта");

        /// <summary>
        /// Removes "&amp;" mnemonic markers so that a caption such as "&amp;Open" matches "Open".
        /// </summary>
        private static Button FileDialogButton(string text) => Commands.Commands.All(FileDialog()).OfType<Button>().First(b => b.Text.Replace("&", "") == text);
    }
}
