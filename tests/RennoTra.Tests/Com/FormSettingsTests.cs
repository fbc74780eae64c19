/*
 * Fills a FormSettings object through COM and passes it to AddinSystem.TestForm, which answers
 * true for a known form interface and false for an unknown one. A Depth value the form cannot take
 * is reported in the log, and counting those log lines shows that Clear stops the warning.
 */
using System.Text.RegularExpressions;
using Xunit;
using static RennoTra.Tests.Com.ComData;

namespace RennoTra.Tests.Com
{
    /// <summary>FormSettings: the settings AddinSystem.TestForm loads into a form without showing it.</summary>
    [Collection(AddinFixture.Collection)]
    public class FormSettingsTests
    {
        private readonly AddinFixture _addin;

        public FormSettingsTests(AddinFixture addin) => _addin = addin;

        [Fact]
        public void SettingsOfATestedForm()
        {
            const string badDepth = "Не удалось присвоить свойству \"Depth\" значение \"deep\"";
            var settings = _addin.Create("RennoTra.FormSettings");
            // Depth 2 is a value the form accepts, so the first test load writes no warning.
            _addin.Com(settings, "SetParameter", "Depth", 2);
            Assert.True((bool)_addin.CallCom("RennoTra.AddinSystem", "TestForm", "ISecQualifierForm", settings));
            Assert.False((bool)_addin.CallCom("RennoTra.AddinSystem", "TestForm", "INope", settings));

            // A value the settings cannot take is skipped with a warning, until the settings are cleared.
            _addin.Com(settings, "SetParameter", "Depth", "deep");
            Assert.True((bool)_addin.CallCom("RennoTra.AddinSystem", "TestForm", "ISecQualifierForm", settings));
            // The warnings are counted here; the count after Clear must be the same, which shows
            // that the load after Clear wrote none.
            var warnings = Regex.Matches(AddinLog(), Regex.Escape(badDepth)).Count;
            Assert.True(warnings > 0);
            _addin.Com(settings, "Clear");
            // Its result is not checked; only the log matters here.
            _addin.CallCom("RennoTra.AddinSystem", "TestForm", "ISecQualifierForm", settings);
            Assert.Equal(warnings, Regex.Matches(AddinLog(), Regex.Escape(badDepth)).Count);
        }
    }
}
