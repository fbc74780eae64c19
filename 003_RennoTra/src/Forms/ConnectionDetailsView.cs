/*
 * Dialog that edits the data hub host and HTTP proxy fields of a ConnectionSettings object.
 * ShowView copies the settings into the controls, shows the dialog modally and writes the controls
 * back into the same object only when it closes with OK. The Test and OK buttons both run
 * Validate, which checks the proxy fields, copies the controls into a separate settings object and
 * passes it to the test callback from the constructor.
 */
using System;
using System.Windows.Forms;
using RennoTra.Models.Connection;
using RennoTra.UI;
using RennoTra.SystemEx;
using MessageBox = RennoTra.UI.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;

namespace RennoTra.Forms;

public partial class ConnectionDetailsView : Form {
    private ConnectionSettings      _settings;
    private readonly Func<ConnectionSettings, bool> _testConnect;

    public ConnectionDetailsView(Func<ConnectionSettings, bool> testConnect) {
        InitializeComponent();

        // Any proxy type other than the first combo entry enables the server, user and password
        // boxes; the handler is attached before the combo is filled, so selections made while
        // filling also apply.
        cbnOProxyType.SelectedIndexChanged += (_, _) => {
            txtOProxyServer.Enabled   = cbnOProxyType.SelectedIndex != 0;
            txtOProxyUser.Enabled     = txtOProxyServer.Enabled;
            txtOProxyPassword.Enabled = txtOProxyServer.Enabled;
        };
        LoadServerTypes();

        _testConnect   = testConnect;
        // A null callback leaves the Test button disabled.
        btnTest.Enabled = testConnect != null;
        btnTest.Click += (_, _) => {
            (bool Ok, string Message) = Validate();
            if (Ok) {
                MessageBox.ShowInfo(Message, "Проверка соединения");
            } else {
                MessageBox.ShowWarning(Message, "Проверка соединения");
            }
        };
        // btnOK has no DialogResult of its own, so the dialog closes only here; a failed check
        // asks the user, and any answer other than Yes keeps the dialog open for editing.
        btnOK.Click += (_, _) => {
            (bool Ok, string Message) = Validate();
            if (!Ok && MessageBox.AskYesNoWarning("Проверка соединения завершилась неудачей:\r\n" + Message + "\r\nХотите продолжить с введенными настройками?",
                                                  "Проверка соединения") != RennoTra.UI.DialogResult.Yes) {
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        };
    }

    /// <summary>
    /// Returns false and leaves settings unchanged on cancel; throws when settings is null.
    /// </summary>
    public bool ShowView(ConnectionSettings settings) {
        _settings = settings ?? throw new Exception(RS.NoSettings);
        LoadDataToControls();
        if (ShowDialog() != DialogResult.OK) {
            return false;
        }
        GetDataFromControls(_settings);
        return true;
    }

    private void LoadDataToControls() {
        if (_settings.DataHubConnectionSettings != null) {
            txtOnlineServer.Text = _settings.DataHubConnectionSettings.Host;
        }

        if (_settings.HttpProxySettings != null) {
            SelectProxyType(_settings.HttpProxySettings.GateType);
            txtOProxyServer.Text   = _settings.HttpProxySettings.Host;
            txtOProxyUser.Text     = _settings.HttpProxySettings.Username;
            txtOProxyPassword.Text = _settings.HttpProxySettings.Password;
        }

        // Set after the proxy type so that, when it changes to checked, its CheckedChanged handler
        // disables the proxy controls last. With no proxy object the value is !HasProxy, so
        // HasProxy false gives a checked box.
        checkboxUseSystemProxySettings.Checked = _settings.HttpProxySettings?.UseSystemProxySettings
                                              ?? (!_settings.HasProxy || _settings.HttpProxySettings?.GateType == TcpGateType.None);
    }

    private void GetDataFromControls(ConnectionSettings settings) {
        settings.DataHubConnectionSettings ??= new TcpSettings();

        settings.DataHubConnectionSettings.Host = txtOnlineServer.Text.Trim();
        settings.DataHubConnectionSettings.Name = "datahub";

        settings.HttpProxySettings ??= new();

        // With no selected item, default(TcpGateType) is stored; all text, including the password,
        // is trimmed.
        settings.HttpProxySettings.GateType                 = ((EnumItem<TcpGateType>?)cbnOProxyType.SelectedItem)?.Val ?? default;
        settings.HttpProxySettings.Host                     = txtOProxyServer.Text.Trim();
        settings.HttpProxySettings.Username                 = txtOProxyUser.Text.Trim();
        settings.HttpProxySettings.Password                 = txtOProxyPassword.Text.Trim();
        settings.HttpProxySettings.UseSystemProxySettings   = checkboxUseSystemProxySettings.Checked;
    }

    private (bool Ok, string Message) Validate() {
        // A proxy type other than None needs a server address unless the system proxy settings are
        // used.
        if (cbnOProxyType.SelectedItem != null &&
            ((EnumItem<TcpGateType>)cbnOProxyType.SelectedItem).Val != TcpGateType.None &&
            txtOProxyServer.Text.Trim().Length == 0 && !checkboxUseSystemProxySettings.Checked) {
            return (false, "Не указан адрес прокси-сервера");
        }

        // The test callback takes a settings object, so the control values are copied into a new
        // one with the loaded user and a proxy object of its own: the loaded settings are written
        // only on OK.
        var settings = new ConnectionSettings { UserSettings = _settings.UserSettings, HttpProxySettings = null };
        GetDataFromControls(settings);

        // HasHostSettings is checked before the callback runs; an exception from the callback
        // becomes a failure message with its full text.
        if (!settings.HasHostSettings()) {
            return (false, "Настройки соединения некорректны");
        }
        try {
            return _testConnect(settings) ? (true, "Соединение установлено успешно") : (false, "Соединение не было установлено");
        } catch(Exception ex) {
            return (false, "Соединение не было установлено из-за ошибки: " + ex.FullMessage());
        }
    }

    private void LoadServerTypes() {
        cbnOProxyType.FillCombo<TcpGateType>((value, description) => new EnumItem<TcpGateType> {Val = value, Descr = description});
    }

    private void SelectProxyType(TcpGateType gateType) {
        EnumItem<TcpGateType> item = new EnumItem<TcpGateType> { Val = gateType, Descr = gateType.GetEnumDescription() ?? string.Empty };
        // IndexOf relies on EnumItem equality, so this probe item must compare equal to the one
        // FillCombo added; when none matches, the current selection is kept.
        int idx = cbnOProxyType.Items.IndexOf(item);
        if (idx >= 0) {
            cbnOProxyType.SelectedIndex = idx;
        }
    }

    /// <summary>
    /// Checking the box disables the type combo as well as the text boxes; unchecking enables all
    /// four regardless of the selected type.
    /// </summary>
    private void checkboxUseSystemProxySettings_CheckedChanged(object sender, EventArgs e) {
        bool enable = !checkboxUseSystemProxySettings.Checked;
        cbnOProxyType.Enabled     = enable;
        txtOProxyServer.Enabled   = enable;
        txtOProxyUser.Enabled     = enable;
        txtOProxyPassword.Enabled = enable;
    }
}
