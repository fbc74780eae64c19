/*
 * Lets the user choose a command's columns in a modal dialog: a columns control fills the form
 * above an OK/Cancel bar. SetAndGetSettings loads Columns and then the given settings into the
 * control, shows the dialog, and returns the control's settings on OK or null on cancel. Columns
 * must be set before the call.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма выбора колонок справочника полей команды (Columns): выбранные поля, вид и регистр заголовков.
    /// </summary>
    public class GenericFieldsFormEx : BaseModalForm, IGenericFieldsForm
    {
        private readonly ColumnsControl _columnsControl = new ColumnsControl { Dock = DockStyle.Fill };
        private readonly OkCancelHelp _okCancelHelp = new OkCancelHelp { Dock = DockStyle.Bottom };

        public GenericFieldsFormEx(IEfirContainer requirements)
        {
            EfirContainer = requirements;
            SuspendLayout();
            Controls.Add(_columnsControl);
            Controls.Add(_okCancelHelp);
            ClientSize = new Size(700, 600);
            MinimumSize = new Size(600, 500);
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Поля";
            ResumeLayout(false);
            // OK is refused, with a warning, while the control reports no correct selection.
            _okCancelHelp.OnOk += () =>
            {
                if (_columnsControl.IsValueCorrect())
                    return true;
                MessageBox.ShowWarning("Поля не выбраны", Text);
                return false;
            };
        }

        /// <summary>
        /// Контейнер, из которого берутся настройки заголовков по умолчанию.
        /// </summary>
        public IEfirContainer EfirContainer { get; }

        public IEnumerable<BaseColumns> Columns { get; set; }

        /// <summary>
        /// Отмена возвращает null; по OK выбор формы записан в те же настройки.
        /// </summary>
        public GenericColumnSettings SetAndGetSettings(GenericColumnSettings settings)
        {
            using (new FormDisposer(this))
            {
                // The field list goes in before the settings, so the saved selection is applied to
                // these fields.
                _columnsControl.SetFields(Columns);
                _columnsControl.Settings = settings;
                // In test mode IsShowDialogOk returns true without showing, so the loaded settings
                // come straight back.
                return IsShowDialogOk() ? (GenericColumnSettings)_columnsControl.Settings : null;
            }
        }
    }
}
