/*
 * Builds a non-modal settings dialog for multipliers. The dialog holds a date-range control, a
 * checkbox and two tabs, one with a company picker and one with a field chooser. The constructor
 * creates the controls, gives the field chooser its provider and fields, and connects the OK
 * button. InitForm attaches a worksheet to the three main controls, loads the given settings into
 * them and shows the form. On OK, the result of GetSettings, the CheckSettings check and OnSuccess
 * are passed together to TryValidate.
 */
using System;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;

namespace RennoTra.Forms
{
	/// <summary>
	/// Описание отображения мультипликаторов.
	/// </summary>
	public class MultipliersSettingsForm : BaseNonmodalForm, IMultipliersSettingsForm
	{
		private System.ComponentModel.IContainer components;
		private ToolTip toolTip;
		private UI.Controls.OkCancelHelp okCancelHelp1;
		private TabControl tabControl1;
		private TabPage tabPage3;
		private ObjectRefEdit oreCompanies;
		private TabPage tabPage5;
		private ColumnsControl columnsControl1;
		private CheckBox cbOnlyUniqueValues;
		private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;

		/// <summary>
		/// Реакция на подтверждение настроек.
		/// </summary>
		public Action<MultipliersSettings, object> OnSuccess { get; set; }


		public MultipliersSettingsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider) : base(requirements)
		{
			// This call must come first because it creates the controls and sets the field
			// chooser's FieldsProvider to null, which the next lines then replace.
			InitializeComponent();

			columnsControl1.FieldsProvider = fieldsProvider;
			columnsControl1.SetFields(fieldsProvider.GetFields<MultipliersFieldsEx>());

			oreCompanies.ResolveCache<DataHubAdapter.ICompaniesCache>(false);

			// OnSuccess is read when OK is clicked, not when the form is built, so a handler
			// assigned after construction is still the one that gets called.
			okCancelHelp1.OnOk += () => this.TryValidate(
				                                  GetSettings, CheckSettings, OnSuccess);
		}


		/// <summary>
		/// Инициализация формы.
		/// </summary>
		public void InitForm(MultipliersSettings settings, object worksheet)
		{
			// The worksheet is attached to the controls before any settings are applied, and the
			// same worksheet is then passed to ShowForm.
			CommonFunc.SetWorksheet(new IWorksheet[] { oreCompanies, columnsControl1, dateFromToRef1 }, worksheet);
			ApplySettings(settings);
			ShowForm(worksheet);
		}
		/// <summary>
		/// Применение настроек.
		/// </summary>
		private void ApplySettings(MultipliersSettings settings)
		{
			// With no settings, the controls keep whatever values they already hold.
			if (settings is null)
				return;

			// The same settings object is given to all three controls.
			columnsControl1.Settings = settings;
			dateFromToRef1.Settings = settings;
			oreCompanies.Settings = settings;

			cbOnlyUniqueValues.Checked = settings.OnlyUniqueValues;
		}
		/// <summary>
		/// Получение настроек.
		/// </summary>
		public MultipliersSettings GetSettings()
		{
			// The date control's settings are the base that the column and company settings are
			// combined into. The cast throws if the result is of another type.
			var settings = (MultipliersSettings)CommonFunc.CombineSettings<IDateFromToRef>(
				 dateFromToRef1.Settings,
				 new ICommandSettings[] { columnsControl1.Settings, oreCompanies.Settings });

			// The checkbox value is not part of any control's settings, so it is written onto the
			// combined object after the merge.
			settings.OnlyUniqueValues = cbOnlyUniqueValues.Checked;

			return settings;
		}
		/// <summary>
		/// Проверка корректности настроек.
		/// </summary>
		public bool CheckSettings(MultipliersSettings settings)
		{
			// The date range is checked before the companies. The first failure shows its own
			// warning and stops, so the user sees only one message at a time.
			if (!SettingsValidator.TryValidateDateFromTo(settings, out var s))
			{
				ShowWarning(s);
				return false;
			}
			if (!SettingsValidator.TryValidateCompanies(settings, out s))
			{
				ShowWarning(s);
				return false;
			}

			return true;
		}

		// ==================================================================== Designer's code

		protected override void Dispose(bool disposing)
		{
			// The container holds the tooltip, so disposing it also releases the tooltip.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			toolTip = new ToolTip(components);
			okCancelHelp1 = new UI.Controls.OkCancelHelp();
			tabControl1 = new TabControl();
			tabPage3 = new TabPage();
			oreCompanies = new ObjectRefEdit();
			tabPage5 = new TabPage();
			columnsControl1 = new ColumnsControl();
			cbOnlyUniqueValues = new CheckBox();
			dateFromToRef1 = new UI.Controls.RefEdit.DateFromToRef();
			tabControl1.SuspendLayout();
			tabPage3.SuspendLayout();
			tabPage5.SuspendLayout();
			SuspendLayout();
			//
			// okCancelHelp1
			//
			okCancelHelp1.Dock = DockStyle.Bottom;
			okCancelHelp1.LinkVisible = true;
			okCancelHelp1.Location = new System.Drawing.Point(0, 700);
			okCancelHelp1.Margin = new Padding(1);
			okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
			okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
			okCancelHelp1.Name = "okCancelHelp1";
			okCancelHelp1.OkEnabled = true;
			okCancelHelp1.Size = new System.Drawing.Size(675, 46);
			okCancelHelp1.TabIndex = 14;
			//
			// tabControl1
			//
			tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			tabControl1.Controls.Add(tabPage3);
			tabControl1.Controls.Add(tabPage5);
			tabControl1.Location = new System.Drawing.Point(17, 146);
			tabControl1.Margin = new Padding(3, 2, 3, 2);
			tabControl1.Name = "tabControl1";
			tabControl1.SelectedIndex = 0;
			tabControl1.Size = new System.Drawing.Size(641, 550);
			tabControl1.TabIndex = 15;
			//
			// tabPage3
			//
			tabPage3.Controls.Add(oreCompanies);
			tabPage3.Location = new System.Drawing.Point(4, 25);
			tabPage3.Margin = new Padding(3, 2, 3, 2);
			tabPage3.Name = "tabPage3";
			tabPage3.Size = new System.Drawing.Size(633, 521);
			tabPage3.TabIndex = 2;
			tabPage3.Text = "Компании";
			tabPage3.UseVisualStyleBackColor = true;
			//
			// oreCompanies
			//
			oreCompanies.Dock = DockStyle.Fill;
			oreCompanies.Location = new System.Drawing.Point(0, 0);
			oreCompanies.Margin = new Padding(0);
			oreCompanies.Name = "oreCompanies";
			oreCompanies.Size = new System.Drawing.Size(633, 521);
			oreCompanies.TabIndex = 0;
			//
			// tabPage5
			//
			tabPage5.Controls.Add(columnsControl1);
			tabPage5.Location = new System.Drawing.Point(4, 25);
			tabPage5.Margin = new Padding(3, 2, 3, 2);
			tabPage5.Name = "tabPage5";
			tabPage5.Size = new System.Drawing.Size(633, 537);
			tabPage5.TabIndex = 4;
			tabPage5.Text = "Поля";
			tabPage5.UseVisualStyleBackColor = true;
			//
			// columnsControl1
			//
			columnsControl1.CodesSource = InputSource.UI;
			columnsControl1.ColsetsVisible = true;
			columnsControl1.DisplayMember = HeaderTypes.Default;
			columnsControl1.Dock = DockStyle.Fill;
			columnsControl1.FieldsProvider = null;
			columnsControl1.HeaderCase = HeaderCaseEnum.Default;
			columnsControl1.LoadedFields = null;
			columnsControl1.Location = new System.Drawing.Point(0, 0);
			columnsControl1.Margin = new Padding(5);
			columnsControl1.Name = "columnsControl1";
			columnsControl1.Size = new System.Drawing.Size(633, 537);
			columnsControl1.TabIndex = 0;
			columnsControl1.UseTips = true;
			columnsControl1.Worksheet = null;
			//
			// cbOnlyUniqueValues
			//
			cbOnlyUniqueValues.AutoSize = true;
			cbOnlyUniqueValues.Location = new System.Drawing.Point(20, 118);
			cbOnlyUniqueValues.Margin = new Padding(4);
			cbOnlyUniqueValues.Name = "cbOnlyUniqueValues";
			cbOnlyUniqueValues.Size = new System.Drawing.Size(447, 20);
			cbOnlyUniqueValues.TabIndex = 16;
			cbOnlyUniqueValues.Text = "Выводить значения мультипликаторов только в дни их расчёта";
			cbOnlyUniqueValues.UseVisualStyleBackColor = true;
			//
			// dateFromToRef1
			//
			dateFromToRef1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			dateFromToRef1.Location = new System.Drawing.Point(20, 6);
			dateFromToRef1.Margin = new Padding(3, 2, 3, 2);
			dateFromToRef1.Name = "dateFromToRef1";
			dateFromToRef1.Size = new System.Drawing.Size(638, 102);
			dateFromToRef1.TabIndex = 17;
			//
			// MultipliersSettingsForm
			//
			AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(675, 746);
			Controls.Add(dateFromToRef1);
			Controls.Add(cbOnlyUniqueValues);
			Controls.Add(tabControl1);
			Controls.Add(okCancelHelp1);
			Margin = new Padding(4);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "MultipliersSettingsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = "Мультипликаторы";
			tabControl1.ResumeLayout(false);
			tabPage3.ResumeLayout(false);
			tabPage5.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();

		}
	}
}
