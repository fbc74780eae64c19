/*
 * Edits emission-document settings, either for global instruments or for ЦФА instruments; the ЦФА
 * choice is offered only when the subscription has the Dfa privilege. The radio buttons do not
 * auto-check, so InstrumentsType_Change alone moves the check. If the fields control was entered,
 * it asks for confirmation first. UpdateAfterChangeInstrumentsType then switches the instrument
 * cache, the field list and the fields command to match the chosen type. InitForm binds the
 * controls, restores the type from the settings, and re-applies the saved field selection after
 * the field list is rebuilt. GetSettings merges the control settings and records which type is
 * checked.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DataHubAdapter;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
	public class EmissionDocsSettingsForm : BaseNonmodalForm, IEmissionDocsSettingsForm, INonModalForm<EmissionDocsSettings>, INonModalForm, IEditableForm, IForm
	{
		private readonly IUniversalFieldsProvider _fieldsProvider;
		/// <summary>
		/// Evaluated on its first use in InitForm: the privilege query runs on the thread pool and
		/// the caller blocks until it returns.
		/// </summary>
		private readonly Lazy<bool> _hasDfaSubscription;
		/// <summary>
		/// Holds the radio button that is currently checked, because AutoCheck is off on both
		/// buttons.
		/// </summary>
		private RadioButton _rbCurrentInstrumentsType;
		/// <summary>
		/// Set whenever the fields control gains focus, even if nothing is edited. A later type
		/// change then asks for confirmation before fields and roles are reset.
		/// </summary>
		private bool _columnsChanged;
		private Action _dfaEmissionDocsFieldsCmd;
		private Action _emissionDocsFieldsCmd;

		private System.ComponentModel.IContainer components;
		private TabControl tabControl1;
		private TabPage tabPageCodes;
		private TabPage tabPageFields;
		private ObjectRefEdit objectRefEdit1;
		private OkCancelHelp okCancelHelp1;
		private GroupBox gbTypeInstruments;
		private RadioButton rbDfa;
		private RadioButton rbGlobal;
		private ColumnsControl columnsTreeControl1;

		public EmissionDocsSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider, ISubscriptionProvider subscriptionProvider) : base(requirements)
		{
			InitializeComponent();
			_hasDfaSubscription = new Lazy<bool>(() =>
				Task.Run(() => subscriptionProvider.HasPrivilegeAsync(Privilege.Dfa)).GetAwaiter().GetResult());
			_fieldsProvider = fieldsProvider;
			columnsTreeControl1.FieldsProvider = fieldsProvider;
			okCancelHelp1.OnOk += () => this.TryValidate<EmissionDocsSettings>(
				GetSettings,
				CheckSettings,
				OnSuccess);
			rbDfa.Click += (s, e) => InstrumentsType_Change(s as RadioButton);
			rbGlobal.Click += (s, e) => InstrumentsType_Change(s as RadioButton);
			columnsTreeControl1.Enter += (s, e) => _columnsChanged = true;
		}

		private void InstrumentsType_Change(RadioButton sender)
		{
			// Clicking the type that is already selected changes nothing.
			if (sender == _rbCurrentInstrumentsType)
				return;

			// When the fields control has been entered, answering No keeps the current type.
			if (sender != null && _columnsChanged
				&& RennoTra.UI.MessageBox.AskYesNo("Вы действительно хотите изменить тип инструментов? Выбранные поля и роли будут сброшены", "Подтвердите изменение типа инструментов") == RennoTra.UI.DialogResult.No)
				return;

			_rbCurrentInstrumentsType.Checked = false;
			sender.Checked = true;
			_rbCurrentInstrumentsType = sender;
			UpdateAfterChangeInstrumentsType();
		}

		private void UpdateAfterChangeInstrumentsType()
		{
			// The new field list has not been touched yet, so the next switch needs no
			// confirmation.
			_columnsChanged = false;

			if (rbDfa.Checked)
			{
				tabPageCodes.Text = "ЦФА";
				objectRefEdit1.ResolveCache<IDfaInstrumentsCache>(true);
				columnsTreeControl1.SetFields(_fieldsProvider.GetFields<DfaEmissionDocsFieldsEx>(), true);
				columnsTreeControl1.FieldsCommand = _dfaEmissionDocsFieldsCmd;
				return;
			}
			tabPageCodes.Text = "Инструменты";
			objectRefEdit1.ResolveCache<IFinToolCache>(true);
			columnsTreeControl1.SetFields(_fieldsProvider.GetFields<EmissionDocField>(), true);
			columnsTreeControl1.FieldsCommand = _emissionDocsFieldsCmd;
		}

		public Action<EmissionDocsSettings, object> OnSuccess { get; set; }

		public EmissionDocsSettings GetSettings()
		{
			var settings = CommonFunc.CombineSettings<ICommandSettings>(
				columnsTreeControl1.Settings,
				objectRefEdit1.Settings
			) as EmissionDocsSettings;
			// The type is not part of any control's settings, so it is read from the radio button.
			settings.IsDfa = rbDfa.Checked;
			return settings;
		}

		public void InitForm(EmissionDocsSettings settings, object worksheet)
		{
			CommonFunc.SetWorksheet(new IWorksheet[] { objectRefEdit1, columnsTreeControl1 }, worksheet);

			columnsTreeControl1.Settings = settings;
			objectRefEdit1.Settings = settings;

			_emissionDocsFieldsCmd = settings.EmissionDocsFieldsCmd;
			_dfaEmissionDocsFieldsCmd = settings.DfaEmissionDocsFieldsCmd;

			// Without the privilege the group is disabled and the buttons keep their state, which
			// after construction is global.
			if (!_hasDfaSubscription.Value)
			{
				gbTypeInstruments.Enabled = false;
			}
			else
			{
				rbDfa.Checked = settings.IsDfa;
				rbGlobal.Checked = !settings.IsDfa;
			}
			_rbCurrentInstrumentsType = rbDfa.Checked ? rbDfa : rbGlobal;

			// UpdateAfterChangeInstrumentsType replaces the field list. The selection is therefore
			// copied first, written back afterwards, and the settings are pushed to the fields
			// control again.
			var selectedFields = settings.SelectedFields?.ToArray();
			UpdateAfterChangeInstrumentsType();
			settings.SelectedFields = selectedFields;
			columnsTreeControl1.Settings = settings;

			ShowForm(worksheet);
		}

		/// <summary>
		/// Instruments are checked before fields, and only the first failure is shown. Unlike the
		/// defaults form, no tab is switched.
		/// </summary>
		public bool CheckSettings(EmissionDocsSettings settings)
		{
			string message;

			if (!SettingsValidator.TryValidateInstruments(settings, out message))
			{
				ShowWarning(message);
				return false;
			}
			if (!SettingsValidator.TryValidateSelectedFields(settings, out message))
			{
				ShowWarning(message);
				return false;
			}
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			tabControl1 = new TabControl();
			tabPageCodes = new TabPage();
			objectRefEdit1 = new ObjectRefEdit();
			tabPageFields = new TabPage();
			columnsTreeControl1 = new ColumnsControl();
			okCancelHelp1 = new OkCancelHelp();
			gbTypeInstruments = new GroupBox();
			rbDfa = new RadioButton();
			rbGlobal = new RadioButton();
			tabControl1.SuspendLayout();
			tabPageCodes.SuspendLayout();
			tabPageFields.SuspendLayout();
			gbTypeInstruments.SuspendLayout();
			SuspendLayout();
			// 
			// tabControl1
			// 
			tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl1.Controls.Add(tabPageCodes);
			tabControl1.Controls.Add(tabPageFields);
			tabControl1.Location = new Point(16, 95);
			tabControl1.Margin = new Padding(4);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new Size(755, 615);
			tabControl1.TabIndex = 7;
			// 
			// tabPageCodes
			// 
			tabPageCodes.Controls.Add(objectRefEdit1);
			tabPageCodes.Location = new Point(4, 25);
			tabPageCodes.Margin = new Padding(4);
			tabPageCodes.Name = "tabPageCodes";
			tabPageCodes.Padding = new Padding(4);
			tabPageCodes.Size = new Size(747, 586);
			tabPageCodes.TabIndex = 0;
			tabPageCodes.Text = "Инструменты";
			tabPageCodes.UseVisualStyleBackColor = true;
			// 
			// objectRefEdit1
			// 
			objectRefEdit1.Dock = DockStyle.Fill;
			objectRefEdit1.Location = new Point(4, 4);
			objectRefEdit1.Margin = new Padding(4, 4, 4, 4);
			objectRefEdit1.Name = "objectRefEdit1";
			objectRefEdit1.Size = new Size(739, 578);
			objectRefEdit1.TabIndex = 0;
			// 
			// tabPageFields
			// 
			tabPageFields.Controls.Add(columnsTreeControl1);
			tabPageFields.Location = new Point(4, 25);
			tabPageFields.Margin = new Padding(4);
			tabPageFields.Name = "tabPageFields";
			tabPageFields.Padding = new Padding(4);
			tabPageFields.Size = new Size(603, 383);
			tabPageFields.TabIndex = 1;
			tabPageFields.Text = "Поля";
			tabPageFields.UseVisualStyleBackColor = true;
			// 
			// columnsTreeControl1
			// 
			columnsTreeControl1.CodesSource = InputSource.UI;
			columnsTreeControl1.ColsetsVisible = true;
			columnsTreeControl1.DisplayMember = HeaderTypes.Name;
			columnsTreeControl1.Dock = DockStyle.Fill;
			columnsTreeControl1.HeaderButtonsVisible = true;
			columnsTreeControl1.HeaderCase = HeaderCaseEnum.Default;
			columnsTreeControl1.Location = new Point(4, 4);
			columnsTreeControl1.Margin = new Padding(4);
			columnsTreeControl1.Name = "columnsTreeControl1";
			columnsTreeControl1.Size = new Size(595, 375);
			columnsTreeControl1.TabIndex = 0;
			columnsTreeControl1.UseTips = true;
			// 
			// okCancelHelp1
			// 
			okCancelHelp1.Dock = DockStyle.Bottom;
			okCancelHelp1.Location = new Point(0, 707);
			okCancelHelp1.Margin = new Padding(3, 2, 3, 2);
			okCancelHelp1.MaximumSize = new Size(0, 46);
			okCancelHelp1.MinimumSize = new Size(444, 46);
			okCancelHelp1.Name = "okCancelHelp1";
			okCancelHelp1.Size = new Size(782, 46);
			okCancelHelp1.TabIndex = 8;
			// 
			// gbTypeInstruments
			// 
			gbTypeInstruments.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbTypeInstruments.Controls.Add(rbDfa);
			gbTypeInstruments.Controls.Add(rbGlobal);
			gbTypeInstruments.Location = new Point(16, 12);
			gbTypeInstruments.Name = "gbTypeInstruments";
			gbTypeInstruments.Size = new Size(751, 76);
			gbTypeInstruments.TabIndex = 17;
			gbTypeInstruments.TabStop = false;
			gbTypeInstruments.Text = "Используемые инструменты";
			// 
			// rbDfa
			// 
			rbDfa.AutoCheck = false;
			rbDfa.AutoSize = true;
			rbDfa.Location = new Point(25, 48);
			rbDfa.Name = "rbDfa";
			rbDfa.Size = new Size(57, 20);
			rbDfa.TabIndex = 1;
			rbDfa.Text = "ЦФА";
			rbDfa.UseVisualStyleBackColor = true;
			// 
			// rbGlobal
			// 
			rbGlobal.AutoCheck = false;
			rbGlobal.AutoSize = true;
			rbGlobal.Checked = true;
			rbGlobal.Location = new Point(25, 21);
			rbGlobal.Name = "rbGlobal";
			rbGlobal.Size = new Size(197, 20);
			rbGlobal.TabIndex = 0;
			rbGlobal.TabStop = true;
			rbGlobal.Text = "Глобальные инструменты";
			rbGlobal.UseVisualStyleBackColor = true;
			// 
			// EmissionDocsSettingsForm
			// 
			AutoScaleDimensions = new SizeF(8f, 16f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(782, 753);
			Controls.Add(gbTypeInstruments);
			Controls.Add(okCancelHelp1);
			Controls.Add(tabControl1);
			Margin = new Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "EmissionDocsSettingsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Эмиссионные документы";
			tabControl1.ResumeLayout(false);
			tabPageCodes.ResumeLayout(false);
			tabPageFields.ResumeLayout(false);
			gbTypeInstruments.ResumeLayout(false);
			gbTypeInstruments.PerformLayout();
			ResumeLayout(false);
		}
	}
}
