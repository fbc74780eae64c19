using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DataHubStandIn;
using RennoTra.Forms;
using RennoTra.Tests.Functions;
using Xunit;

namespace RennoTra.Tests.Help
{
    /// <summary>EfirRibbon's own buttons, the cell context menu's entries (ExcelCommands) and the connection settings screen.</summary>
    [Collection(AddinFixture.Collection)]
    public class RibbonTests
    {
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with an empty
        /// "Moex/derivatives-uderlying-assets" record set written before any command runs.
        /// </summary>
        public RibbonTests(AddinFixture addin)
        {
            _addin = addin;
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
        }

        /// <summary>
        /// Waits for at least one message, then returns only the newest one and empties the queue,
        /// so older messages cannot satisfy a later test's assertion.
        /// </summary>
        private string Message()
        {
            Assert.True(_addin.WaitUntil(() => !_addin.Messages.IsEmpty, 20));
            string message = null;
            while (_addin.Messages.TryDequeue(out var m))
                message = m;
            return message;
        }

        /// <summary>
        /// A null case runs the ribbon command and any other case picks the named context menu
        /// entry; both must give the same clipboard text.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Копировать как строку")]
        public void CopyAsStringCopiesTheSelectedValuesOnceEach(string contextMenu)
        {
            _addin.NewSheet();
            // Four cells give three codes: "ru0001" counts as "RU0001" and " RU0003 " as "RU0003",
            // so the expected text holds each code once.
            var range = _addin.Column("B2", "RU0001", "ru0001", "RU0002", " RU0003 ");
            _addin.OnExcelThread(() => range.Select());

            if (contextMenu == null)
                _addin.RunCommand("CopyAsString");
            else
                _addin.OnExcelThread(() => _addin.Host.ContextMenu("B2:B5", contextMenu));

            Assert.Equal("RU0001,RU0002,RU0003", _addin.OnExcelThread(Clipboard.GetText));
        }

        [Theory]
        [InlineData("RefreshCurrent")]
        [InlineData("RefreshAll")]
        [InlineData("Обновить")]
        public void RefreshWritesTheTableAgainWithCurrentData(string button)
        {
            // Builds a Subscriptions table at C2 without its settings form. The privilege line is
            // made from the button's name and is granted only after the table exists.
            var sheet = Commands.Commands.Run<Form>(_addin, "Subscriptions", null, "C2", form: false);
            var privilege = "POST /Refresh/" + button.GetHashCode().ToString("X");
            // The line is absent before the grant, so finding it later proves the table was
            // written again with current data.
            Assert.DoesNotContain(privilege, sheet.Values);
            _addin.GrantPrivilege(privilege);

            if (button == "Обновить")
                _addin.OnExcelThread(() => _addin.Host.ContextMenu("A2", button));
            else
                _addin.RunCommand(button);

            // Refresh runs in the background, so the test polls the sheet and dumps it if the line
            // never shows up.
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().Values.Contains(privilege)), Commands.Commands.Dump(_addin.Sheet()));
        }

        [Fact]
        public void DataPropertiesOpensTheTableSettingsAndWritesTheTableAgain()
        {
            _addin.GrantPrivilege("POST /Info/Holidays");
            _addin.WriteRecords("Dictionary/Countries", false, new { country_id = 262, shortname_rus = "Россия" }, new { country_id = 643, shortname_rus = "Россия" });
            _addin.WriteRecords("Info/Holidays", false, new { event_date = "2024-01-01T00:00:00", fullname_rus = "Новый год" });
            // The first run builds a holiday table at B2 for 2024, which holds one holiday.
            Commands.Commands.Run<HolidaySettingsForm>(_addin, "HolidayCalendar", f =>
            {
                Commands.Commands.All(f.Controls.Find("YearAddress", true)[0]).OfType<TextBox>().First().Text = "2024";
                Commands.Commands.Fields(_addin, f);
            }, "B2");
            _addin.WriteRecords("Info/Holidays", false,
                new { event_date = "2024-01-01T00:00:00", fullname_rus = "Новый год" }, new { event_date = "2024-05-09T00:00:00", fullname_rus = "День Победы" });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "MemoryCache");

            _addin.RunCommand("DataProperties");
            string year = null;
            // The year is read as the reopened form shows it before the form is submitted; "2024"
            // proves the table's saved settings were loaded.
            _addin.SubmitForm<HolidaySettingsForm>(f => year = Commands.Commands.All(f.Controls.Find("YearAddress", true)[0]).OfType<TextBox>().First().Text);

            Assert.Equal("2024", year);
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().Values.Contains("День Победы")), Commands.Commands.Dump(_addin.Sheet()));
        }

        [Fact]
        public void CopyCompaniesCopiesTheIdsOfTheSelectedRows()
        {
            var groups = new[] { new { Id = 1, ShortNameRus = "Группа", Classificators = new[] { new { Id = 10, ShortNameRus = "Классификатор", FullNameRus = "Классификатор" } } } };
            _addin.WriteRecords("Info/ClassificationCodes", true, new { usage = 1, Groups = groups }, new { usage = 2, Groups = groups });
            // Companies are written with the higher id first. The clipboard check below expects
            // 920011 before 920012, which follows the order of rows A2:A3 in the table.
            _addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 920012, inn = "7700920023", shortname_rus = "Второй" }, new { fininstid = 920011, inn = "7700920015", shortname_rus = "Первый" });
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand("Companies");
            _addin.SubmitForm<GenericFieldsFormNonModal>(f => _addin.Host.WaitUntil(() => Commands.Commands.All(f.Controls.Find("listSelected", true)[0]).OfType<ListBox>().Any(l => l.Items.Count > 0), TimeSpan.FromSeconds(20)));
            // The id may land in the cell as a number or as text, so the test accepts either.
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().Values.Contains(920012.0) || _addin.Sheet().Values.Contains("920012")), Commands.Commands.Dump(_addin.Sheet()));

            // Waits until the Companies command has finished, read through the add-in's static
            // HasRunningCommands, before the copy commands run against its table.
            Assert.True(_addin.WaitUntil(() => !(bool)_addin.Host.AddinAssembly.GetType("RennoTra.EfirCommandMenu", true).GetProperty("HasRunningCommands").GetValue(null)));
            // Outside the table's rows nothing is copied.
            _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Range("A10").Select());
            _addin.RunCommand("CopyCompanies");
            // A10 lies outside the table's rows, so CopyCompanies gives a warning instead of
            // copying.
            Assert.Equal("Предупреждение: Выделите строки таблицы \"Эмитенты и организации\"", Message());

            _addin.OnExcelThread(() => _addin.Host.ActiveSheet.Range("A2:A3").Select());
            _addin.RunCommand("CopyCompanies");
            // Carriage returns are stripped so the two ids compare line by line whatever line
            // ending the clipboard uses.
            Assert.Equal("920011\n920012", _addin.OnExcelThread(Clipboard.GetText).Replace("\r", ""));
        }

        [Fact]
        public void TransitToBridazoOpensThePageOfTheSelectedInstrumentWithTheToken()
        {
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false, new { fintoolid = 9401, isincode = "RU000A0TRN01", fintooltype = "Облигация", nickname = "Transit" });
            // The token is escaped as it appears in the query string of the opened address.
            var token = Uri.EscapeDataString(RennoTra.EfirAddin.Session.GetValidTokenAsync().Result);
            _addin.NewSheet();

            // The code is upper-cased before it is looked up; an unknown code opens the portal's start page.
            foreach (var (code, page) in new[] { ("ru000a0trn01", "bonds/9401"), ("UNKNOWN1", "") })
            {
                var range = _addin.Column("B2", code);
                _addin.OnExcelThread(() => range.Select());
                // For "ru000a0trn01" this gives ".../bonds/9401?token=…"; for "UNKNOWN1" the page
                // is empty, giving ".../?token=…".
                var address = $"https://portal.example/{page}?token={token}";
                Assert.Equal(address, HelpCommandsTests.Opened(address, () => _addin.RunCommand("TransitToBridazo")));
            }
        }

        [Fact]
        public void TableButtonsAreDisabledOnASheetWithoutATable()
        {
            _addin.NewSheet();
            // Each of the five table buttons is expected to throw InvalidOperationException on a
            // sheet with no table.
            foreach (var button in new[] { "RefreshCurrent", "RefreshAll", "DataProperties", "CopyInstruments", "CopyCompanies" })
                Assert.Throws<InvalidOperationException>(() => _addin.RunCommand(button));
        }

        [Theory]
        [InlineData("Календарь облигаций")]
        [InlineData("Календарь акций")]
        public void ContextMenuOpensTheCalendarSettings(string caption)
        {
            _addin.NewSheet();
            _addin.OnExcelThread(() => _addin.Host.ContextMenu("A1", caption));
            // Takes the last visible settings form and closes it, so it is not found again by a
            // later test.
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<CalendarsSettingsForm>().LastOrDefault(f => f.Visible));
            Assert.NotNull(form);
            _addin.OnExcelThread(form.Close);
        }

        [Fact]
        public void ConnectionSettingsSaveTheHostTheAddinThenUses()
        {
            // Trailing slashes are trimmed because the hosts are compared as the settings screen
            // shows them.
            var first = _addin.Server.Address.TrimEnd('/');
            var config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rennotra-462.xml");
            using (var second = DataHubServer.Start(0, Path.Combine(Path.GetTempPath(), "DataHub-" + Guid.NewGuid().ToString("N"))))
            {
                try
                {
                    // The screen shows the host of the settings, then saves the one typed.
                    Assert.Equal(first, Connect(second.Address.TrimEnd('/')));
                    // The settings file is written asynchronously, so the test polls it for up to
                    // 5000 ms for the new host.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => File.ReadAllText(config).Contains(second.Address.TrimEnd('/')), 5000), File.ReadAllText(config));
                    _addin.RunCommand("CheckConnection");
                    Assert.Equal("Информация: Сервер DataHub доступен.", Message());
                    // The CHF rate exists only on the second server, so a result of 65.5 proves
                    // the add-in now calls the new host.
                    second.WriteRecords("Archive/CurrencyRate", new object[] { new { from = "CHF", to = "RUB", date = "2019-02-11", rate = 65.5 } }, true);
                    _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
                    Assert.Equal(65.5, _addin.Call("EfirCurrencyRate", "CHF", "RUB", new DateTime(2019, 2, 11)));
                }
                finally
                {
                    // Putting the first host back in finally keeps later tests on the fixture's
                    // server even if an assertion above fails.
                    Connect(first);
                }
                Directory.Delete(second.DataFolder, true);
            }
        }

        /// <summary>A host typed and tested under "Advanced…", then cancelled, is not kept: the screen opened again shows the host the settings had.</summary>
        [Fact]
        public void ConnectionSettingsCancelledAfterATestKeepTheirHost()
        {
            var first = _addin.Server.Address.TrimEnd('/');
            // Opens the settings as the ribbon does, types an unreachable host under "Advanced…",
            // tests it and then cancels both screens.
            _addin.OnExcelThread(() => _addin.Host.Callback("OnSettingsPressed", new ExcelHost.RibbonControl("Settings", null, _addin.Host.Excel.ActiveWindow)));
            var view = _addin.OnExcelThread(() => Application.OpenForms.OfType<EditUserView>().Last(f => f.Visible));
            _addin.OnExcelThread(() => ((Button)view.Controls.Find("btnAdvanced", true)[0]).PerformClick());
            _addin.SubmitForm<ConnectionDetailsView>(f =>
            {
                f.Controls.Find("txtOnlineServer", true)[0].Text = "http://127.0.0.1:9";
                ((Button)f.Controls.Find("btnTest", true)[0]).PerformClick();
            }, f => (Button)f.Controls.Find("btnCancel", true)[0]);
            _addin.SubmitForm<EditUserView>(null, f => (Button)f.Controls.Find("btnCancel", true)[0]);
            // An empty action on the Excel thread waits for the work the add-in queued there after
            // the screens closed, as Connect does.
            _addin.OnExcelThread(() => { });
            Assert.StartsWith("Проверка соединения: Соединение не было установлено", Message());

            // Connect returns the host it saw before typing, which must still be the first host;
            // it also saves that host again.
            Assert.Equal(first, Connect(first));
        }

        /// <summary>Opens the connection settings from the ribbon, sets the host under "Advanced…" and confirms the login; the host shown before.</summary>
        private string Connect(string host)
        {
            // Stays empty if the details screen's callback never runs.
            var shown = "";
            // The button's callback, as Office calls it.
            _addin.OnExcelThread(() => _addin.Host.Callback("OnSettingsPressed", new ExcelHost.RibbonControl("Settings", null, _addin.Host.Excel.ActiveWindow)));
            var view = _addin.OnExcelThread(() => Application.OpenForms.OfType<EditUserView>().Last(f => f.Visible));
            _addin.OnExcelThread(() => ((Button)view.Controls.Find("btnAdvanced", true)[0]).PerformClick());
            // The old host is read before the new one is typed over it.
            _addin.SubmitForm<ConnectionDetailsView>(f => { shown = f.Controls.Find("txtOnlineServer", true)[0].Text; f.Controls.Find("txtOnlineServer", true)[0].Text = host; }, f => (Button)f.Controls.Find("btnOK", true)[0]);
            // Typing a user name lets the login screen be confirmed with OK.
            _addin.SubmitForm<EditUserView>(f => f.Controls.Find("txtUser", true)[0].Text = "user", f => (Button)f.Controls.Find("btnOK", true)[0]);
            // The add-in goes on with the settings once the screen is closed.
            _addin.OnExcelThread(() => { });
            return shown;
        }
    }
}
