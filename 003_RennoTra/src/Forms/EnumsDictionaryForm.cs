/*
 * Lets the user pick an enums dictionary and one of its fields. SetAndGetSettings loads all enum
 * entries, groups field names by dictionary name into a lookup and fills the dictionary box from
 * its keys. Choosing a dictionary refills the field box from that lookup. OK passes only when a
 * field is chosen. The given settings object is updated and returned, or null is returned on
 * cancel.
 */
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RennoTra.Providers;
using RennoTra.UI.Controls;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Выбор справочника перечислений и его поля для выгрузки значений. Отмена возвращает null.
    /// </summary>
    public class EnumsDictionaryForm : BaseModalForm, IEnumsDictionaryForm
    {
        private readonly IInfoComProvider _provider;
        private readonly ComboBox _cbDictionary = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, Sorted = true };
        private readonly ComboBox _cbField = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill, Sorted = true };
        /// <summary>
        /// Set in SetAndGetSettings before any dictionary is selected. The SelectedIndexChanged
        /// handler depends on it being there.
        /// </summary>
        private ILookup<string, string> _fields;

        public EnumsDictionaryForm(IInfoComProvider provider)
        {
            _provider = provider;
            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.Controls.Add(new Label { Text = "Справочник", AutoSize = true }, 0, 0);
            table.Controls.Add(_cbDictionary, 1, 0);
            table.Controls.Add(new Label { Text = "Поле", AutoSize = true }, 0, 1);
            table.Controls.Add(_cbField, 1, 1);
            var okCancel = new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false };
            // OK passes only when a field is chosen; otherwise a warning is shown.
            okCancel.OnOk += () =>
            {
                if (_cbField.SelectedItem != null)
                    return true;
                MessageBox.ShowWarning("Не выбрано поле справочника", Text);
                return false;
            };
            Controls.Add(table);
            Controls.Add(okCancel);
            ClientSize = new Size(480, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Значения перечислений";
            // Clears the previous dictionary's fields first. The lookup gives an empty sequence
            // for an unknown name, so that case leaves the box empty.
            _cbDictionary.SelectedIndexChanged += (s, e) =>
            {
                _cbField.Items.Clear();
                _cbField.Items.AddRange(_fields[(string)_cbDictionary.SelectedItem].Cast<object>().ToArray());
            };
        }

        public SelectedDictionaryField SetAndGetSettings(SelectedDictionaryField settings)
        {
            using (new FormDisposer(this))
            {
                // The async call runs on the thread pool, so its continuations do not need the UI
                // thread that Result blocks. A null result is treated as no entries.
                var enums = Task.Run(async () => await _provider.GetEnumsAsync()).Result ?? Enumerable.Empty<Efir.DataHub.Models.Models.Info.EnumsFields>();
                _fields = enums.ToLookup(v => v.dictionary_name, v => v.field_name);
                // Sorted boxes list the names alphabetically whatever order the service returns.
                _cbDictionary.Items.AddRange(_fields.Select(v => (object)v.Key).Distinct().ToArray());
                // Selecting the saved dictionary fires SelectedIndexChanged, which fills the field
                // box before the next line selects the saved field. A name not in the list leaves
                // both boxes without a selection.
                _cbDictionary.SelectedItem = settings.Dictionary;
                _cbField.SelectedItem = settings.Field;
                if (!IsShowDialogOk())
                    return null;

                // The settings are written only after OK, so a cancel leaves the passed object
                // unchanged.
                settings.Dictionary = (string)_cbDictionary.SelectedItem;
                settings.Field = (string)_cbField.SelectedItem;
                return settings;
            }
        }
    }
}
