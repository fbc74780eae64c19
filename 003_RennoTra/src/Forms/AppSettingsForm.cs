/*
 * A modal WinForms dialog for editing add-in settings. EditSettings reads an AddinSettings object
 * from a path and copies its values into the controls, using SetCombo and the Set* helpers. It
 * then blocks in ShowDialog. On OK it reads the controls back, using the Get* helpers for the
 * radio groups, writes them into the same object, saves it and asks the injected connection
 * manager to reconnect. The constructor must have filled both level combos before EditSettings
 * runs, because SetCombo can only select strings already present in Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RennoTra.LocalStorage;
using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Modal settings dialog that loads AddinSettings from a file, lets the user edit them, then
    /// saves them and refreshes the service connection.
    /// </summary>
    public class AppSettingsForm : Form, IAppSettingsForm, ISettingsForm<AddinSettings>, IForm
    {
        /// <summary>
        /// Read only after a successful save, so the reconnect sees the values that were just
        /// written.
        /// </summary>
        private readonly IConnectionManager _connectionManager;
        private IContainer components;
        private Button btnOK;
        private Button btnCancel;
        private TabPage tabPage3;
        private CheckBox chAsyncServerCalls;
        private CheckBox chActualDaysInMonth;
        private GroupBox groupBox2;
        private ComboBox cbConsoleLevel;
        private ComboBox cbAllLevel;
        private Label label9;
        private Label label8;
        private TabPage tabPage2;
        private Label label10;
        private NumericUpDown nudTimeout;
        private Label label1;
        private TextBox txtDataHubHosts;
        private TabControl tabControl1;
        private TabPage tabPage4;
        private GroupBox groupBox1;
        private Panel panel2;
        private Panel panel1;
        private RadioButton rbWithTooltips;
        private RadioButton rbWithoutTooltips;
        private RadioButton rbLeaveAsIs;
        private RadioButton rbUpper;
        private RadioButton rbLower;
        private Label CaseLabel;
        private Label TipsLabel;
        private Label label11;
        private Panel panel3;
        private RadioButton rbRus;
        private RadioButton rbEng;
        private RadioButton rbCodes;
        private TextBox txtDatabasePath;
        private Label label12;
        private Button btnSelectDb;
        private CheckBox chSendTelemetry;

        public AppSettingsForm(RennoTra.LocalStorage.IConnectionManager connectionManager)
        {
            this.InitializeComponent();
            this._connectionManager = connectionManager;
            // Both combos share one array of level strings. The selected item read back on save is
            // therefore one of these exact strings.
            this.cbAllLevel.Items.AddRange(AppSettingsForm._logLevels);
            this.cbConsoleLevel.Items.AddRange(AppSettingsForm._logLevels);
            // Picking a file only fills the text box. The ".db" check in EditSettings still
            // applies to the chosen name.
            this.btnSelectDb.Click += (s, e) =>
            {
                // The text box is overwritten only when the user confirms a file.
                using (var dialog = new OpenFileDialog()
                {
                    Filter = "База Sqlite (*.db)|*.db|Все файлы (*.*)|*.*",
                    RestoreDirectory = true
                })
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        this.txtDatabasePath.Text = dialog.FileName;
                    }

            };
        }

        /// <summary>
        /// These strings are written verbatim into the Serilog settings, so they must stay valid
        /// Serilog level names.
        /// </summary>
        private static readonly string[] _logLevels = new string[5]
        {
            "Verbose",
            "Debug",
            "Information",
            "Warning",
            "Error"
        };

        /// <summary>
        /// Returns null when the dialog is cancelled or the database path is rejected, and nothing
        /// is saved then. Otherwise it saves, refreshes the connection, disposes the form and
        /// returns the edited settings.
        /// </summary>
        public AddinSettings EditSettings(string path)
        {
            // Every edit is applied to this one loaded object, so fields the form does not show
            // are carried through to Save unchanged.
            AddinSettings settings = AddinSettings.FromFile(path);
            this.chActualDaysInMonth.Checked = (bool)settings.appSettings.ActualDaysInMonth;
            this.chAsyncServerCalls.Checked = (bool)settings.appSettings.AsyncServerCalls;
            this.chSendTelemetry.Checked = (bool)settings.appSettings.SendTelemetry;
            // Hosts are shown one per line. The split on save reverses this join.
            this.txtDataHubHosts.Text = settings.appSettings.DataHubHosts.Join("\r\n");
            this.txtDatabasePath.Text = settings.appSettings.DatabasePath;
            int? timeoutSeconds = settings.appSettings.TimeoutSeconds;
            if (timeoutSeconds.HasValue)
            {
                // NumericUpDown throws if the value lies outside Minimum..Maximum, so a stored
                // timeout must be within 30–600. A missing timeout keeps the designer value of 30.
                this.nudTimeout.Value = timeoutSeconds.Value;
            }
            this.SetWithTooltipsDefault(settings);
            this.SetHeaderTypeDefault(settings);
            this.SetHeaderCaseDefault(settings);
            this.SetCombo(this.cbAllLevel, settings.Serilog.MinimumLevel);
            // Each ?. step turns a missing WriteTo, an empty list or null Args into null. SetCombo
            // treats that null as empty and leaves the console combo unselected.
            this.SetCombo(this.cbConsoleLevel, settings.Serilog.WriteTo?.FirstOrDefault()?.Args?.restrictedToMinimumLevel);
            // btnOK and btnCancel carry DialogResult.OK and DialogResult.Cancel, so either button
            // closes the dialog with the value tested next.
            DialogResult dialogResult = this.ShowDialog();
            if (dialogResult != DialogResult.OK)
            {
                return (AddinSettings)null;
            }
            // This check runs after the dialog has closed, so a path not ending in ".db" discards
            // every edit made in this session, just as Cancel does.
            if (this.txtDatabasePath.Text.Is() && !this.txtDatabasePath.Text.EndsWith(".db"))
            {
                // The warning appears after the form has closed, and the method then returns null.
                // The EndsWith test is case-sensitive, so a path such as "base.DB" is rejected.
                UI.MessageBox.ShowWarning("Указан некорректный путь к локальной базе");
                return (AddinSettings)null;
            }
            settings.appSettings.ActualDaysInMonth = this.chActualDaysInMonth.Checked;
            settings.appSettings.AsyncServerCalls = this.chAsyncServerCalls.Checked;
            settings.appSettings.SendTelemetry = this.chSendTelemetry.Checked;
            // StringSplitOptions.None keeps empty entries. For example, "a\r\nb\r\n" becomes ["a",
            // "b", ""].
            settings.appSettings.DataHubHosts = this.txtDataHubHosts.Text.Split(new string[1]
            {"\r\n"}, StringSplitOptions.None).ToList<string>();
            // nudTimeout uses whole numbers in the range 30–600, so the cast keeps the shown
            // value. For example, 45 is stored as 45.
            settings.appSettings.TimeoutSeconds = new int?((int)this.nudTimeout.Value);
            settings.appSettings.WithTooltipsDefault = new bool?(this.rbWithTooltips.Checked);
            settings.appSettings.HeaderTypeDefault = new HeaderTypes?(this.GetHeaderTypeDefault());
            settings.appSettings.HeaderCaseDefault = new HeaderCaseEnum?(this.GetHeaderCaseDefault());
            // When Is() is false for the text, the path is stored as null rather than as the raw
            // text.
            settings.appSettings.DatabasePath = this.txtDatabasePath.Text.Is() ? this.txtDatabasePath.Text : null;
            // A null SelectedItem keeps the stored level. For example, a stored "Fatal" is not in
            // _logLevels, so SetCombo leaves no selection and "Fatal" is written back unchanged.
            settings.Serilog.MinimumLevel = this.cbAllLevel.SelectedItem?.ToString() ?? settings.Serilog.MinimumLevel;
            // If no sink is configured, one is created so that index 0 below exists.
            if (!settings.Serilog.WriteTo.HasAny())
            {
                settings.Serilog.WriteTo = new SerilogWriteTo[1]
                {
                    new SerilogWriteTo()
                };
            }
            // A new SerilogArgs object replaces the old one, and only restrictedToMinimumLevel is
            // copied onto it. The ?? fallback reads the old Args before this assignment takes
            // effect.
            settings.Serilog.WriteTo[0].Args = new SerilogArgs()
            {
                restrictedToMinimumLevel = this.cbConsoleLevel.SelectedItem?.ToString() ?? settings.Serilog.WriteTo[0].Args?.restrictedToMinimumLevel
            };
            // The form is hidden before saving and reconnecting, and disposed last. The returned
            // settings object does not depend on the form.
            this.Hide();
            settings.Save();
            this._connectionManager.UpdateConnection();
            this.Dispose(true);
            return settings;
        }

        /// <summary>
        /// An empty value leaves the combo as it is, with no selection on a fresh form. Items match
        /// by equality, so the value's casing must match _logLevels exactly.
        /// </summary>
        private void SetCombo(ComboBox cb, string value)
        {
            if (value.IsNone())
                return;
            cb.SelectedItem = value;
        }

        /// <summary>
        /// Each radio pair sits in its own panel, so checking one button clears the other.
        /// </summary>
        private void SetWithTooltipsDefault(AddinSettings settings)
        {
            bool? nullable1 = settings.appSettings.WithTooltipsDefault;
            // Only an explicit true selects "with tooltips". Both null and false select "without".
            bool? nullable2 = nullable1.HasValue ? new bool?(nullable1.GetValueOrDefault() == true) : new bool?();
            bool flag = true;
            if ((nullable2.GetValueOrDefault() == flag ? (nullable2.HasValue ? 1 : 0) : 0) != 0)
                this.rbWithTooltips.Checked = true;
            else
                this.rbWithoutTooltips.Checked = true;
        }

        /// <summary>
        /// Null or any value other than Russian or English selects Codes, overriding the designer
        /// default of rbRus.
        /// </summary>
        private void SetHeaderTypeDefault(AddinSettings settings)
        {
            HeaderTypes? headerTypeDefault1 = settings.appSettings.HeaderTypeDefault;
            HeaderTypes headerTypes1 = HeaderTypes.Russian;
            // GetValueOrDefault alone would turn null into default(HeaderTypes). The HasValue test
            // keeps a null from matching Russian when that happens to be the default member.
            if (headerTypeDefault1.GetValueOrDefault() == headerTypes1 && headerTypeDefault1.HasValue)
            {
                this.rbRus.Checked = true;
            }
            else
            {
                HeaderTypes? headerTypeDefault2 = settings.appSettings.HeaderTypeDefault;
                HeaderTypes headerTypes2 = HeaderTypes.English;
                // The same null guard applies to English.
                if (headerTypeDefault2.GetValueOrDefault() == headerTypes2 && headerTypeDefault2.HasValue)
                {
                    this.rbEng.Checked = true;
                }
                else
                {
                    this.rbCodes.Checked = true;
                }
            }
        }

        /// <summary>
        /// Null or any other case value falls through to "leave as is".
        /// </summary>
        private void SetHeaderCaseDefault(AddinSettings settings)
        {
            HeaderCaseEnum? headerCaseDefault1 = settings.appSettings.HeaderCaseDefault;
            if (headerCaseDefault1.HasValue)
            {
                // Only UpperCase and LowerCase return early. Every other value leaves the switch
                // and reaches the final assignment.
                switch (headerCaseDefault1.GetValueOrDefault())
                {
                    case HeaderCaseEnum.UpperCase:
                        this.rbUpper.Checked = true;
                        return;
                    case HeaderCaseEnum.LowerCase:
                        this.rbLower.Checked = true;
                        return;
                }
            }
            this.rbLeaveAsIs.Checked = true;
        }

        private HeaderTypes GetHeaderTypeDefault()
        {
            if (this.rbRus.Checked)
                return HeaderTypes.Russian;
            // Code is the fallback whenever neither Russian nor English is checked.
            return this.rbEng.Checked ? HeaderTypes.English : HeaderTypes.Code;
        }

        private HeaderCaseEnum GetHeaderCaseDefault()
        {
            // Mirrors SetHeaderCaseDefault. When neither Upper nor Lower is checked, the result is
            // NoChange, which reloads as "leave as is".
            return this.rbUpper.Checked ? HeaderCaseEnum.UpperCase : (this.rbLower.Checked ? HeaderCaseEnum.LowerCase : HeaderCaseEnum.NoChange);
        }
        public string HelpLink { get; set; }
        /// <summary>
        /// Fixed at true. This form is shown only through ShowDialog in EditSettings.
        /// </summary>
        public bool IsModal => true;
        public bool TestMode { get; set; }

        /// <summary>
        /// With disposing true, which is the case for the call in EditSettings, designer components
        /// are released before the base Form disposes its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout in three tabs: services, system and defaults. BeginInit/EndInit on
        /// nudTimeout defer its range checks while Minimum, Maximum and Value are set. The designer
        /// pre-checks rbRus, rbLeaveAsIs and rbWithTooltips, but the Set* helpers in EditSettings
        /// always overwrite each group before the dialog is shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tabPage3 = new TabPage();
            this.chSendTelemetry = new CheckBox();
            this.btnSelectDb = new Button();
            this.txtDatabasePath = new TextBox();
            this.label12 = new Label();
            this.chAsyncServerCalls = new CheckBox();
            this.chActualDaysInMonth = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.cbConsoleLevel = new ComboBox();
            this.cbAllLevel = new ComboBox();
            this.label9 = new Label();
            this.label8 = new Label();
            this.tabPage2 = new TabPage();
            this.label10 = new Label();
            this.nudTimeout = new NumericUpDown();
            this.label1 = new Label();
            this.txtDataHubHosts = new TextBox();
            this.tabControl1 = new TabControl();
            this.tabPage4 = new TabPage();
            this.groupBox1 = new GroupBox();
            this.CaseLabel = new Label();
            this.TipsLabel = new Label();
            this.label11 = new Label();
            this.panel3 = new Panel();
            this.rbRus = new RadioButton();
            this.rbEng = new RadioButton();
            this.rbCodes = new RadioButton();
            this.panel2 = new Panel();
            this.rbLeaveAsIs = new RadioButton();
            this.rbUpper = new RadioButton();
            this.rbLower = new RadioButton();
            this.panel1 = new Panel();
            this.rbWithTooltips = new RadioButton();
            this.rbWithoutTooltips = new RadioButton();
            this.tabPage3.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((ISupportInitialize)this.nudTimeout).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.ImeMode = ImeMode.NoControl;
            this.btnOK.Location = new Point(251, 374);
            this.btnOK.Margin = new Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(141, 27);
            this.btnOK.TabIndex = 16;
            this.btnOK.Text = "Применить";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.ImeMode = ImeMode.NoControl;
            this.btnCancel.Location = new Point(400, 374);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(159, 27);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.chSendTelemetry);
            this.tabPage3.Controls.Add(this.btnSelectDb);
            this.tabPage3.Controls.Add(this.txtDatabasePath);
            this.tabPage3.Controls.Add(this.label12);
            this.tabPage3.Controls.Add(this.chAsyncServerCalls);
            this.tabPage3.Controls.Add(this.chActualDaysInMonth);
            this.tabPage3.Controls.Add(this.groupBox2);
            this.tabPage3.Location = new Point(4, 25);
            this.tabPage3.Margin = new Padding(4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Size = new Size(535, 317);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Система";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // chSendTelemetry
            // 
            this.chSendTelemetry.AutoSize = true;
            this.chSendTelemetry.Location = new Point(19, 71);
            this.chSendTelemetry.Name = "chSendTelemetry";
            this.chSendTelemetry.Size = new Size(195, 21);
            this.chSendTelemetry.TabIndex = 17;
            this.chSendTelemetry.Text = "Отправлять телеметрию";
            this.chSendTelemetry.UseVisualStyleBackColor = true;
            // 
            // btnSelectDb
            // 
            this.btnSelectDb.Location = new Point(476, 272);
            this.btnSelectDb.Margin = new Padding(4);
            this.btnSelectDb.Name = "btnSelectDb";
            this.btnSelectDb.Size = new Size(40, 27);
            this.btnSelectDb.TabIndex = 16;
            this.btnSelectDb.Text = "...";
            this.btnSelectDb.UseVisualStyleBackColor = true;
            // 
            // txtDatabasePath
            // 
            this.txtDatabasePath.Location = new Point(19, 275);
            this.txtDatabasePath.Margin = new Padding(4);
            this.txtDatabasePath.Name = "txtDatabasePath";
            this.txtDatabasePath.Size = new Size(452, 22);
            this.txtDatabasePath.TabIndex = 15;
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(15, 255);
            this.label12.Margin = new Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new Size(143, 16);
            this.label12.TabIndex = 14;
            this.label12.Text = "Путь к локальной БД";
            // 
            // chAsyncServerCalls
            // 
            this.chAsyncServerCalls.AutoSize = true;
            this.chAsyncServerCalls.Location = new Point(19, 43);
            this.chAsyncServerCalls.Margin = new Padding(4);
            this.chAsyncServerCalls.Name = "chAsyncServerCalls";
            this.chAsyncServerCalls.Size = new Size(266, 21);
            this.chAsyncServerCalls.TabIndex = 13;
            this.chAsyncServerCalls.Text = "Асинхронный вызов функций листа";
            this.chAsyncServerCalls.UseVisualStyleBackColor = true;
            // 
            // chActualDaysInMonth
            // 
            this.chActualDaysInMonth.AutoSize = true;
            this.chActualDaysInMonth.Location = new Point(19, 15);
            this.chActualDaysInMonth.Margin = new Padding(4);
            this.chActualDaysInMonth.Name = "chActualDaysInMonth";
            this.chActualDaysInMonth.Size = new Size(259, 21);
            this.chActualDaysInMonth.TabIndex = 12;
            this.chActualDaysInMonth.Text = "Календарное число дней в месяце";
            this.chActualDaysInMonth.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.cbConsoleLevel);
            this.groupBox2.Controls.Add(this.cbAllLevel);
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.label8);
            this.groupBox2.Location = new Point(19, 102);
            this.groupBox2.Margin = new Padding(4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(4);
            this.groupBox2.Size = new Size(496, 142);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Логирование";
            // 
            // cbConsoleLevel
            // 
            this.cbConsoleLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbConsoleLevel.FormattingEnabled = true;
            this.cbConsoleLevel.Location = new Point(12, 98);
            this.cbConsoleLevel.Margin = new Padding(4);
            this.cbConsoleLevel.Name = "cbConsoleLevel";
            this.cbConsoleLevel.Size = new Size(256, 24);
            this.cbConsoleLevel.TabIndex = 15;
            // 
            // cbAllLevel
            // 
            this.cbAllLevel.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbAllLevel.FormattingEnabled = true;
            this.cbAllLevel.Location = new Point(12, 43);
            this.cbAllLevel.Margin = new Padding(4);
            this.cbAllLevel.Name = "cbAllLevel";
            this.cbAllLevel.Size = new Size(256, 24);
            this.cbAllLevel.TabIndex = 14;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(8, 78);
            this.label9.Margin = new Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new Size(218, 16);
            this.label9.TabIndex = 1;
            this.label9.Text = "Уровень логирования в консоль";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(8, 23);
            this.label8.Margin = new Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new Size(200, 16);
            this.label8.TabIndex = 0;
            this.label8.Text = "Уровень логирования в файл";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.nudTimeout);
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.txtDataHubHosts);
            this.tabPage2.Location = new Point(4, 25);
            this.tabPage2.Margin = new Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(4);
            this.tabPage2.Size = new Size(535, 317);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Сервисы";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(16, 21);
            this.label10.Margin = new Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new Size(239, 16);
            this.label10.TabIndex = 13;
            this.label10.Text = "Тайм-аут запросов к датахабу, сек:";
            // 
            // nudTimeout
            // 
            this.nudTimeout.Location = new Point(277, 20);
            this.nudTimeout.Margin = new Padding(4);
            this.nudTimeout.Maximum = new decimal(new int[] { 600, 0, 0, 0 });
            this.nudTimeout.Minimum = new decimal(new int[] { 30, 0, 0, 0 });
            this.nudTimeout.Name = "nudTimeout";
            this.nudTimeout.Size = new Size(63, 22);
            this.nudTimeout.TabIndex = 8;
            this.nudTimeout.Value = new decimal(new int[] { 30, 0, 0, 0 });
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(16, 49);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(216, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = "Адреса датахаба по умолчанию";
            // 
            // txtDataHubHosts
            // 
            this.txtDataHubHosts.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDataHubHosts.Location = new Point(17, 71);
            this.txtDataHubHosts.Margin = new Padding(4);
            this.txtDataHubHosts.Multiline = true;
            this.txtDataHubHosts.Name = "txtDataHubHosts";
            this.txtDataHubHosts.Size = new Size(465, 85);
            this.txtDataHubHosts.TabIndex = 9;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Location = new Point(16, 15);
            this.tabControl1.Margin = new Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(543, 346);
            this.tabControl1.TabIndex = 1;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.groupBox1);
            this.tabPage4.Location = new Point(4, 25);
            this.tabPage4.Margin = new Padding(3, 2, 3, 2);
            this.tabPage4.Name = "tabPage4";
            this.tabPage4.Size = new Size(535, 317);
            this.tabPage4.TabIndex = 3;
            this.tabPage4.Text = "Умолчания";
            this.tabPage4.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.CaseLabel);
            this.groupBox1.Controls.Add(this.TipsLabel);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Controls.Add(this.panel3);
            this.groupBox1.Controls.Add(this.panel2);
            this.groupBox1.Controls.Add(this.panel1);
            this.groupBox1.Location = new Point(19, 15);
            this.groupBox1.Margin = new Padding(3, 2, 3, 2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(3, 2, 3, 2);
            this.groupBox1.Size = new Size(497, 124);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Настроки полей команд по умолчанию";
            // 
            // CaseLabel
            // 
            this.CaseLabel.AutoSize = true;
            this.CaseLabel.Location = new Point(12, 63);
            this.CaseLabel.Margin = new Padding(0);
            this.CaseLabel.Name = "CaseLabel";
            this.CaseLabel.Size = new Size(63, 16);
            this.CaseLabel.TabIndex = 9;
            this.CaseLabel.Text = "Регистр:";
            // 
            // TipsLabel
            // 
            this.TipsLabel.AutoSize = true;
            this.TipsLabel.Location = new Point(12, 95);
            this.TipsLabel.Margin = new Padding(0);
            this.TipsLabel.Name = "TipsLabel";
            this.TipsLabel.Size = new Size(81, 16);
            this.TipsLabel.TabIndex = 10;
            this.TipsLabel.Text = "Подсказки:";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(12, 31);
            this.label11.Margin = new Padding(0);
            this.label11.Name = "label11";
            this.label11.Size = new Size(115, 16);
            this.label11.TabIndex = 7;
            this.label11.Text = "Вид заголовков:";
            // 
            // panel3
            // 
            this.panel3.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel3.Controls.Add(this.rbRus);
            this.panel3.Controls.Add(this.rbEng);
            this.panel3.Controls.Add(this.rbCodes);
            this.panel3.Location = new Point(136, 30);
            this.panel3.Margin = new Padding(3, 2, 3, 2);
            this.panel3.Name = "panel3";
            this.panel3.Size = new Size(337, 25);
            this.panel3.TabIndex = 6;
            // 
            // rbRus
            // 
            this.rbRus.AutoSize = true;
            this.rbRus.Checked = true;
            this.rbRus.Location = new Point(75, 2);
            this.rbRus.Margin = new Padding(3, 2, 3, 2);
            this.rbRus.Name = "rbRus";
            this.rbRus.Size = new Size(86, 20);
            this.rbRus.TabIndex = 1;
            this.rbRus.TabStop = true;
            this.rbRus.Text = "Русские";
            this.rbRus.UseVisualStyleBackColor = true;
            // 
            // rbEng
            // 
            this.rbEng.AutoSize = true;
            this.rbEng.Location = new Point(169, 2);
            this.rbEng.Margin = new Padding(3, 2, 3, 2);
            this.rbEng.Name = "rbEng";
            this.rbEng.Size = new Size(109, 20);
            this.rbEng.TabIndex = 2;
            this.rbEng.TabStop = true;
            this.rbEng.Text = "Английские";
            this.rbEng.UseVisualStyleBackColor = true;
            // 
            // rbCodes
            // 
            this.rbCodes.AutoSize = true;
            this.rbCodes.Location = new Point(3, 2);
            this.rbCodes.Margin = new Padding(3, 2, 3, 2);
            this.rbCodes.Name = "rbCodes";
            this.rbCodes.Size = new Size(65, 20);
            this.rbCodes.TabIndex = 0;
            this.rbCodes.TabStop = true;
            this.rbCodes.Text = "Коды";
            this.rbCodes.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel2.Controls.Add(this.rbLeaveAsIs);
            this.panel2.Controls.Add(this.rbUpper);
            this.panel2.Controls.Add(this.rbLower);
            this.panel2.Location = new Point(136, 59);
            this.panel2.Margin = new Padding(3, 2, 3, 2);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(353, 25);
            this.panel2.TabIndex = 5;
            // 
            // rbLeaveAsIs
            // 
            this.rbLeaveAsIs.AutoSize = true;
            this.rbLeaveAsIs.Checked = true;
            this.rbLeaveAsIs.Location = new Point(3, 2);
            this.rbLeaveAsIs.Margin = new Padding(3, 2, 3, 2);
            this.rbLeaveAsIs.Name = "rbLeaveAsIs";
            this.rbLeaveAsIs.Size = new Size(115, 20);
            this.rbLeaveAsIs.TabIndex = 3;
            this.rbLeaveAsIs.TabStop = true;
            this.rbLeaveAsIs.Text = "Не изменять";
            this.rbLeaveAsIs.UseVisualStyleBackColor = true;
            // 
            // rbUpper
            // 
            this.rbUpper.AutoSize = true;
            this.rbUpper.Location = new Point(128, 2);
            this.rbUpper.Margin = new Padding(3, 2, 3, 2);
            this.rbUpper.Name = "rbUpper";
            this.rbUpper.Size = new Size(106, 20);
            this.rbUpper.TabIndex = 4;
            this.rbUpper.TabStop = true;
            this.rbUpper.Text = "К верхнему";
            this.rbUpper.UseVisualStyleBackColor = true;
            // 
            // rbLower
            // 
            this.rbLower.AutoSize = true;
            this.rbLower.Location = new Point(244, 2);
            this.rbLower.Margin = new Padding(3, 2, 3, 2);
            this.rbLower.Name = "rbLower";
            this.rbLower.Size = new Size(101, 20);
            this.rbLower.TabIndex = 5;
            this.rbLower.TabStop = true;
            this.rbLower.Text = "К нижнему";
            this.rbLower.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.Controls.Add(this.rbWithTooltips);
            this.panel1.Controls.Add(this.rbWithoutTooltips);
            this.panel1.Location = new Point(136, 89);
            this.panel1.Margin = new Padding(3, 2, 3, 2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(313, 25);
            this.panel1.TabIndex = 4;
            // 
            // rbWithTooltips
            // 
            this.rbWithTooltips.AutoSize = true;
            this.rbWithTooltips.Checked = true;
            this.rbWithTooltips.Location = new Point(3, 2);
            this.rbWithTooltips.Margin = new Padding(3, 2, 3, 2);
            this.rbWithTooltips.Name = "rbWithTooltips";
            this.rbWithTooltips.Size = new Size(49, 20);
            this.rbWithTooltips.TabIndex = 6;
            this.rbWithTooltips.TabStop = true;
            this.rbWithTooltips.Text = "Да";
            this.rbWithTooltips.UseVisualStyleBackColor = true;
            // 
            // rbWithoutTooltips
            // 
            this.rbWithoutTooltips.AutoSize = true;
            this.rbWithoutTooltips.Location = new Point(60, 2);
            this.rbWithoutTooltips.Margin = new Padding(3, 2, 3, 2);
            this.rbWithoutTooltips.Name = "rbWithoutTooltips";
            this.rbWithoutTooltips.Size = new Size(57, 20);
            this.rbWithoutTooltips.TabIndex = 7;
            this.rbWithoutTooltips.TabStop = true;
            this.rbWithoutTooltips.Text = "Нет";
            this.rbWithoutTooltips.UseVisualStyleBackColor = true;
            // 
            // AppSettingsForm
            // 
            this.AutoScaleDimensions = new SizeF(8f, 16f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(575, 414);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AppSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Настройка Add-in";
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((ISupportInitialize)this.nudTimeout).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage4.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
