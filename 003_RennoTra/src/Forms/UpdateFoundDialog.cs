/*
 * Asks in a modal window whether to download a newer version of the add-in or of the templates,
 * and maps the pressed button to an UpdateChoice. The caller sets ForAddin and ChangeHistoryUrl
 * before calling AskDownloadUpdate. That method fills the text from both versions and shows the
 * form owned by the Excel window when GetOwner finds one. It copies the "don't ask" box into the
 * passed settings only after Download or Skip.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using static RennoTra.Models.UpdatesSettings;

namespace RennoTra.Forms
{
    /// <summary>
    /// Сообщение о найденном обновлении надстройки или шаблонов: загрузить, пропустить или отложить;
    /// "Больше не спрашивать" пишется в настройки обновления.
    /// </summary>
    public class UpdateFoundDialog : BaseModalForm, IUpdateFoundDialog
    {
        private readonly Label _lblMessage = new Label { Dock = DockStyle.Fill, Padding = new Padding(8) };
        private readonly LinkLabel _llHistory = new LinkLabel { Text = "История изменений", Dock = DockStyle.Bottom, Padding = new Padding(8, 0, 0, 0) };
        private readonly CheckBox _chDontAsk = new CheckBox { Text = "Больше не спрашивать об этой версии", Dock = DockStyle.Bottom, Padding = new Padding(8, 0, 0, 0) };

        public UpdateFoundDialog()
        {
            // With right-to-left flow the first button sits at the right edge, so the row reads
            // Загрузить, Пропустить, Отмена from left to right. Each button's DialogResult closes
            // the modal form with that value.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            buttons.Controls.AddRange(new Control[]
            {
                new Button { Text = "Отмена", DialogResult = DialogResult.Cancel, AutoSize = true },
                new Button { Text = "Пропустить", DialogResult = DialogResult.Ignore, AutoSize = true },
                new Button { Text = "Загрузить", DialogResult = DialogResult.Yes, AutoSize = true }
            });
            // Docked controls are laid out in reverse order of adding. The buttons take the bottom
            // edge first and the checkbox and link stack above them. The label, added first, fills
            // only the space left.
            Controls.Add(_lblMessage);
            Controls.Add(_llHistory);
            Controls.Add(_chDontAsk);
            Controls.Add(buttons);
            ClientSize = new Size(480, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Центр обновлений";
            _llHistory.LinkClicked += (s, e) => Process.Start(ChangeHistoryUrl);
        }

        public bool ForAddin { get; set; }

        public string ChangeHistoryUrl { get; set; }

        public UpdateChoice AskDownloadUpdate(UpdateSettings updateSettings, Version downloadedVersion,
            Version localVersion, Version previousLatestVersion, int excelHwnd)
        {
            using (new FormDisposer(this))
            {
                var objects = ForAddin ? "надстройки" : "шаблонов";
                _lblMessage.Text = $"Доступна новая версия {objects}: {downloadedVersion.GetVersionString()}.\r\n"
                                   + $"Установленная версия: {localVersion.GetVersionString()}.\r\n\r\nЗагрузить обновление?";
                _llHistory.Visible = ChangeHistoryUrl.Is();
                _chDontAsk.Checked = updateSettings.DontAskUpdate;

                // In TestMode the controls are filled but no window appears, and the settings stay
                // unchanged.
                if (TestMode)
                    return UpdateChoice.Cancel;
                var owner = UI.MessageBox.GetOwner(excelHwnd);
                var result = owner == null ? ShowDialog() : ShowDialog(owner);
                // Closing the window also gives Cancel, so the settings are left untouched.
                // Otherwise, for example, ticking the box and pressing Пропустить sets
                // DontAskUpdate to true and returns Skip.
                if (result == DialogResult.Cancel)
                    return UpdateChoice.Cancel;

                updateSettings.DontAskUpdate = _chDontAsk.Checked;
                return result == DialogResult.Yes ? UpdateChoice.Update : UpdateChoice.Skip;
            }
        }
    }
}
