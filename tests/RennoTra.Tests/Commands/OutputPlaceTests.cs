using System.Windows.Forms;
using RennoTra.Forms;
using Xunit;

namespace RennoTra.Tests.Commands
{
    /// <summary>Where a non-modal command's table goes: the sheet the user chose, and the table's own sheet when edited.</summary>
    [Collection(AddinFixture.Collection)]
    public class OutputPlaceTests
    {
        private readonly AddinFixture _addin;

        public OutputPlaceTests(AddinFixture addin)
        {
            _addin = addin;
            addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
        }

        /// <summary>On a sheet with values the warning's "new sheet" puts a table whose settings have no output tab there.</summary>
        [Fact]
        public void TheWarningsNewSheetTakesATableWithoutAnOutputTab()
        {
            _addin.WriteRecords("Dictionary/Currencies", false, new { id = 1, code = "USD", activity = 1, status = "Действует", name_rus = "USD", full_name_rus = "Доллар США" });
            var mine = _addin.OnExcelThread(() =>
            {
                _addin.Host.Excel.Workbooks.Add();
                _addin.Host.SetCell("A1", "Мои данные");
                return _addin.Host.ActiveSheet;
            });

            _addin.RunCommand("CurrenciesDictionary");
            _addin.SubmitForm<TableWarning>(press: f => (Button)f.Controls.Find("btnContinue", true)[0]);
            _addin.SubmitForm<GenericFieldsFormNonModal>(f => Commands.Fields(_addin, f));

            Assert.True(_addin.WaitUntil(() => Idle() && _addin.Host.ActiveSheet.ListObjects.Count > 0));
            Assert.Equal(("Валюты", "Мои данные"), _addin.OnExcelThread(() => (_addin.Host.ActiveSheet.Name, (string)mine.Range("A1").Value)));
        }

        /// <summary>The data properties of a table written to a new sheet (the output tab's default) write it again where it stands.</summary>
        [Fact]
        public void DataPropertiesWriteTheTableWhereItStands()
        {
            _addin.WriteRecords("Info/ClassificationCodes", true, new { usage = 1, Groups = new object[0] }, new { usage = 2, Groups = new object[0] });
            _addin.WriteRecords("BridaZo/CompanyCache", false, new { fininstid = 920031, inn = "7700920031", shortname_rus = "Своя" });

            WrittenAndRewrittenWhereItStands<GenericFieldsFormNonModal>("Companies", "Эмитенты и организации", f => Commands.Fields(_addin, f));
        }

        /// <summary>The same for a table whose form is built from its settings (UniversalNonmodalForm).</summary>
        [Fact]
        public void DataPropertiesOfASettingsBuiltFormWriteTheTableWhereItStands()
        {
            _addin.GrantPrivilege("POST /Dfa/type-groups", "POST /Dfa/types");
            _addin.WriteRecords("Dfa/type-groups", false, new { Id = 1, ShortNameRus = "Денежные" });
            _addin.WriteRecords("Dfa/types", false, new { Id = 10, IdTypeGroup = 1, ShortNameRus = "Требование", FullNameRus = "Денежное требование" });

            WrittenAndRewrittenWhereItStands<UniversalNonmodalForm>("DfaCategories", "Справочник категорий ЦФА");
        }

        /// <summary>Runs the command in a new book (its table on a new second sheet), then its data properties; the table stays there.</summary>
        private void WrittenAndRewrittenWhereItStands<TForm>(string command, string sheet, System.Action<TForm> fill = null) where TForm : Form
        {
            _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
            (string, int) Place() => _addin.OnExcelThread(() => (_addin.Host.ActiveSheet.Name, _addin.Host.Excel.ActiveWorkbook.Worksheets.Count));

            _addin.RunCommand(command);
            _addin.SubmitForm(fill);
            Assert.True(_addin.WaitUntil(() => Idle() && _addin.Host.ActiveSheet.ListObjects.Count > 0));
            var written = Place();
            _addin.RunCommand("DataProperties");
            _addin.SubmitForm<TForm>();
            Assert.True(_addin.WaitUntil(Idle));

            Assert.Equal((sheet, 2), written);
            Assert.Equal(written, Place());
        }

        private bool Idle() => !(bool)_addin.Host.AddinAssembly.GetType("RennoTra.EfirCommandMenu", true).GetProperty("HasRunningCommands").GetValue(null);
    }
}
