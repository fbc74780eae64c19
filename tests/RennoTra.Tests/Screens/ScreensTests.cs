using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using RennoTra.Forms;
using RennoTra.UI;
using Xunit;

namespace RennoTra.Tests.Screens
{
    /// <summary>
    /// The standalone screens (jobs.md part 5) that no job test opens: each opened as the program opens it,
    /// its controls read as shown, then confirmed or closed.
    /// </summary>
    [Collection(AddinFixture.Collection)]
    public class ScreensTests
    {
        private readonly AddinFixture _addin;

        public ScreensTests(AddinFixture addin) => _addin = addin;

        /// <summary>A table command run on a sheet with values asks first: cancel, a new sheet (the default) or over the values.</summary>
        [Fact]
        public void TableWarningAsksWhereATableGoesOnASheetWithValues()
        {
            var mine = NewBookWithValues();

            Assert.Equal((true, false), Warn(null));
            Assert.Equal("A1=Мои данные", Cells());

            Assert.Equal((true, false), Warn("rbNewSheet"));
            Assert.Equal(("Типы профучастников", 2), _addin.OnExcelThread(() => (_addin.Host.ActiveSheet.Name, _addin.Host.Excel.ActiveWorkbook.Worksheets.Count)));
            Assert.StartsWith("A1=ID; B1=Наименование; A2=1; B2=Брокерская деятельность;", Cells());
            Assert.Equal("Мои данные", _addin.OnExcelThread(() => mine.Range("A1").Value));

            NewBookWithValues();
            Assert.Equal((true, false), Warn("rbReplace"));
            Assert.Equal(1, _addin.OnExcelThread(() => _addin.Host.Excel.ActiveWorkbook.Worksheets.Count));
            Assert.StartsWith("A1=ID; B1=Наименование; A2=1; B2=Брокерская деятельность;", Cells());
        }

        private NetOffice.ExcelApi.Worksheet NewBookWithValues() => _addin.OnExcelThread(() =>
        {
            _addin.Host.Excel.Workbooks.Add();
            _addin.Host.SetCell("A1", "Мои данные");
            return _addin.Host.ActiveSheet;
        });

        /// <summary>
        /// A paging command whose cache is not loaded yet lists its load in the pagers' window (command, sheet, progress,
        /// cancel) while the pages come; once loaded, or cancelled, the row is gone and the window hidden; only a load
        /// that was not cancelled writes its table.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PagingListFormShowsTheLoadsInProgress(bool cancel)
        {
            _addin.WriteRecords("Moex/derivatives-uderlying-assets", false);
            _addin.CallCom("RennoTra.AddinSystem", "ClearCache", "All");
            _addin.WriteRecords("Info/ClassificationCodes", true, new { usage = 1, Groups = new object[0] }, new { usage = 2, Groups = new object[0] });
            _addin.WriteRecords("BridaZo/CompanyCache", false, new { fininstid = 920011, inn = "7700920011", shortname_rus = "Страничный" });
            var log = _addin.Server.Log;
            using var gate = new ManualResetEventSlim();
            _addin.Server.Log = r => { log(r); if (r.Contains("/CompanyCache")) gate.Wait(TimeSpan.FromSeconds(20)); };
            PagingListForm form = null;
            string[] row = null;
            try
            {
                _addin.OnExcelThread(() => _addin.Host.Excel.Workbooks.Add());
                _addin.RunCommand("Companies");
                _addin.SubmitForm<GenericFieldsFormNonModal>(f => _addin.Host.WaitUntil(() => Commands.Commands.All(f.Controls.Find("listSelected", true)[0]).OfType<ListBox>().Any(l => l.Items.Count > 0), TimeSpan.FromSeconds(20)));
                Assert.True(_addin.WaitUntil(() => (form = Application.OpenForms.OfType<PagingListForm>().LastOrDefault(f => f.Visible)) != null
                    && Commands.Commands.All(form).OfType<ListView>().Single().Items.Count > 0));
                row = _addin.OnExcelThread(() =>
                {
                    var list = Commands.Commands.All(form).OfType<ListView>().Single();
                    return new[] { list.Items[0].Text, list.Items[0].SubItems[1].Text, _addin.Host.ActiveSheet.Name }
                        .Concat(Commands.Commands.All(list).Select(c => c.GetType().Name + ":" + c.Text)).ToArray();
                });
                if (cancel)
                    _addin.OnExcelThread(() => Commands.Commands.All(form).OfType<Button>().Single().PerformClick());
            }
            finally
            {
                gate.Set();
                _addin.Server.Log = log;
            }
            Assert.Equal(new[] { "Эмитенты и организации", row[2], row[2], "ProgressBar:", "Button:Отменить" }, row);
            Assert.True(_addin.WaitUntil(() => Idle() && !form.Visible && (cancel || _addin.Sheet().Values.Contains("7700920011"))), Cells());
            Assert.Empty(_addin.OnExcelThread(() => Commands.Commands.All(form).OfType<ListView>().Single().Items.Cast<ListViewItem>().ToList()));
            if (cancel)
                Assert.Equal("", Cells());
        }

        /// <summary>
        /// Runs the table command, reads the warning's choices as shown, picks one (null: cancels) and waits for the
        /// command to end.
        /// </summary>
        private (bool NewSheet, bool Replace) Warn(string choice)
        {
            (bool, bool) shown = default;
            _addin.RunCommand("ProfParticipantTypes");
            _addin.SubmitForm<TableWarning>(f =>
            {
                shown = (Radio(f, "rbNewSheet").Checked, Radio(f, "rbReplace").Checked);
                if (choice != null)
                    Radio(f, choice).Checked = true;
            }, f => (Button)f.Controls.Find(choice == null ? "btnCancel" : "btnContinue", true)[0]);
            Assert.True(_addin.WaitUntil(() => Idle() && (choice == null || _addin.Host.ActiveSheet.ListObjects.Count > 0)));
            return shown;
        }

        private static RadioButton Radio(Form form, string name) => (RadioButton)form.Controls.Find(name, true)[0];

        private string Cells() => string.Join("; ", _addin.Sheet().Select(c => c.Key + "=" + c.Value));

        private bool Idle() => !(bool)_addin.Host.AddinAssembly.GetType("RennoTra.EfirCommandMenu", true).GetProperty("HasRunningCommands").GetValue(null);
    }
}
