/*
 * Modal dialog for the table-header view and language options of an RsbuFieldsSettings object. The
 * caller's settings go to both child controls. When the dialog ends with OK, their edited values
 * are combined with the input into the returned object.
 */
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.UI;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    public class RsbuFieldsSettingsForm : BaseModalForm, IRsbuFieldsSettingsForm
    {
        private System.ComponentModel.IContainer components;
        private GroupBox groupBox1;
        private ModelFieldsViewControl modelFieldsViewControl1;
        private LanguageControl languageControl1;
        private OkCancelHelp okCancelHelp1;

        #region IRsbuFieldsSettingsForm

        /// <summary>
        /// Returns null when the dialog does not end with OK, so callers must treat null as cancel.
        /// Both controls get the same settings instance before the dialog is shown.
        /// </summary>
        public RsbuFieldsSettings SetAndGetSettings(RsbuFieldsSettings settings)
        {
            modelFieldsViewControl1.Settings = settings;
            languageControl1.Settings = settings;
            using (new FormDisposer(this))
            {
                return IsShowDialogOk()
                    ? CommonFunc.CombineSettings(settings, modelFieldsViewControl1.Settings, languageControl1.Settings)
                    : null;
            }
        }

        public RsbuFieldsSettingsForm()
        {
            InitializeComponent();
        }

        #endregion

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
            this.groupBox1 = new GroupBox();
            this.modelFieldsViewControl1 = new ModelFieldsViewControl();
            this.languageControl1 = new LanguageControl();
            this.okCancelHelp1 = new OkCancelHelp();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.modelFieldsViewControl1);
            this.groupBox1.Location = new Point(18, 18);
            this.groupBox1.Margin = new Padding(4, 5, 4, 5);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(4, 5, 4, 5);
            this.groupBox1.Size = new Size(467, 148);
            this.groupBox1.TabIndex = 19;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Вид заголовков таблицы";

            this.modelFieldsViewControl1.DenyComments = true;
            this.modelFieldsViewControl1.Location = new Point(9, 29);
            this.modelFieldsViewControl1.Margin = new Padding(6, 8, 6, 8);
            this.modelFieldsViewControl1.ModelFieldsView = default(ModelFieldsView);
            this.modelFieldsViewControl1.Name = "modelFieldsViewControl1";
            this.modelFieldsViewControl1.Settings = null;
            this.modelFieldsViewControl1.Size = new Size(320, 111);
            this.modelFieldsViewControl1.TabIndex = 19;

            this.languageControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.languageControl1.Location = new Point(18, 175);
            this.languageControl1.Margin = new Padding(6, 8, 6, 8);
            this.languageControl1.Name = "languageControl1";
            this.languageControl1.Settings = null;
            this.languageControl1.Size = new Size(467, 103);
            this.languageControl1.TabIndex = 20;
            this.languageControl1.WithCaption = true;

            this.okCancelHelp1.Dock = DockStyle.Bottom;
            this.okCancelHelp1.Location = new Point(0, 294);
            this.okCancelHelp1.MaximumSize = new Size(0, 57);
            this.okCancelHelp1.MinimumSize = new Size(500, 57);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new Size(504, 57);
            this.okCancelHelp1.TabIndex = 21;

            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(504, 351);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.languageControl1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RsbuFieldsSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Поля отчетности РСБУ";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
