/*
 * Edits the update settings of the add-in and of the templates in one dialog, with one
 * UpdateSettingsGroup of controls for each part. EditSettings reads the settings from the given
 * path, loads each group from its part and shows the form. Only on OK does it copy the controls
 * back, save the settings and return the same object. On any other result nothing is written and
 * null is returned.
 */
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI.Controls;
using static RennoTra.Models.UpdatesSettings;

namespace RennoTra.Forms
{
    /// <summary>
    /// Настройки обновлений надстройки и шаблонов (файл настроек обновлений): адрес, автообновление,
    /// "не спрашивать". По OK настройки сохраняются в файл и возвращаются, отмена возвращает null.
    /// </summary>
    public class UpdatesSettingsForm : BaseModalForm, IUpdatesSettingsForm
    {
        private readonly UpdateSettingsGroup _addin = new UpdateSettingsGroup("Надстройка");
        private readonly UpdateSettingsGroup _templates = new UpdateSettingsGroup("Шаблоны");

        public UpdatesSettingsForm()
        {
            // Top-docked controls are laid out in reverse order of adding. The add-in group, added
            // after the templates group, therefore ends up on top, and the OK/Cancel strip takes
            // the bottom edge first.
            Controls.Add(_templates.Group);
            Controls.Add(_addin.Group);
            Controls.Add(new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false });
            ClientSize = new Size(520, 290);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Настройки обновлений";
        }

        public UpdatesSettings EditSettings(string path)
        {
            using (new FormDisposer(this))
            {
                var settings = UpdatesSettings.FromFile(path);
                _addin.Load(settings.AddinSettings);
                _templates.Load(settings.TemplatesSettings);
                if (!IsShowDialogOk())
                    return null;

                _addin.Save(settings.AddinSettings);
                _templates.Save(settings.TemplatesSettings);
                settings.Save();
                return settings;
            }
        }

        private class UpdateSettingsGroup
        {
            private readonly TextBox _txtUrl = new TextBox { Dock = DockStyle.Top };
            private readonly CheckBox _chAutoUpdate = new CheckBox { Text = "Проверять обновления автоматически", Dock = DockStyle.Top };
            private readonly CheckBox _chDontAsk = new CheckBox { Text = "Не спрашивать о пропущенной версии", Dock = DockStyle.Top };

            public UpdateSettingsGroup(string caption)
            {
                Group = new GroupBox { Text = caption, Dock = DockStyle.Top, Height = 120 };
                // These are added in reverse of their visual order. The label, added last, docks
                // first at the top, and the address box, the auto-update box and the don't-ask box
                // follow below it.
                Group.Controls.Add(_chDontAsk);
                Group.Controls.Add(_chAutoUpdate);
                Group.Controls.Add(_txtUrl);
                Group.Controls.Add(new Label { Text = "Адрес обновлений", Dock = DockStyle.Top });
            }

            public GroupBox Group { get; }

            public void Load(UpdateSettings settings)
            {
                _txtUrl.Text = settings.UpdateUrl;
                _chAutoUpdate.Checked = settings.AutoUpdate;
                _chDontAsk.Checked = settings.DontAskUpdate;
            }

            public void Save(UpdateSettings settings)
            {
                // The address is trimmed, so " abc " is stored as "abc". An empty box gives an
                // empty string, not null.
                settings.UpdateUrl = _txtUrl.Text.Trim();
                settings.AutoUpdate = _chAutoUpdate.Checked;
                settings.DontAskUpdate = _chDontAsk.Checked;
            }
        }
    }
}
