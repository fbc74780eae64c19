/*
 * Runs the commands of the ribbon's help menu through the add-in and checks the sheets they fill,
 * the windows they open, the settings file they save and the support request they post. Listing
 * commands are run with a caller cell and their sheet is read back row by row, joined by '|'.
 * Windows are found in Application.OpenForms on the Excel thread and closed in finally blocks, so
 * a failed assertion leaves no window for the next test. Message waits for the add-in's messages
 * and keeps only the last, and Opened puts a script on PATH to capture the address the Help
 * command opens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Help
{
    /// <summary>The commands of the ribbon's help menu (Commands/HelpHandler).</summary>
    [Collection(AddinFixture.Collection)]
    public class HelpCommandsTests
    {
        private readonly AddinFixture _addin;

        public HelpCommandsTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void SubscriptionsListsThePrivilegesOfTheUser()
        {
            // Grants the code on the server with a name and a role, which are the values the
            // Subscriptions listing shows.
            _addin.Server.GrantPrivilege("POST /Help/Granted", "Справка выдана", "Справочная роль");
            _addin.GrantPrivilege();

            // The caller is C2, and form: false has the command write to the sheet.
            var sheet = Commands.Commands.Run<Form>(_addin, "Subscriptions", null, "C2", form: false);

            Assert.Equal("RoleName|Mask|Code|Name", Commands.Commands.Row(sheet, 1));
            // Other privileges are listed as well, in no fixed order, so rows 2 to 201 are
            // searched for the granted one.
            Assert.Contains(Enumerable.Range(2, 200).Select(r => Commands.Commands.Row(sheet, r)), r => r == "Справочная роль|POST /Help/Granted|Help/Granted|Справка выдана");
        }

        [Fact]
        public void RibbonDictionaryFindsMenuItemsWithTheirSubscriptionStateAndListsThemOnTheSheet()
        {
            // A workbook must be open for the "display on list" button to have a sheet to write
            // to.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand("RibbonDictionary");
            // Last picks the window just opened if an earlier one is still in OpenForms.
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<RibbonDictionaryForm>().Last());
            try
            {
                var list = (ListView)form.Controls.Find("listObjects", true)[0];
                // The list is filled after the search text changes, so the next line waits until
                // every item matches it.
                _addin.OnExcelThread(() => form.Controls.Find("timerTextBox1", true)[0].Text = "Статистика памяти");
                Assert.True(_addin.WaitUntil(() => list.Items.Count > 0 && list.Items.Cast<ListViewItem>().All(i => i.Text.Contains("Статистика памяти") || i.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(s => s.Text.Contains("Статистика памяти")))));
                // A command that needs no DataHub method needs no subscription.
                Assert.Equal((int)RennoTra.Models.SubscriptionStatus.NotRequired, _addin.OnExcelThread(() => list.Items[0].ImageIndex));

                _addin.OnExcelThread(() => ((Button)form.Controls.Find("btnDisplayOnList", true)[0]).PerformClick());
                // The sheet dump is the failure message, so a miss shows what was written.
                Assert.True(_addin.WaitUntil(() => _addin.Sheet().Values.Contains("Статистика памяти (MemoryStatistics)")), Commands.Commands.Dump(_addin.Sheet()));
                Assert.Equal("Тип|Наименование|Тип результата|Описание", Commands.Commands.Row(_addin.Sheet(), 1));
            }
            finally
            {
                // The check avoids closing a window that was disposed already.
                _addin.OnExcelThread(() => { if (!form.IsDisposed) form.Close(); });
            }
        }

        [Fact]
        public void LogWindowShowsTheLogInOneWindow()
        {
            _addin.RunCommand("LogWindow");
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<LoggerForm>().Single());
            try
            {
                // The third column of each entry holds the logged text.
                var lines = _addin.OnExcelThread(() => Commands.Commands.All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text).ToList());
                Assert.Contains("Подключен модуль расширения.", lines);

                // A second call while it is open shows no second window.
                _addin.RunCommand("LogWindow");
                // The second call must reuse the open window, leaving exactly one LoggerForm.
                Assert.Single(_addin.OnExcelThread(() => Application.OpenForms.OfType<LoggerForm>().ToList()));
            }
            finally
            {
                _addin.OnExcelThread(form.Close);
            }
        }

        [Fact]
        public void TasksWindowShowsTheBackgroundTasks()
        {
            _addin.RunCommand("TasksWindow");
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<AsyncTasksForm>().Last());
            try
            {
                Assert.Equal(new[] { "Название", "Тип", "Прошло времени" },
                    _addin.OnExcelThread(() => Commands.Commands.All(form).OfType<ListView>().Single().Columns.Cast<ColumnHeader>().Select(c => c.Text).ToArray()));
            }
            finally
            {
                _addin.OnExcelThread(form.Close);
            }
        }

        [Fact]
        public void CallStatisticsListsTheDataHubCallsOfToday()
        {
            // G2 is the caller. A login call is expected among today's calls.
            var sheet = Commands.Commands.Run<Form>(_addin, "CallStatistics", null, "G2", form: false);

            Assert.Equal("DurationMs|Duration|SizeBytes|Url|Request|Time|ThreadId", Commands.Commands.Row(sheet, 1));
            Assert.Contains(sheet.Values, v => Equals(v, "Account/Login"));
        }

        [Fact]
        public void MemoryStatisticsListsTheMemoryUsedByEachLoggedAction()
        {
            var sheet = Commands.Commands.Run<Form>(_addin, "MemoryStatistics", null, "D2", form: false);

            Assert.Equal("MemoryMBytes|Action|Time|ThreadId", Commands.Commands.Row(sheet, 1));
            // Entries for an action are in parentheses and name the call, as with the login.
            Assert.Contains(sheet.Values, v => v is string s && s.StartsWith("(") && s.Contains("Account/Login"));
        }
        [Fact]
        public void ShowAppSettingsSavesTheEditedSettingsAndTheAddinUsesThem()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs", "appsettings.json");
            // The file's text is kept so the finally block can put it back whatever the test does.
            var original = File.ReadAllText(file);
            try
            {
                // A local database path that is no .db file discards the edit.
                _addin.RunCommand("ShowAppSettings");
                // SubmitForm applies the edit and then presses the button Apply finds.
                _addin.SubmitForm<AppSettingsForm>(f => f.Controls.Find("txtDatabasePath", true)[0].Text = "storage.txt", Apply);
                Assert.Equal("Предупреждение: Указан некорректный путь к локальной базе", Message());
                // The rejected edit leaves the file unchanged.
                Assert.Equal(original, File.ReadAllText(file));

                // The form shows the settings of the file, then saves the edit.
                var shown = "";
                _addin.RunCommand("ShowAppSettings");
                // The hosts field is read as shown, before the timeout is set to 45.
                _addin.SubmitForm<AppSettingsForm>(f => { shown = f.Controls.Find("txtDataHubHosts", true)[0].Text; ((NumericUpDown)f.Controls.Find("nudTimeout", true)[0]).Value = 45; }, Apply);
                // The field holds the server address without its trailing slash.
                Assert.Equal(_addin.Server.Address.TrimEnd('/'), shown);
                Assert.Equal(45, (int)JObject.Parse(File.ReadAllText(file))["appSettings"]["TimeoutSeconds"]);
                // The new timeout is both saved to the file and taken up by the running add-in.
                Assert.Equal(45, RennoTra.EfirContainer.AppSettings.TimeoutSeconds);
            }
            finally
            {
                File.WriteAllText(file, original);
                // Reloads the restored file into the add-in, so later tests see the original
                // timeout.
                RennoTra.EfirContainer.AppSettings = RennoTra.Models.AddinSettings.FromFile(file).appSettings;
            }
        }

        [Fact]
        public void SupportRequestSendsTheRequestWithTheLogs()
        {
            _addin.GrantPrivilege("POST /BridaZo/support");
            // The posts count before the command, so only the request sent here is examined.
            var sent = _addin.Server.SupportPosts.Count;

            _addin.RunCommand("SupportRequest");
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<SupportRequestForm>().Last());
            // A request with no subject is not sent.
            _addin.OnExcelThread(() => Field(form, "_txtDescription").Text = "Функция не считает");
            // Matches the OK button whether its text is written in Latin or Cyrillic letters.
            _addin.OnExcelThread(() => Commands.Commands.All(form).OfType<Button>().First(b => b.Text.Trim() == "OK" || b.Text.Trim() == "ОК").PerformClick());
            Assert.Equal("Обращение в техническую поддержку: Не указана тема обращения", Message());

            // Adds the title and submits again, this time with both fields filled.
            _addin.SubmitForm<SupportRequestForm>(f => Field(f, "_txtTitle").Text = "Ошибка расчета");

            Assert.Matches("^Информация: Заявка зарегистрирована под номером SUP-\\d+$", Message());
            var request = JObject.Parse(_addin.Server.SupportPosts.Skip(sent).Single());
            // The body property is found case-insensitively, so either JSON casing passes.
            Assert.Equal("Функция не считает", (string)request.Properties().First(p => p.Name.Equals("Body", StringComparison.OrdinalIgnoreCase)).Value);
            // The logs are attached to the request as logs.zip.
            Assert.Contains("logs.zip", request.ToString());
        }

        [Fact]
        public void HelpOpensTheDocumentationOfTheSettings()
        {
            // The cast gives write access to DocumentationBaseUrl, which the finally block
            // restores.
            var settings = (RennoTra.Models.AppSettings)RennoTra.EfirContainer.AppSettings;
            var address = settings.DocumentationBaseUrl;
            // Under Mono the address is run as a program (see Opened), so it must name a file, not end in '/'.
            settings.DocumentationBaseUrl = address + "index.html";
            try
            {
                Assert.Equal("https://docs.example/addin/index.html", Opened(settings.DocumentationBaseUrl, () => _addin.RunCommand("Help")));
            }
            finally
            {
                settings.DocumentationBaseUrl = address;
            }
        }

        /// <summary>
        /// Runs a job that opens an address with Process.Start and gives the address opened. Mono 6.8 first runs the address
        /// itself as a program (looked up on PATH); when that fails it finds xdg-open but never runs it (its shell execute
        /// keeps the first failure: "Cannot find the specified file"). So a script at the address's place in a folder of
        /// the test, put first on PATH, is the opener, and records the path it was started by.
        /// </summary>
        internal static string Opened(string address, Action run)
        {
            // A unique temp folder, so parallel runs and leftovers do not clash.
            var folder = Path.Combine(Path.GetTempPath(), "opener-" + Guid.NewGuid().ToString("N"));
            // Path.Combine keeps the address's slashes, so the script sits in nested folders named
            // after the address's parts, and the next lines create them.
            var script = Path.Combine(folder, address);
            var log = Path.Combine(folder, "opened.txt");
            Directory.CreateDirectory(Path.GetDirectoryName(script));
            // When started, the script writes $0, the path it was run by, followed by a newline
            // into the log.
            File.WriteAllText(script, $"#!/bin/sh\necho \"$0\" > '{log}'\n");
            // The script must be executable to be run from PATH.
            Process.Start(new ProcessStartInfo("chmod", $"+x \"{script}\"") { UseShellExecute = false }).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Prepends the folder with ':', so the script is found before any other program of
            // that name.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            try
            {
                run();
                // Waits up to 10 seconds for the log to end in a newline, meaning the script has
                // finished writing.
                Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"), 10000));
                // Removes the folder and its separator from $0, which leaves the address that was
                // opened.
                return File.ReadAllText(log).Trim().Substring(folder.Length + 1);
            }
            finally
            {
                // Restores PATH and deletes the folder even when the run or the wait fails.
                Environment.SetEnvironmentVariable("PATH", path);
                Directory.Delete(folder, true);
            }
        }

        private static Button Apply(Form form) => (Button)form.Controls.Find("btnOK", true)[0];

        /// <summary>
        /// Reads a private instance field of the form by reflection, for controls that Find cannot
        /// reach by their name.
        /// </summary>
        private static Control Field(Form form, string name) => (Control)form.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);

        private string Message()
        {
            // Waits until at least one message has arrived, then drains the queue and returns the
            // last one, so older messages do not carry over into the next check.
            Assert.True(_addin.WaitUntil(() => !_addin.Messages.IsEmpty, 20));
            string message = null;
            while (_addin.Messages.TryDequeue(out var m))
                message = m;
            return message;
        }
    }
}
