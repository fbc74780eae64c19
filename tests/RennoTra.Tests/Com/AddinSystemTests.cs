/*
 * Drives the add-in's system commands through CallCom and compares their tables, errors and
 * exceptions with the records written into the fixture just before. Both tests use the one
 * AddinFixture that xUnit shares across AddinFixture.Collection, so written records, cache
 * contents and granted privileges are visible to the other classes in that collection. Each test
 * therefore writes or clears what it reads before calling. The first test covers caches,
 * subscription checks, the component list and telemetry. The second creates a ribbon command and a
 * DataHub command, sets their parameters and executes them.
 */
using System;
using System.Linq;
using RennoTra.Common;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>AddinSystem, the macro's system commands, and the objects it creates.</summary>
    [Collection(AddinFixture.Collection)]
    public class AddinSystemTests
    {
        /// <summary>
        /// Class name passed to CallCom for every system command in this class.
        /// </summary>
        private const string Sys = "RennoTra.AddinSystem";
        private readonly AddinFixture _addin;

        /// <summary>
        /// xUnit injects the collection's single fixture instance rather than a new one per test
        /// class.
        /// </summary>
        public AddinSystemTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void CachesSubscriptionsAndTelemetry()
        {
            Seed(_addin);
            // TestCache returns one row per requested code, in request order: the known Isin1
            // comes back valid with its fintoolid and nickname, and the unknown "XX" comes back as
            // FALSE.
            var found = (ITableResult)_addin.CallCom(Sys, "TestCache", "FintoolCache", new object[] { Isin1, "XX" });
            Assert.Equal(new object[] { Isin1, "TRUE", "7701", "ComBond1" }, found.Rows.Item(0).Values("RequestedCode", "IsValid", "fintoolid", "nickname"));
            Assert.Equal(new object[] { "XX", "FALSE" }, found.Rows.Item(1).Values("RequestedCode", "IsValid"));
            // An unsupported cache name does not throw here: it yields a table whose first error
            // ends with the unsupported-cache-type message.
            Assert.EndsWith("Указан неподдерживаемый тип кэша", ((ITableResult)_addin.CallCom(Sys, "TestCache", "CurrenciesCache", "USD")).Errors.Item(0));

            // ClearCache with a name empties that cache and without a name empties all of them,
            // and GetCacheState reports 0 afterwards. An unknown name throws ArgumentException
            // instead of returning an error table.
            _addin.CallCom(Sys, "ClearCache", "FintoolCache");
            Assert.Equal(0, _addin.CallCom(Sys, "GetCacheState", "FintoolCache"));
            _addin.CallCom(Sys, "ClearCache");
            Assert.Equal(0, _addin.CallCom(Sys, "GetCacheState"));
            Assert.Throws<ArgumentException>(() => _addin.CallCom(Sys, "ClearCache", "Nope"));

            // The function lacks the subscription to one of its two DataHub methods (no other test grants it).
            _addin.GrantPrivilege("POST /Risk/RiskGroup");
            // After this grant only the method still lacking a subscription is reported, under a
            // DhMethod header.
            Assert.Equal("DhMethod\nRisk/InstrumentHasRisk", Text(_addin.CallCom(Sys, "CheckSubscriptions", new object[] { "EfirRiskGroup" })));
            Assert.StartsWith("В списке аргументов содержатся некоррекные названия компонентов: Nope",
                ((ITableResult)_addin.CallCom(Sys, "CheckSubscriptions", new object[] { "Nope" })).Errors.Item(0));
            Assert.Contains("LoadCAKindTypes\tВиды корпоративных действий\tКоманда", Text(_addin.CallCom(Sys, "GetAddinComponents")));

            _addin.CallCom(Sys, "AddTemplateTelemetry", "open", "511", "2.1");
            // Assert.Throws matches the exact type, so the overlong second argument must raise
            // Exception itself, while an empty first argument raises ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => _addin.CallCom(Sys, "AddTemplateTelemetry", ""));
            Assert.Throws<Exception>(() => _addin.CallCom(Sys, "AddTemplateTelemetry", "open", new string('x', 256)));
        }

        [Fact]
        public void RibbonAndDataHubCommands()
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.WriteRecords("Dictionary/Currencies", false,
                new { id = 1, code = "USD", name_rus = "Доллар США", full_name_rus = "Доллар США", iso_number = 840, activity = 1, status = "Д" },
                new { id = 2, code = "EUR", name_rus = "Евро", full_name_rus = "Евро", iso_number = 978, activity = 1, status = "Д" });
            // Clearing CurrenciesCache after the write makes the command read the two currencies
            // written here.
            _addin.ClearCache("CurrenciesCache");
            // The command's output is read back from the active sheet, so a workbook is added on
            // Excel's thread first.
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            var command = _addin.CallCom(Sys, "CreateRibbonCommand", "CurrenciesDictionary");
            _addin.Com(command, "SetParameter", "SelectedFields", new object[] { "code", "iso_number" });
            Assert.Throws<ArgumentException>(() => _addin.Com(command, "SetParameter", "Nope", 1));
            // Execute returns before the sheet is filled, so the test polls for six cells: two
            // headers and two rows of code and iso_number, in the selected order.
            _addin.Com(command, "Execute");
            Assert.True(_addin.WaitUntil(() => _addin.Sheet().Count >= 6));
            Assert.Equal("code iso_number USD 840 EUR 978", string.Join(" ", _addin.Sheet().Values.Take(6).Select(Text)));
            // An unknown ribbon command throws a plain Exception, whereas an unknown DataHub
            // method throws ArgumentException.
            Assert.Throws<Exception>(() => _addin.CallCom(Sys, "CreateRibbonCommand", "Nope"));

            _addin.WriteRecords("Rating/SecurityRatingsHist", false,
                new { isin = Isin1, agency = "Агентство", id_value = "AA" }, new { isin = Isin2, agency = "Агентство", id_value = "BB" });
            var dh = _addin.CallCom(Sys, "CreateDHCommand", "RatingApi", "SecurityRatingsHistAsync");
            // Filtering by isin = Isin2 leaves only the BB rating; the empty field between agency
            // and value belongs to the expected text.
            _addin.Com(dh, "SetParameter", "isin", Isin2);
            Assert.Contains("Агентство\t\tBB", Text(_addin.Com(dh, "Execute")));
            // SetParameter accepts only the bound method's parameter names, so "ids" is rejected.
            Assert.Throws<ArgumentException>(() => _addin.Com(dh, "SetParameter", "ids", 1));
            Assert.Throws<ArgumentException>(() => _addin.CallCom(Sys, "CreateDHCommand", "RatingApi", "Nope"));
        }
    }
}
