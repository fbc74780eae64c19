/*
 * Shows a non-modal dialog where the user picks object codes, an output location and, when the
 * settings support it, fields. Each of the three editors gets its own share of the incoming
 * settings. When OK is pressed, GetSettings merges their settings, CheckSettings validates the
 * result, and the result goes to OnSuccess through TryValidate. ObjectLoader, and the ResolveCache
 * and SetColumns calls, configure the editors; ObjectLoader must be set before InitForm, which
 * shows the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Caches;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    public class SelectObjectsForm : BaseNonmodalForm, ISelectObjectsForm
    {
        private System.ComponentModel.IContainer components;
        private ToolTip toolTip;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private ColumnsControl columnsControl1;
        private ObjectRefEdit objectRefEdit1;
        private OutputRefEdit outputRefEdit1;
        private OkCancelHelp okCancelHelp1;

        #region ISelectObjectsForm

        public Func<IEnumerable<TypedId>, IEnumerable<FindResultItem>> ObjectLoader { get; set; }

        public void ResolveCache<T>() where T : ITypedCache
        {
            // Its CacheType later picks which warning text CheckSettings shows.
            objectRefEdit1.ResolveCache<T>(false);
        }

        public Action<GenericAddressSettings, object> OnSuccess { get; set; }
        
        public SelectObjectsForm(IEfirContainer requirements, IUniversalFieldsProvider fieldsProvider)
        : base(requirements)
        {
            InitializeComponent();

            // This is set once here, so columns loaded through SetColumns can use the provider.
            columnsControl1.FieldsProvider = fieldsProvider;

            // OnSuccess is read only when OK is pressed, so it may be assigned after construction.
            okCancelHelp1.OnOk += () => TryValidate(GetSettings, CheckSettings, OnSuccess);
        }

        public void InitForm(GenericAddressSettings settings, object worksheet)
        {
            // This is set before the worksheet and settings, so the output editor gets the form's
            // EditMode first.
            outputRefEdit1.EditMode = EditMode;
            // All three editors are bound to the same worksheet.
            CommonFunc.SetWorksheet(new IWorksheet[] { objectRefEdit1, outputRefEdit1, columnsControl1 }, worksheet);

            // ObjectLoader is copied here, so it must be set before InitForm. Later changes to the
            // property don't reach the ref edit.
            objectRefEdit1.ObjectLoader = ObjectLoader;
            objectRefEdit1.Settings = settings;
            // This is null when the settings don't implement IOutput.
            outputRefEdit1.Settings = settings as IOutput;

            // Without IFieldsSettings the Fields tab is removed for good. A later InitForm with
            // field settings on the same form won't bring it back.
            if (settings is IFieldsSettings)
            {
                columnsControl1.Settings = settings;
            }
            else
            {
                tabControl1.TabPages.Remove(tabPage2);
            }

            ShowForm(worksheet);
        }

        public void SetColumns<T>(Func<BaseColumns, bool> filter = null)
        {
            // The filter is passed through unchanged; with the default null, this method adds no
            // filter of its own.
            columnsControl1.LoadColumnsInBackgroundAsync<T>(filter);
        }

        public bool CheckSettings(GenericAddressSettings settings)
        {
            // Any code at all passes, whatever the cache type.
            if (settings.Codes.HasAny())
            {
                return true;
            }

            // Any cache type other than Instrument or Index is reported as missing companies.
            string msg = objectRefEdit1.CacheType == CacheType.Instrument ? "Не выбран ни один инструмент" : 
                         objectRefEdit1.CacheType == CacheType.Index ? "Не выбран ни один индекс" : "Не выбрана ни одна компания";
            ShowWarning(msg);
            // This false result stops the OK flow and shows the warning instead of calling
            // OnSuccess.
            return false;
        }

        public GenericAddressSettings GetSettings()
        {
            // Returns null when the combined result isn't GenericAddressSettings.
            return CommonFunc.CombineSettings(objectRefEdit1.Settings, columnsControl1.Settings, outputRefEdit1.Settings) as GenericAddressSettings;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // Only the tooltip is registered in components, so this disposes it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The output editor sits at the top and the tabs fill the space below it. The
        /// OK/Cancel/Help bar is docked to the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new ToolTip(this.components);
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.objectRefEdit1 = new ObjectRefEdit();
            this.tabPage2 = new TabPage();
            this.columnsControl1 = new ColumnsControl();
            this.outputRefEdit1 = new OutputRefEdit();
            this.okCancelHelp1 = new OkCancelHelp();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();

            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new Point(9, 129);
            this.tabControl1.Margin = new Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(616, 480);
            this.tabControl1.TabIndex = 6;

            this.tabPage1.Controls.Add(this.objectRefEdit1);
            this.tabPage1.Location = new Point(4, 25);
            this.tabPage1.Margin = new Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new Padding(4);
            this.tabPage1.Size = new Size(608, 451);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Коды";
            this.tabPage1.UseVisualStyleBackColor = true;

            this.objectRefEdit1.Dock = DockStyle.Fill;
            this.objectRefEdit1.Location = new Point(4, 4);
            this.objectRefEdit1.Margin = new Padding(4);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new Size(600, 443);
            this.objectRefEdit1.TabIndex = 0;

            this.tabPage2.Controls.Add(this.columnsControl1);
            this.tabPage2.Location = new Point(4, 25);
            this.tabPage2.Margin = new Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new Padding(4);
            this.tabPage2.Size = new Size(658, 351);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Поля";
            this.tabPage2.UseVisualStyleBackColor = true;

            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.DisplayMember = default(HeaderTypes);
            this.columnsControl1.Dock = DockStyle.Fill;
            this.columnsControl1.Location = new Point(4, 4);
            this.columnsControl1.Margin = new Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new Size(650, 343);
            this.columnsControl1.TabIndex = 0;

            this.outputRefEdit1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.outputRefEdit1.Location = new Point(9, 10);
            this.outputRefEdit1.Margin = new Padding(3, 2, 3, 2);
            this.outputRefEdit1.Name = "outputRefEdit1";
            this.outputRefEdit1.Size = new Size(612, 113);
            this.outputRefEdit1.TabIndex = 7;

            this.okCancelHelp1.Dock = DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new Point(0, 607);
            this.okCancelHelp1.Margin = new Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new Size(0, 46);
            this.okCancelHelp1.MinimumSize = new Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new Size(632, 46);
            this.okCancelHelp1.TabIndex = 15;

            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(632, 653);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.outputRefEdit1);
            this.Controls.Add(this.tabControl1);
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(500, 500);
            this.Name = "SelectObjectsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Выберите или введите коды {objName}";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
