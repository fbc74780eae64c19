/*
 * Runs the add-in's unloading and rating menu commands against records that the shared fixture
 * serves for DataHub endpoints, and checks the worksheet each command writes. Start, Companies and
 * Bonds seed the endpoint records and clear the matching add-in cache, so the next lookup reads
 * them. Run opens a command's settings form, lets a test fill it, and returns the finished sheet
 * as an address-to-value map. Column turns one column of that map into a pipe-joined string for
 * comparison. Tests share one fixture through the collection, so each test seeds its own records
 * and clears the caches first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>The ribbon's unloadings commands (Commands/UnloadingsHandler), run from their menu entries with data from the DataHub stand-in.</summary>
    [Collection(AddinFixture.Collection)]
    public class UnloadingsCommandsTests
    {
        /// <summary>
        /// Shared by every test in the collection, so its caches and records outlive a single test.
        /// </summary>
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit builds a new instance for each test, so Start runs before every test and resets
        /// the memory cache and privileges.
        /// </summary>
        public UnloadingsCommandsTests(AddinFixture addin)
        {
            _addin = addin;
            Start(addin);
        }

        /// <summary>What the commands of the unloadings and ratings menus need: the caches' start and the privileges of their DataHub methods.</summary>
        internal static void Start(AddinFixture addin)
        {
            // Writes no records, so this endpoint answers empty for every test here.
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // The add-in keeps the DataHub's answers in memory; other tests' records are not these.
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            // Each command here fails unless its endpoint's privilege has been granted first;
            // tests that call further endpoints grant those themselves.
            addin.GrantPrivilege("POST /Indicator/List", "POST /Indicator/Constituents", "POST /Affiliate/CompanyGroupMembers", "POST /Affiliate/CompanyGroups",
                "POST /Affiliate/CompanyGroupChains", "POST /Bond/Programs", "POST /Dfa/emission-docs", "POST /Info/EmissionDocs", "POST /Emitent/Companies",
                "POST /Archive/History", "POST /Bond/DateOptionsTable", "POST /Info/FintoolListing", "POST /Info/Instruments",
                "POST /Emitent/Multipliers", "POST /Emitent/MultipliersTradeStatistics");
        }

        /// <summary>Two companies in the companies cache (reloaded), found by their INN 7700000016 and 7700000023.</summary>
        internal static void Companies(AddinFixture addin)
        {
            // fininstid 101 and 102 are the keys that the bonds, groups and organizer records
            // below point to.
            addin.WriteRecords("BridaZo/CompanyCache", false,
                new { fininstid = 101, inn = "7700000016", shortname_rus = "Альфа", ogrn = "1027700000011" },
                new { fininstid = 102, inn = "7700000023", shortname_rus = "Бета", ogrn = "1027700000022" });
            // Without this reload the cache could still hold companies that an earlier test wrote.
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", "CompaniesCache");
        }

        /// <summary>Two bonds in the instruments cache (reloaded): 501 (RU000A0JS3W6) and 502 (RU000A0JTK38).</summary>
        internal static void Bonds(AddinFixture addin)
        {
            // Each bond's fininstid ties it to one of the two companies from Companies, and the
            // status strings let later tests check ordering by status.
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 501, isincode = "RU000A0JS3W6", nickname = "ОФЗ 26207", status = "В обращении", securitytype = "Облигация", fininstid = 101 },
                new { fintoolid = 502, isincode = "RU000A0JTK38", nickname = "ОФЗ 26212", status = "Погашен", securitytype = "Облигация", fininstid = 102 });
            // Reloads the instruments cache so lookups by ISIN or fintoolid see these two bonds.
            addin.CallCom("RennoTra.AddinSystem", "ClearCache", "FintoolCache");
        }

        /// <summary>The values under a header of the written table, top down to the sheet's last row, as Excel shows them.</summary>
        internal static string Column(Dictionary<string, object> sheet, string header)
        {
            // The header cell is the first cell whose value equals the header. If none matches,
            // the exception message lists the whole sheet.
            var cell = sheet.FirstOrDefault(c => Equals(c.Value, header)).Key ?? throw new ArgumentException(header + " is not among:\n" + Commands.Dump(sheet));
            // Keeps the leading letters of the address, e.g. "AB" from "AB2".
            var column = new string(cell.TakeWhile(char.IsLetter).ToArray());
            // The lowest row of the whole sheet, not just of this column, so trailing blanks in
            // the column still count.
            var last = sheet.Keys.Max(k => int.Parse(new string(k.SkipWhile(char.IsLetter).ToArray())));
            // With the header in B2 and the sheet ending at row 4, this is Range(3, 4 - 2), which
            // gives rows 3 and 4. A missing cell becomes "", so blanks keep their place, as in
            // "7700000016|".
            return string.Join("|", Enumerable.Range(int.Parse(cell.Substring(column.Length)) + 1, last - int.Parse(cell.Substring(column.Length)))
                .Select(r => sheet.TryGetValue(column + r, out var v) ? Host.Format(v) : ""));
        }

        /// <summary>Clicks a button of a form by its name.</summary>
        internal static void Click(Control form, string button) => ((Button)form.Controls.Find(button, true).Single()).PerformClick();

        /// <summary>
        /// Tests pass the cell in the output's last row. For example, A3 stands for a header in row
        /// 1 and two data rows.
        /// </summary>
        private Dictionary<string, object> Run<TForm>(string command, Action<TForm> fill, string lastCell) where TForm : Form
            => Commands.Run(_addin, command, fill, lastCell);

        [Fact]
        public void IndicatorListWritesTheCachedIndexesAndRefreshReloadsThem()
        {
            // The records are written out of fintoolid order, so the asserts below also check the
            // order the sheet uses.
            _addin.WriteRecords("Indicator/List", false,
                new { fintoolid = 11, nickname = "RGBI", isincode = "RU000A0JQ6T7", status = "T" },
                new { fintoolid = 10, nickname = "IMOEX", isincode = "RU000A0JP7K5", status = "T" });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "IndexesCache");

            // A null fill leaves the settings form as it opens.
            var sheet = Run<UniversalNonmodalForm>("IndicatorList", null, "A3");

            Assert.Equal("RU000A0JP7K5|RU000A0JQ6T7", Column(sheet, "isincode"));
            Assert.Equal("10|11", Column(sheet, "fintoolid"));
            // The rows are written as one Excel table, not as loose cells.
            Assert.Equal(1, _addin.OnExcelThread(() => _addin.Host.ActiveSheet.ListObjects.Count));

            // One record now replaces the two. The cache is cleared so that refreshing the sheet
            // has to fetch it again.
            _addin.WriteRecords("Indicator/List", false, new { fintoolid = 12, nickname = "MCFTR", isincode = "RU000A0JUSU6", status = "T" });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "IndexesCache");
            _addin.RunCommand("RefreshCurrent");
            // Waits until row 2 holds the new record's status T and row 3 is gone, which means the
            // refresh rewrote the table with one row.
            _addin.WaitUntil(() => Equals(_addin.Sheet().GetValueOrDefault("A2"), "T") && !_addin.Sheet().ContainsKey("A3"));

            Assert.Equal("RU000A0JUSU6", Column(_addin.Sheet(), "isincode"));
        }

        [Fact]
        public void IndicatorConstituentsListsTheConstituentsOfActiveIndexes()
        {
            // The constituents name their instruments through the bonds cache: 501 and 502 resolve
            // to the nicknames checked below.
            Bonds(_addin);
            _addin.WriteRecords("Indicator/List", false,
                new { fintoolid = 10, nickname = "IMOEX", isincode = "RU000A0JP7K5", enickname = "IMOEX", status = "T" },
                new { fintoolid = 11, nickname = "RGBI", isincode = "RU000A0JQ6T7", enickname = "RGBI", status = "T" },
                new { fintoolid = 13, nickname = "OLD", isincode = "RU000A0OLD01", enickname = "OLD", status = "F" });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "IndexesCache");
            _addin.WriteRecords("Indicator/Constituents", false,
                new { index_fintoolid = 10, fintoolid = 502, weight = 0.4 }, new { index_fintoolid = 10, fintoolid = 501, weight = 0.6 },
                new { index_fintoolid = 11, fintoolid = 501, weight = 1.0 }, new { index_fintoolid = 13, fintoolid = 502, weight = 1.0 });

            // Trace: IMOEX gives 501 (0.6) and then 502 (0.4), RGBI gives 501 (1.0), and OLD has
            // status F. That makes three rows, so the last cell is A4.
            var sheet = Run<ObjectsPeriodFieldsSettingsForm>("IndicatorConstituents", f => Commands.Codes(_addin, f, "IMOEX", "RGBI", "OLD"), "A4");

            // By index, the heaviest first; the inactive index OLD is left out.
            Assert.Equal("IMOEX|IMOEX|RGBI", Column(sheet, "Наименование индекса"));
            Assert.Equal("ОФЗ 26207|ОФЗ 26212|ОФЗ 26207", Column(sheet, "Наименование инструмента"));
        }

        [Fact]
        public void BondProgramsWritesEveryProgramAndRefreshReloadsThem()
        {
            // This command reads no cache, so the rows come straight from the endpoint.
            _addin.WriteRecords("Bond/Programs", false, new { id = 7 }, new { id = 8 });

            var sheet = Run<GenericFieldsFormNonModal>("BondPrograms", null, "A3");
            Assert.Equal("7|8", Column(sheet, "id"));

            _addin.WriteRecords("Bond/Programs", false, new { id = 9 });
            // Programs are kept in the memory cache, which must be cleared before the refresh can
            // see record 9.
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "Memory");
            _addin.RunCommand("RefreshCurrent");
            // The sheet shows the command's awaiting message in A2 until the programs are written.
            _addin.WaitUntil(() => !_addin.Sheet().ContainsKey("A3") && !_addin.Sheet().Values.OfType<string>().Any(v => v.StartsWith("Ожидается")));

            // Record 9 alone remains, so records 7 and 8 were removed rather than appended to.
            Assert.Equal("9", Column(_addin.Sheet(), "id"));
        }

        [Fact]
        public void EmitentCompaniesWritesTheCompanies()
        {
            _addin.WriteRecords("Emitent/Companies", false, new { fininstid = 101, inn = "7700000016", shortname_rus = "Альфа" }, new { fininstid = 102, inn = "7700000023", shortname_rus = "Бета" });

            // btnAddAll is clicked before the form is submitted.
            var sheet = Run<GenericFieldsFormNonModal>("EmitentCompanies", f => Click(f, "btnAddAll"), "A3");

            Assert.Equal("Альфа|Бета", Column(sheet, "shortname_rus"));
        }

        [Theory]
        [InlineData("CompanyGroupsByInclusionsFieldsCommand", "head_inn")]
        [InlineData("CompanyGroupsMembersFieldsCommand", "member_ishead")]
        public void FieldsCommandsListTheirFieldsOnANewSheet(string command, string field)
        {
            // Each fields command lists fields rather than data. The check is only that the named
            // field appears somewhere on the new sheet.
            var sheet = Run<GenericFieldsFormEx>(command, f => Click(f, "btnAddAll"), "A3");

            Assert.Contains(field, sheet.Values);
        }

        /// <summary>
        /// Seeds two groups. Group 1 has head Альфа and a member Гамма, who is not in the companies
        /// cache. Group 2 is Бета alone and carries the later update date.
        /// </summary>
        private void Groups()
        {
            Companies(_addin);
            // Maps each requested INN to its group. memberInns carries the INN the record answers
            // to.
            _addin.WriteRecords("Affiliate/CompanyGroupMembers", false,
                new { group_id = 1, member_inn = "7700000016", member_fininstid = 101, member_ishead = true, group_short_name = "Группа А", memberInns = "7700000016" },
                new { group_id = 2, member_inn = "7700000023", member_fininstid = 102, member_ishead = true, group_short_name = "Группа Б", memberInns = "7700000023" });
            // Гамма is written before the head Альфа, so the expected order comes from the
            // command, not from the records.
            _addin.WriteRecords("Affiliate/CompanyGroups", false,
                new { group_id = 1, groupIds = 1, member_inn = "7700000030", member_fininstid = 103, member_short_name = "Гамма", member_ishead = false, group_update_date = "2024-01-10T00:00:00" },
                new { group_id = 1, groupIds = 1, member_inn = "7700000016", member_fininstid = 101, member_short_name = "Альфа", member_ishead = true, group_update_date = "2024-01-10T00:00:00" },
                new { group_id = 2, groupIds = 2, member_inn = "7700000023", member_fininstid = 102, member_short_name = "Бета", member_ishead = true, group_update_date = "2024-01-11T00:00:00" });
        }

        [Fact]
        public void AffiliatedCompaniesListsTheMembersOfTheCompaniesGroups()
        {
            Groups();

            // Three member rows follow the header, so the last cell is J4.
            var sheet = Run<CompanyGroupsSettingsForm>("AffiliatedCompanies", f => Commands.Codes(_addin, f, "7700000016", "7700000023"), "J4");

            // The newest group first, its head before the other members.
            Assert.Equal("Бета|Альфа|Гамма", Column(sheet, "member_short_name"));
            Assert.Equal("Группа Б|Группа А|Группа А", Column(sheet, "group_short_name"));
            // Гамма's row shows Альфа's INN, which is the code that was asked for, because it is
            // reached through Альфа's group.
            Assert.Equal("7700000023|7700000016|7700000016", Column(sheet, "Запрошенный код"));
        }

        [Fact]
        public void CompaniesGroupsListsTheGroupsOfTheCompaniesWithTheirHeads()
        {
            Groups();

            // Each company gives one row, so two rows follow the header and the last cell is J3.
            var sheet = Run<CompanyGroupsSettingsForm>("CompaniesGroups", f => Commands.Codes(_addin, f, "7700000016", "7700000023"), "J3");

            // One row a company, its group's head from the group's members.
            Assert.Equal("Группа А|Группа Б", Column(sheet, "group_short_name"));
            // Each head's INN comes from the member records flagged member_ishead.
            Assert.Equal("7700000016|7700000023", Column(sheet, "ИНН головной компании"));
        }

        [Fact]
        public void CompanyGroupChainsListsTheChainLinksOfTheCompanies()
        {
            Companies(_addin);
            // Group 1 carries one chain link. Group 2 has none. Group 3 has minSharePart 20, which
            // differs from the 50 typed below.
            _addin.WriteRecords("Affiliate/CompanyGroupChains", false,
                new { group_id = 1, group_shortname = "Группа А", member_inn = "7700000016", memberInns = "7700000016", group_update_date = "2024-01-10T00:00:00",
                      chain_links = new[] { new { parent_inn = "7700000016", parent_fininstid = 101, parent_ishead = true, child_inn = "7700000030", child_fininstid = 103, chainlink_num = 1 } } },
                new { group_id = 2, group_shortname = "Группа Б", member_inn = "7700000023", memberInns = "7700000023", group_update_date = "2024-01-11T00:00:00" },
                new { group_id = 3, group_shortname = "Группа В", member_inn = "7700000023", memberInns = "7700000023", minSharePart = 20 });

            // The minimal share typed (by default 20) goes to the request.
            var sheet = Run<CompanyGroupChainsSettingsForm>("CompanyGroupChains", f =>
            {
                Commands.Codes(_addin, f, "7700000016", "7700000023");
                // Commands.All is given the control named MinSharePart, and its first TextBox gets
                // 50.
                Commands.All(f.Controls.Find("MinSharePart", true)[0]).OfType<TextBox>().First().Text = "50";
            }, "H3");

            Assert.Equal("Группа А|Группа Б", Column(sheet, "Название группы"));
            // Group 2 has no chain links, so its parent_inn cell is empty. Group 3 gives no row at
            // all.
            Assert.Equal("7700000016|", Column(sheet, "parent_inn"));
        }

        [Fact]
        public void CorpInvestClassLoadsTheClassesOfTheCompaniesCodesTabAndMarksAnUnknownCode()
        {
            Companies(_addin);
            // fininstIds pairs each record with the company id it answers.
            _addin.WriteRecords("Risk/CorpInvestClass", false, new { fininstid = 101, fininstIds = 101 }, new { fininstid = 102, fininstIds = 102 });

            // The third INN is not in the companies cache, so it is still written on a row of its
            // own, with only an error.
            var sheet = Run<UniversalNonmodalForm>("CorpInvestClass", f => Commands.Codes(_addin, f, "7700000016", "7700000023", "7700000048"), "C4");

            Assert.Equal("101|102|", Column(sheet, "fininstid"));
            // Only the unknown code's row fills the error column; the found companies leave it
            // blank.
            Assert.Equal("||Не найден в категории \"Компании\"", Column(sheet, "Ошибка при запросе кода"));
        }

        [Theory]
        [InlineData("EmissionDocs", false, "Эмиссионные документы: Не выбран ни один инструмент")]
        [InlineData("Multipliers", false, "Мультипликаторы рейтингов: Не выбрана ни одна компания")]
        [InlineData("EmitentRsbuReport", false, "Отчетность РСБУ: Не выбрана ни одна компания")]
        [InlineData("MultipliersTradeStat", true, "Торговая статистика мультипликаторов рейтинга: Задан некорректный промежуток времени")]
        public void SettingsFormsRefuseNoCodesOrAReversedPeriodWithTheirMessage(string command, bool reversedPeriod, string message)
        {
            // Seeds the lookups that the four settings forms load when they open.
            Companies(_addin);
            _addin.WriteRecords("Emitent/MultipliersList", false, new { id = 1, code = "PE", shortname = "P/E" });
            _addin.WriteRecords("custom-reports/rsbu-report-list", false);
            // Drains messages left by earlier tests, so the assert compares this run's messages
            // only.
            while (_addin.Messages.TryDequeue(out _)) { }
            // A fresh workbook, so an empty A2 afterwards shows the command wrote nothing.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());

            _addin.RunCommand(command);
            // Three cases submit with nothing picked. The reversed case picks a company but sets
            // the period from a later start to an earlier end.
            var form = _addin.SubmitForm<Form>(f =>
            {
                if (reversedPeriod)
                {
                    Commands.Codes(_addin, f, "7700000016");
                    Commands.Period(f, new DateTime(2024, 2, 1), new DateTime(2024, 1, 1));
                }
            });
            // The 5 is passed to WaitUntil together with the condition of one message queued.
            _addin.WaitUntil(() => _addin.Messages.Count > 0, 5);
            // The refused form stays open and is closed here, on Excel's thread.
            _addin.OnExcelThread(form.Close);

            Assert.Equal(new[] { message }, _addin.Messages);
            // A2 stays empty: no row was written for the refused command.
            Assert.DoesNotContain("A2", _addin.Sheet().Keys);
        }

        [Fact]
        public void BondCovenantInfoAddsTheBondsToTheirCovenantsInStatusOrder()
        {
            Bonds(_addin);
            // Covenants are written for 502 before 501. fintoolId links each covenant to its bond.
            _addin.WriteRecords("Bond/CovenantInfo", false, new { fintoolId = 502, covenant_type_name = "Смена контроля" }, new { fintoolId = 501, covenant_type_name = "Кросс-дефолт" });

            // The codes here are fintoolids, not ISINs, and are typed 502 first.
            var sheet = Run<SelectObjectsForm>("BondCovenantInfo", f => Commands.Codes(_addin, f, "502", "501"), "A3");

            // 501 (В обращении) comes before 502 (Погашен), against the typed order, as the test's
            // name says: by status.
            Assert.Equal("ОФЗ 26207|ОФЗ 26212", Column(sheet, "Краткое наименование"));
            Assert.Equal("В обращении|Погашен", Column(sheet, "Состояние выпуска"));
        }

        [Fact]
        public void EmissionDocsLinksTheDocumentsOfTheBonds()
        {
            Bonds(_addin);
            // The flag is true here, and the documents sit under emissionDocs in one object
            // instead of being passed as separate records.
            _addin.WriteRecords("Info/EmissionDocs", true, new
            {
                emissionDocs = new[] { new { fintoolid = 501, caption = "Проспект", link = "http://docs/1" }, new { fintoolid = 502, caption = "Решение", link = "http://docs/2" } }
            });

            var sheet = Run<EmissionDocsSettingsForm>("EmissionDocs", f => Commands.Codes(_addin, f, "RU000A0JS3W6", "RU000A0JTK38"), "C3");
            // Collects the formulas of column D. The links are checked through formulas, not shown
            // values.
            var links = _addin.OnExcelThread(() => _addin.Host.FilledCells().Where(c => c.Address.StartsWith("D") && c.Formula != null).Select(c => c.Formula).ToList());

            Assert.Equal("RU000A0JS3W6|RU000A0JTK38", Column(sheet, "isincode"));
            Assert.Equal("Проспект|Решение", Column(sheet, "caption"));
            // The last formula of column D is the one that holds the second bond's link.
            Assert.Contains("http://docs/2", links.Last());
        }

        /// <summary>Fields picked, then the other instrument type clicked: the user is asked first, as the switch resets the fields.</summary>
        [Fact]
        public void EmissionDocsAsksBeforeTheInstrumentTypeResetsThePickedFields()
        {
            // Opening the form with the DFA option also calls this endpoint.
            _addin.GrantPrivilege("POST /Dfa/org-roles");
            while (_addin.Messages.TryDequeue(out _)) { }
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            _addin.RunCommand("EmissionDocs");
            // The latest visible instance is taken, since forms from earlier tests may still be
            // listed.
            var form = _addin.OnExcelThread(() => Application.OpenForms.OfType<EmissionDocsSettingsForm>().Last(f => f.Visible));
            try
            {
                // Switches to the second tab, where the field lists are.
                _addin.OnExcelThread(() => ((TabControl)form.Controls.Find("tabControl1", true)[0]).SelectedIndex = 1);
                // Waits for listSelected to hold items before buttons are clicked.
                Assert.True(_addin.WaitUntil(() => Commands.All(form.Controls.Find("listSelected", true)[0]).OfType<ListBox>().First().Items.Count > 0));
                // Runs on Excel's thread because the controls belong to it. The fields are added
                // first, so the type switch has something to reset.
                _addin.OnExcelThread(() =>
                {
                    var add = (Button)form.Controls.Find("btnAddAll", true)[0];
                    add.Focus();
                    add.PerformClick();
                    ((RadioButton)form.Controls.Find("rbDfa", true)[0]).PerformClick();
                });

                // The confirmation is recorded once as one message, heading and text joined by a
                // colon.
                Assert.Equal(new[] { "Подтвердите изменение типа инструментов: Вы действительно хотите изменить тип инструментов? Выбранные поля и роли будут сброшены" }, _addin.Messages);
                // The switch still goes through after the question is asked.
                Assert.True(_addin.OnExcelThread(() => ((RadioButton)form.Controls.Find("rbDfa", true)[0]).Checked));
            }
            finally
            {
                // Closed in finally, so a failed assert does not leave the form open for later
                // tests.
                _addin.OnExcelThread(form.Close);
            }
        }

        private void Organizers()
        {
            Companies(_addin);
            Bonds(_addin);
            // Role 1 sorts before role 2 through sort_order, which decides the row order below.
            _addin.WriteRecords("Info/ListOrgRoles", false, new { id = 1, code = "ORG", shortname_rus = "Организатор", sort_order = 1 }, new { id = 2, code = "UND", shortname_rus = "Андеррайтер", sort_order = 2 });
        }

        [Fact]
        public void CompaniesByInstrumentsListsTheOrganizersOfTheBonds()
        {
            Organizers();
            // Written with 502 (role 2) first. fintoolIds pairs each record with the bond it
            // answers.
            _addin.WriteRecords("Info/OrganizersByFintoolId", false, new { fintoolid = 502, fininstid = 102, id_org_role = 2, fintoolIds = 502 }, new { fintoolid = 501, fininstid = 101, id_org_role = 1, fintoolIds = 501 });

            var sheet = Run<OrganizersByFintoolIdSettingsForm>("CompaniesByInstruments", f => Commands.Codes(_addin, f, "RU000A0JS3W6", "RU000A0JTK38"), "D3");

            // In the order of the roles list.
            Assert.Equal("Альфа|Бета", Column(sheet, "Краткое наименование организации (рус.)"));
            // Альфа (role 1) comes before Бета (role 2), so the order follows the roles list, not
            // the records.
            Assert.Equal("Организатор|Андеррайтер", Column(sheet, "Символьный идентификатор роли"));
        }

        [Fact]
        public void InstrumentsByCompaniesListsTheBondsOfTheCompanies()
        {
            Organizers();
            // fininstIds pairs each record with the company it answers. The form class is the same
            // one used for the reverse lookup.
            _addin.WriteRecords("Info/OrganizersByFininstId", false, new { fintoolid = 501, fininstid = 101, id_org_role = 1, fininstIds = 101 }, new { fintoolid = 502, fininstid = 102, id_org_role = 2, fininstIds = 102 });

            var sheet = Run<OrganizersByFintoolIdSettingsForm>("InstrumentsByCompanies", f => Commands.Codes(_addin, f, "7700000016", "7700000023"), "D3");

            // Company 101 leads to 501 and 102 leads to 502, each named from the bonds cache with
            // its role's name.
            Assert.Equal("ОФЗ 26207|ОФЗ 26212", Column(sheet, "FintoolName"));
            Assert.Equal("Организатор|Андеррайтер", Column(sheet, "RoleName"));
        }
    
        [Fact]
        public void GetMarketActivityReportsTheTradesOfEveryPeriodOnTheSites()
        {
            // Rewrites the instruments cache with type and issue volume; the issue volume fills
            // column C.
            _addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 501, isincode = "RU000A0JS3W6", nickname = "ОФЗ 26207", fintooltype = "Государственная облигация", sumissuevol = 1000 },
                new { fintoolid = 502, isincode = "RU000A0JTK38", nickname = "ОФЗ 26212", fintooltype = "Государственная облигация", sumissuevol = 2000 });
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "FintoolCache");
            // The report reads the instruments' reference data.
            _addin.GrantPrivilege("GET /Info/FintoolReferenceData");
            // Rows are matched by symbol = ISIN and give the outstanding volume and value.
            _addin.WriteRecords("Bond/DateOptionsTable", false, new { symbol = "RU000A0JS3W6", sum_mktval = 5000, sum_mktvol = 50 }, new { symbol = "RU000A0JTK38", sum_mktval = 6000, sum_mktvol = 60 });
            // Links each fintoolid to the issue id that the history records use: 501 to 9501 and
            // 502 to 9502.
            _addin.WriteRecords("Info/FintoolListing", false, new { id = "501", boardid = "TQOB", id_iss = 9501 }, new { id = "502", boardid = "TQOB", id_iss = 9502 });
            _addin.WriteRecords("Info/Instruments", false, new { id = 9501, name = "ОФЗ 26207", isin = "RU000A0JS3W6", visible = "Видимый" }, new { id = 9502, name = "ОФЗ 26212", isin = "RU000A0JTK38", visible = "Видимый" });
            // Three days back keeps both of 9501's trades (3 and 13 days ago) inside the 30-day
            // window.
            var day = DateTime.Today.AddDays(-3);
            // For 9501 this gives 2+1 = 3 trades, 10+5 = 15 volume and 490+1005 = 1495 value. Only
            // one row has avge_prce (100.4), so one day has WAP, and (100.5+98.5)/2 = 99.5 is the
            // average price.
            _addin.WriteRecords("Archive/HistoryOfficial", false,
                new { issId = 9501, time = day, last = 100.5, avge_prce = 100.4, vol_acc = 10, val_acc = 1005, deal_acc = 2, bid = 100, ask = 101 },
                new { issId = 9501, time = day.AddDays(-10), last = 98.5, vol_acc = 5, val_acc = 490, deal_acc = 1, bid = 98, ask = 99 },
                new { issId = 9502, time = day, last = 99.5, avge_prce = 99.4, vol_acc = 20, val_acc = 1990, deal_acc = 3, bid = 99, ask = 100 });

            var sheet = Run<MarketActivitySettingsForm>("GetMarketActivity", f => Commands.Codes(_addin, f, "RU000A0JS3W6", "RU000A0JTK38"), "A5");

            // The report date goes in A1.
            Assert.Equal(DateTime.Today, sheet["A1"]);
            Assert.Equal("Число сделок за 30 дней", sheet["G3"]);
            // ISIN, name, issue volume, (no issue value: column D left empty), outstanding volume and value (from the bond's date
            // options), then the site's 30 days: trades, volume, value, average WAP, days with WAP, last WAP date, average price.
            Assert.Equal($"RU000A0JS3W6|ОФЗ 26207|1000|50|5000|3|15|1495|100.4|1|{day:yyyy-MM-dd}|99.5", Commands.Row(sheet, 4, 12));
            // 9502 has one trade record with 3 deals, volume 20 and value 1990. Only eight values
            // are compared for this row.
            Assert.Equal("RU000A0JTK38|ОФЗ 26212|2000|60|6000|3|20|1990", Commands.Row(sheet, 5, 8));
            // Puts the value 50 in column E, which places it after the empty column D.
            Assert.Equal(50d, sheet["E4"]);
        }
    }
}
