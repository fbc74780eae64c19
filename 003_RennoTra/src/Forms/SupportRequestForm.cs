/*
 * Collects a support request in a two-column table of captions and editors, then returns it in the
 * SupportRequestFormData it was given. GetRequestFromDialog first captures the screen, then fills
 * the editors from the data and shows the dialog. On OK it writes the trimmed texts and checkbox
 * states back into the same object, and attaches the screenshot only when its box is checked. OK
 * goes through CheckRequest, which requires a type, a subject and a description. The login is
 * shown read-only and is not written back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RennoTra.UI;
using RennoTra.UI.Controls;
using MessageBox = RennoTra.UI.MessageBox;

namespace RennoTra.Forms
{
    /// <summary>
    /// Обращение в техническую поддержку: тип, тема, контакты, описание, вложения (журнал, снимок экрана).
    /// Снимок экрана делается до показа окна.
    /// </summary>
    public class SupportRequestForm : BaseModalForm, ISupportRequestForm
    {
        private readonly ComboBox _cbType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Fill };
        private readonly TextBox _txtTitle = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _txtLogin = new TextBox { Dock = DockStyle.Fill, ReadOnly = true };
        private readonly TextBox _txtName = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _txtPhone = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _txtEmail = new TextBox { Dock = DockStyle.Fill };
        private readonly TextBox _txtDescription = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
        private readonly CheckBox _chLogs = new CheckBox { Text = "Приложить журнал", AutoSize = true };
        private readonly CheckBox _chScreenshot = new CheckBox { Text = "Приложить снимок экрана", AutoSize = true };

        public SupportRequestForm()
        {
            // Column 0 holds 120-pixel captions; column 1 takes the rest of the width.
            var table = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            // Each call adds one row style and puts the caption and editor into that new last row,
            // so rows appear in call order. For example, the seventh call, for the description,
            // fills row index 6.
            void AddRow(string caption, Control control, SizeType sizeType = SizeType.Absolute, float height = 30F)
            {
                table.RowStyles.Add(new RowStyle(sizeType, height));
                table.Controls.Add(new Label { Text = caption, AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, 0, table.RowStyles.Count - 1);
                table.Controls.Add(control, 1, table.RowStyles.Count - 1);
            }
            AddRow("Тип обращения", _cbType);
            AddRow("Тема", _txtTitle);
            AddRow("Логин", _txtLogin);
            AddRow("Имя", _txtName);
            AddRow("Телефон", _txtPhone);
            AddRow("Эл. почта", _txtEmail);
            // This is the only percent-sized row, so it takes the height left over after the fixed
            // 30-pixel rows and grows with the form.
            AddRow("Описание", _txtDescription, SizeType.Percent, 100F);
            var attachments = new FlowLayoutPanel { Dock = DockStyle.Fill };
            attachments.Controls.AddRange(new Control[] { _chLogs, _chScreenshot });
            // An empty caption keeps the checkboxes in the editor column.
            AddRow(string.Empty, attachments);
            var okCancel = new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false };
            // CheckRequest decides whether OK is accepted; when it fails, a warning is shown
            // instead.
            okCancel.OnOk += CheckRequest;
            Controls.Add(table);
            Controls.Add(okCancel);
            _cbType.FillCombo<RequestType>((value, description) => new EnumItem<RequestType> { Val = value, Descr = description });
            ClientSize = new Size(600, 520);
            Text = "Обращение в техническую поддержку";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Заполняет форму данными обращения; отмена возвращает null.
        /// </summary>
        public SupportRequestFormData GetRequestFromDialog(SupportRequestFormData data)
        {
            using (new FormDisposer(this))
            {
                // The capture happens before the dialog appears, so the image shows the screen
                // without this form. It is taken even if the screenshot box ends up unchecked.
                var screenshot = GetScreenshot();
                // A request type that is not in the combo selects nothing, and CheckRequest then
                // reports the missing type.
                _cbType.SelectedItem = _cbType.Items.Cast<EnumItem<RequestType>>().FirstOrDefault(v => v.Val == data.RequestType);
                _txtTitle.Text = data.Title;
                _txtLogin.Text = data.UserLogin;
                _txtName.Text = data.UserName;
                _txtPhone.Text = data.UserPhone;
                _txtEmail.Text = data.UserEmail;
                _txtDescription.Text = data.Description;
                _chLogs.Checked = data.IsSendLogs;
                _chScreenshot.Checked = data.IsSendScreenshot;

                if (!IsShowDialogOk())
                    return null;

                // CheckRequest has already rejected OK without a type, so SelectedItem holds an
                // item here.
                data.RequestType = ((EnumItem<RequestType>)_cbType.SelectedItem).Val;
                // Texts are trimmed. The login is not copied back, so the caller's value stays.
                data.Title = _txtTitle.Text.Trim();
                data.UserName = _txtName.Text.Trim();
                data.UserPhone = _txtPhone.Text.Trim();
                data.UserEmail = _txtEmail.Text.Trim();
                data.Description = _txtDescription.Text.Trim();
                data.IsSendLogs = _chLogs.Checked;
                data.IsSendScreenshot = _chScreenshot.Checked;
                // An unchecked screenshot box sets ScreenshotBase64 to null, replacing any value
                // the caller passed in.
                data.ScreenshotBase64 = _chScreenshot.Checked ? screenshot : null;
                return data;
            }
        }

        private bool CheckRequest()
        {
            // The checks run in order (type, then subject, then description), and only the first
            // failure is reported.
            var error = _cbType.SelectedItem == null ? "Не выбран тип обращения"
                : _txtTitle.Text.IsNone() ? "Не указана тема обращения"
                : _txtDescription.Text.IsNone() ? "Не заполнено описание"
                : null;
            if (error != null)
                MessageBox.ShowWarning(error, Text);
            return error == null;
        }

        /// <summary>
        /// Снимок основного экрана в формате PNG, Base64.
        /// </summary>
        private static string GetScreenshot()
        {
            // Only the primary screen is captured. The bitmap has the screen's size in pixels.
            var bounds = Screen.PrimaryScreen.Bounds;
            using (var bitmap = new Bitmap(bounds.Width, bounds.Height))
            using (var graphics = Graphics.FromImage(bitmap))
            using (var stream = new MemoryStream())
            {
                // The whole screen area is copied to the bitmap's top-left corner.
                graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                bitmap.Save(stream, ImageFormat.Png);
                // Base64 takes 4 characters per 3 bytes, so a 300 000-byte PNG becomes a 400
                // 000-character string.
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }
}
