/*
 * Uses reflection over the add-in assembly to check that registration covers what the assembly
 * declares. Each non-hidden ExcelFunction method and each ExcelCommand method must appear in
 * ExcelRegistration's keys, compared ignoring case. Every concrete IEfirCommand class must be
 * listed in MenuFactory.CommandTypes and registered in the container. Every ribbon OnRunCommand
 * button must resolve to a key of that map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DataHubAdapter;
using ExcelDna.Integration;
using ExcelDna.Registration;
using RennoTra.Models;
using Autofac;
using Xunit;

namespace RennoTra.Tests.Start
{
    /// <summary>The add-in started through the host stand-in against the DataHub stand-in.</summary>
    [Collection(AddinFixture.Collection)]
    public class StartTests
    {
        private static readonly Assembly Addin = typeof(EfirAddin).Assembly;
        private readonly AddinFixture _addin;

        public StartTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void EveryWorksheetFunctionAndMacroIsRegistered()
        {
            // DeclaredOnly stops inherited methods from being counted again for each derived type.
            var methods = Addin.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly)).ToList();
            // "?.IsHidden == false" drops both hidden functions and methods without the attribute,
            // because null is not equal to false.
            var functions = methods.Where(m => m.GetCustomAttribute<ExcelFunctionAttribute>(false)?.IsHidden == false).Select(m => m.Name).ToList();
            var macros = methods.Where(m => m.GetCustomAttribute<ExcelCommandAttribute>(false) != null).Select(m => m.Name).ToList();

            Assert.NotEmpty(functions);
            // Except only finds declared names missing from registration; extra registered names
            // still pass.
            Assert.Empty(functions.Except(ExcelRegistration.Functions.Keys, StringComparer.OrdinalIgnoreCase));
            Assert.NotEmpty(macros);
            Assert.Empty(macros.Except(ExcelRegistration.Commands.Keys, StringComparer.OrdinalIgnoreCase));
        }

        [Fact]
        public void EveryCommandClassCanBeRunFromTheRibbon()
        {
            var commandInterface = Addin.GetType("RennoTra.Commands.IEfirCommand", true);
            var commands = Addin.GetTypes().Where(t => t.IsClass && !t.IsAbstract && commandInterface.IsAssignableFrom(t)).ToList();
            // The ribbon's command buttons name their class by the tag's last part (EfirRibbon.OnRunCommand).
            var menuCommands = (Dictionary<string, Type>)Addin.GetType("RennoTra.Ribbon.MenuFactory", true).GetProperty("CommandTypes").GetValue(null);
            // A tag such as "RennoTra.Commands.UpdatesCenter.ImportDataFromPrevVersion" yields
            // "ImportDataFromPrevVersion".
            var buttons = _addin.OnExcelThread(() => _addin.Host.Buttons().Where(b => (string)b.Attribute("onAction") == "OnRunCommand")
                .Select(b => ((string)b.Attribute("tag")).Split('.').Last()).ToList());

            Assert.NotEmpty(buttons);
            Assert.Empty(buttons.Except(menuCommands.Keys));
            Assert.Empty(commands.Except(menuCommands.Values));
            Assert.Empty(commands.Where(t => !EfirContainer.Container.IsRegistered(t)));
        }
    }
}
