/*
 * Login dialog for the user name and password in ConnectionSettings.UserSettings, with a button
 * that opens ConnectionDetailsView on the same settings object.
 */
using System;
using System.Windows.Forms;
using RennoTra.Models.Connection;
using RennoTra.UI;
using MessageBox = RennoTra.UI.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;

namespace RennoTra.Forms;

public partial class EditUserView : BaseModalForm, IEditUserForm, IModalForm<ConnectionSettings> {
    public EditUserView() {
        InitializeComponent();
    }

    public Func<ConnectionSettings, bool> TestConnection { get; set; }
    private ConnectionSettings            Settings       { get; set; }

    /// <summary>
    /// Requires settings.UserSettings to be set; returns null on cancel, otherwise writes the
    /// trimmed name and password into the same object and returns it.
    /// </summary>
    public ConnectionSettings SetAndGetSettings(ConnectionSettings settings) {
        Settings = settings ?? throw new Exception(RS.NoSettings);

        txtUser.Text     = Settings.UserSettings.Name;
        txtPassword.Text = Settings.UserSettings.Password;

        if (!IsShowDialogOk()) {
            return null;
        }

        Settings.UserSettings.Name     = txtUser.Text.Trim();
        Settings.UserSettings.Password = txtPassword.Text.Trim();

        return Settings;
    }

    private void btnAdvanced_Click(object sender, EventArgs e) {
        // The details view writes into Settings directly on its own OK, so those changes stay even
        // if this dialog is then cancelled.
        using var frm = new ConnectionDetailsView(TestConnection);
        frm.ShowView(Settings);
    }

    /// <summary>
    /// An empty or whitespace-only login is checked before the password; either warning keeps the
    /// dialog open.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e) {
        if (txtUser.Text.Trim().Length == 0) {
            MessageBox.ShowWarning(RS.EmptyLogin);
            return;
        }

        if (txtPassword.Text.Trim().Length == 0) {
            MessageBox.ShowWarning(RS.EmptyPassword);
            return;
        }

        DialogResult = DialogResult.OK;
        Close();
    }
}
