/*
 * Shows a non-modal settings form with two tabs: one for parameters (a date range and a list of
 * instruments) and one for fields. The constructor sets up the instrument lookup, which marks
 * every found instrument that is not a bond. It also wires the OK button to validation through
 * GetSettings, CheckSettings and OnSuccess. InitForm must run before the form is used: it gives
 * each control the worksheet and the settings, then shows the form. GetSettings merges the
 * settings of the three controls into a single object.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using RennoTra.UI.Controls.RefEdit;

namespace RennoTra.Forms
{
	public class DefaultsSettingsForm : BaseNonmodalForm, IDefaultsSettingsForm, INonModalForm<DefaultsSettings>, INonModalForm, IEditableForm, IForm
	{
		private System.ComponentModel.IContainer components;
		private TabControl tabControl;
		private TabPage tabPageParams;
		private TabPage tabPageFields;
		private ColumnsControl columnsControl1;
		private ObjectRefEdit objectRefEdit1;
		private OkCancelHelp okCancelHelp1;
		private DateFromToRef dateFromToRef1;

		public DefaultsSettingsForm(IEfirContainer requirements, IFinToolCache fintoolCache, IUniversalFieldsProvider fieldsProvider) : base(requirements)
		{
			InitializeComponent();
			// The loader takes distinct matches for the codes from the instrument cache. For each
			// match with an item, the comment is cleared if the item is a bond and set to a fixed
			// text otherwise. Matches without an item keep their comment.
			objectRefEdit1.ObjectLoader = codes =>
			{
				var items = ((ITypedCache<SelectFintoolCacheFieldsEx>)fintoolCache).ToFindResultDistinct(codes).ToList();
				items.ForEach(v => v.Comment = v.Item != null
					? ((v.Item as SelectFintoolCacheFieldsEx)?.IsBond() == true ? null : "Не является облигацией")
					: v.Comment);
				return items;
			};
			objectRefEdit1.ResolveCache<IFinToolCache>(false);
			okCancelHelp1.OnOk += () => this.TryValidate<DefaultsSettings>(
				GetSettings,
				CheckSettings,
				OnSuccess);
			columnsControl1.FieldsProvider = fieldsProvider;
			columnsControl1.SetFields(fieldsProvider.GetCastedFields<DefaultsField>());
		}

		public Action<DefaultsSettings, object> OnSuccess { get; set; }

		/// <summary>
		/// Fields are checked first, then the scope. On each failure the matching tab is selected
		/// and its control focused before the warning, so the user lands on the faulty input.
		/// </summary>
		public bool CheckSettings(DefaultsSettings settings)
		{
			string message;

			if (!SettingsValidator.TryValidateSelectedFields(settings, out message))
			{
				tabControl.SelectedTab = tabPageFields;
				columnsControl1.Select();
				ShowWarning(message);
				return false;
			}
			// The settings are rejected only when codes are missing and both date bounds are
			// empty. For example, no codes with only a start date still passes.
			if (settings.Codes.HasNothing() && !settings.DateFromValueAddress.Value.HasValue && !settings.DateToValueAddress.Value.HasValue)
			{
				tabControl.SelectedTab = tabPageParams;
				dateFromToRef1.Select();
				ShowWarning("Должен быть задан список инструментов или ограничен диапазон дат");
				return false;
			}
			return true;
		}

		public DefaultsSettings GetSettings()
		{
			// If the merged result is not a DefaultsSettings, the "as" cast yields null.
			var settings = CommonFunc.CombineSettings<ICommandSettings>(
				columnsControl1.Settings,
				objectRefEdit1.Settings,
				dateFromToRef1.Settings
			);
			return settings as DefaultsSettings;
		}

		public void InitForm(DefaultsSettings settings, object worksheet)
		{
			// Each control gets the worksheet before its settings are assigned.
			CommonFunc.SetWorksheet(new IWorksheet[] { objectRefEdit1, dateFromToRef1, columnsControl1 }, worksheet);

			objectRefEdit1.Settings = settings;
			dateFromToRef1.Settings = settings;
			columnsControl1.Settings = settings;

			ShowForm(worksheet);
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
			tabControl = new TabControl();
			tabPageParams = new TabPage();
			dateFromToRef1 = new DateFromToRef();
			objectRefEdit1 = new ObjectRefEdit();
			tabPageFields = new TabPage();
			columnsControl1 = new ColumnsControl();
			okCancelHelp1 = new OkCancelHelp();
			tabControl.SuspendLayout();
			tabPageParams.SuspendLayout();
			tabPageFields.SuspendLayout();
			SuspendLayout();
			// 
			// tabControl
			// 
			tabControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl.Controls.Add(tabPageParams);
			tabControl.Controls.Add(tabPageFields);
			tabControl.Location = new Point(7, 6);
			tabControl.Margin = new Padding(4);
			tabControl.Name = "tabControl";
			tabControl.SelectedIndex = 0;
			tabControl.Size = new Size(596, 547);
			tabControl.TabIndex = 0;
			// 
			// tabPageParams
			// 
			tabPageParams.BackColor = SystemColors.Control;
			tabPageParams.Controls.Add(dateFromToRef1);
			tabPageParams.Controls.Add(objectRefEdit1);
			tabPageParams.Location = new Point(4, 25);
			tabPageParams.Margin = new Padding(4);
			tabPageParams.Name = "tabPageParams";
			tabPageParams.Padding = new Padding(4);
			tabPageParams.Size = new Size(588, 518);
			tabPageParams.TabIndex = 0;
			tabPageParams.Text = "Параметры";
			// 
			// dateFromToRef1
			// 
			dateFromToRef1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			dateFromToRef1.Location = new Point(7, 6);
			dateFromToRef1.Margin = new Padding(3, 2, 3, 2);
			dateFromToRef1.Name = "dateFromToRef1";
			dateFromToRef1.Settings = null;
			dateFromToRef1.Size = new Size(574, 110);
			dateFromToRef1.TabIndex = 2;
			// 
			// objectRefEdit1
			// 
			objectRefEdit1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			objectRefEdit1.Location = new Point(2, 122);
			objectRefEdit1.Margin = new Padding(4);
			objectRefEdit1.Name = "objectRefEdit1";
			objectRefEdit1.Size = new Size(584, 398);
			objectRefEdit1.TabIndex = 1;
			// 
			// tabPageFields
			// 
			tabPageFields.BackColor = SystemColors.Control;
			tabPageFields.Controls.Add(columnsControl1);
			tabPageFields.Location = new Point(4, 25);
			tabPageFields.Margin = new Padding(4);
			tabPageFields.Name = "tabPageFields";
			tabPageFields.Padding = new Padding(4);
			tabPageFields.Size = new Size(588, 518);
			tabPageFields.TabIndex = 1;
			tabPageFields.Text = "Поля";
			// 
			// columnsControl1
			// 
			columnsControl1.CodesSource = InputSource.UI;
			columnsControl1.DisplayMember = HeaderTypes.Name;
			columnsControl1.Dock = DockStyle.Fill;
			columnsControl1.Location = new Point(4, 4);
			columnsControl1.Margin = new Padding(5, 6, 5, 6);
			columnsControl1.Name = "columnsControl1";
			columnsControl1.Size = new Size(580, 510);
			columnsControl1.TabIndex = 0;
			// 
			// okCancelHelp1
			// 
			okCancelHelp1.Dock = DockStyle.Bottom;
			okCancelHelp1.LinkVisible = true;
			okCancelHelp1.Location = new Point(7, 552);
			okCancelHelp1.Margin = new Padding(3, 2, 3, 2);
			okCancelHelp1.MaximumSize = new Size(0, 46);
			okCancelHelp1.MinimumSize = new Size(444, 46);
			okCancelHelp1.Name = "okCancelHelp1";
			okCancelHelp1.OkEnabled = true;
			okCancelHelp1.Size = new Size(597, 46);
			okCancelHelp1.TabIndex = 1;
			// 
			// DefaultsSettingsForm
			// 
			AutoScaleDimensions = new SizeF(8f, 16f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(611, 604);
			Controls.Add(okCancelHelp1);
			Controls.Add(tabControl);
			Margin = new Padding(4);
			MaximizeBox = false;
			MaximumSize = new Size(1592, 1093);
			MinimizeBox = false;
			MinimumSize = new Size(552, 576);
			Name = "DefaultsSettingsForm";
			Padding = new Padding(7, 6, 7, 6);
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Дефолты";
			tabControl.ResumeLayout(false);
			tabPageParams.ResumeLayout(false);
			tabPageFields.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
