using System;
using System.Linq;
using System.Windows.Forms;
using RennoTra.Forms;
using RennoTra.Tests.Commands;
using Xunit;

namespace RennoTra.Tests.Screens
{
    /// <summary>The settings forms built from the settings' attributes (UniversalNonmodalForm): what is picked or typed reaches the command.</summary>
    [Collection(AddinFixture.Collection)]
    public class SettingsEditorsTests
    {
        private readonly AddinFixture _addin;

        public SettingsEditorsTests(AddinFixture addin)
        {
            _addin = addin;
            addin.GrantPrivilege("POST /Info/ListOrgRoles", "POST /Rating/RatingsHistory", "POST /Archive/MultiHistory");
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            // As the events commands' tests have it.
            addin.WriteRecords("BridaZo/SelectFintoolCache", false,
                new { fintoolid = 9301, isincode = "RU000AUC0008", regcode = "4B02-01-00001-A", fintooltype = "Корпоративная облигация", nickname = "Аукцион 1", country = "Россия" });
        }

        /// <summary>The bond calendar writes the events of the period picked (one editor for it) and of the types typed.</summary>
        [Fact]
        public void CalendarWritesTheEventsOfThePeriodAndTypesGiven()
        {
            _addin.WriteRecords("Info/Holidays", false);
            // The service answers by the event types asked for.
            _addin.WriteRecords("Info/Calendar", true,
                new { eventTypes = "MTY", TimeTableFields = new[] { new { FinToolID = 9301, EventDate = "2024-03-05T00:00:00", EventType = "MTY" } } },
                new { eventTypes = "CPN", TimeTableFields = new[] { "2024-01-20", "2024-03-04", "2024-09-08" }
                    .Select(d => new { FinToolID = 9301, EventDate = d + "T00:00:00", EventType = "CPN" }).ToArray() });

            var sheet = Commands.Commands.Run<CalendarsSettingsForm>(_addin, "ShowBondCalendarSettings", f =>
            {
                Commands.Commands.Codes(_addin, f, "RU000AUC0008");
                Commands.Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 4, 30));
                Type(f, "EventTypesValueAddress", "CPN");
                Commands.Commands.Fields(_addin, f);
            }, "G2");

            Assert.Equal(new[] { "RU000AUC0008|ISINCODE|9301|CPN|2024-03-04", "" }, new[] { 2, 3 }.Select(r => Commands.Commands.Row(sheet, r)));
        }

        /// <summary>Rating actions of the companies given on their tab, in the roles typed: theirs only.</summary>
        [Fact]
        public void RatingActionsWritesTheActionsOfTheCompaniesAndRolesGiven()
        {
            UnloadingsCommandsTests.Companies(_addin);
            _addin.WriteRecords("Info/ListOrgRoles", false, new { id = 47, code = "EMI", shortname_rus = "Эмитент" }, new { id = 8, code = "GUAR", shortname_rus = "Гарант" });
            _addin.WriteRecords("Rating/RatingsHistory", false,
                new { dt = "2024-03-05T00:00:00", fininstid = 101, id_org_role = 47, code_name = "AAA(RU)" },
                new { dt = "2024-03-04T00:00:00", fininstid = 102, id_org_role = 8, code_name = "AA(RU)" },
                new { dt = "2024-03-04T00:00:00", fininstid = 103, id_org_role = 47, code_name = "A(RU)" });

            var sheet = Commands.Commands.Run<RatingActionsSettingsForm>(_addin, "RatingActions", f =>
            {
                Commands.Commands.Period(f, new DateTime(2024, 3, 1), new DateTime(2024, 3, 5));
                Commands.Commands.Cells(_addin, Commands.Commands.All(f).OfType<TabPage>().Single(t => t.Text == "Идентификаторы компаний"), "A", "7700000016", "7700000023");
                Type(f, "RolesValueAddress", "47");
                Commands.Commands.Fields(_addin, f);
            }, "A3");

            Assert.Equal(new[] { "2024-03-05|101|AAA(RU)", "" }, new[] { 3, 4 }.Select(r => Commands.Commands.Row(sheet, r, 4)));
        }

        /// <summary>Multi-instrument history asks for the step and the time order typed.</summary>
        [Fact]
        public void MultiHistoryAsksForTheStepAndTimeOrderTyped()
        {
            Commands.Commands.MarketDataFields(_addin);
            // The service has the history of that step and order only.
            _addin.WriteRecords("Archive/MultiHistory", false,
                new { step = "1H", sort = "D", Id = "RU000AUC0008", IdIss = 9301, History = new[] { new { time = "2024-03-04T09:00:00", fintoolId = 9301 }, new { time = "2024-03-04T10:00:00", fintoolId = 9301 } } });

            var sheet = Commands.Commands.Run<MultiHistorySettingsFormEx>(_addin, "MultiHistory", f =>
            {
                Commands.Commands.Codes(_addin, f, "RU000AUC0008");
                Commands.Commands.Period(f, new DateTime(2024, 3, 4), new DateTime(2024, 3, 4));
                Type(f, "Step", "1H");
                Type(f, "SortTime", "D");
                Commands.Commands.Fields(_addin, f);
            }, "A3");

            Assert.Equal(new object[] { "RU000AUC0008", new DateTime(2024, 3, 4, 10, 0, 0) }, new[] { "B1", "A3" }.Select(c => sheet[c]));
            // The later time first, as typed.
            Assert.Equal(new DateTime(2024, 3, 4, 9, 0, 0), sheet["A4"]);
        }

        /// <summary>Types text into the box of a setting's editor on the general tab.</summary>
        private static void Type(Control form, string setting, string text) => Commands.Commands.All(form.Controls.Find(setting, true)[0]).OfType<TextBox>().First().Text = text;
    }
}
