namespace RennoTra.Forms
{
    partial class ObjectsPeriodFieldsSettingsForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageParams = new System.Windows.Forms.TabPage();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.objectRefEdit1 = new RennoTra.Forms.ObjectRefEdit();
            this.tabPageFields = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new RennoTra.Forms.ColumnsControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl.SuspendLayout();
            this.tabPageParams.SuspendLayout();
            this.tabPageFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageParams);
            this.tabControl.Controls.Add(this.tabPageFields);
            this.tabControl.Location = new System.Drawing.Point(7, 6);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(596, 547);
            this.tabControl.TabIndex = 0;
            // 
            // tabPageParams
            // 
            this.tabPageParams.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageParams.Controls.Add(this.dateFromToRef1);
            this.tabPageParams.Controls.Add(this.objectRefEdit1);
            this.tabPageParams.Location = new System.Drawing.Point(4, 25);
            this.tabPageParams.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageParams.Name = "tabPageParams";
            this.tabPageParams.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageParams.Size = new System.Drawing.Size(588, 518);
            this.tabPageParams.TabIndex = 0;
            this.tabPageParams.Text = "Параметры";
            // 
            // dateFromToRef1
            // 
            this.dateFromToRef1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateFromToRef1.Location = new System.Drawing.Point(7, 6);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Settings = null;
            this.dateFromToRef1.Size = new System.Drawing.Size(574, 110);
            this.dateFromToRef1.TabIndex = 2;
            // 
            // objectRefEdit1
            // 
            this.objectRefEdit1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.objectRefEdit1.Location = new System.Drawing.Point(2, 122);
            this.objectRefEdit1.Margin = new System.Windows.Forms.Padding(4);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new System.Drawing.Size(584, 398);
            this.objectRefEdit1.TabIndex = 1;
            // 
            // tabPageFields
            // 
            this.tabPageFields.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFields.Controls.Add(this.columnsControl1);
            this.tabPageFields.Location = new System.Drawing.Point(4, 25);
            this.tabPageFields.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Name = "tabPageFields";
            this.tabPageFields.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Size = new System.Drawing.Size(588, 518);
            this.tabPageFields.TabIndex = 1;
            this.tabPageFields.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = RennoTra.Forms.InputSource.UI;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Name;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.Location = new System.Drawing.Point(4, 4);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(580, 510);
            this.columnsControl1.TabIndex = 0;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(7, 552);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(597, 46);
            this.okCancelHelp1.TabIndex = 1;
            // 
            // DefaultsSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(611, 604);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1592, 1093);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(552, 576);
            this.Name = "DefaultsSettingsForm";
            this.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Дефолты";
            this.tabControl.ResumeLayout(false);
            this.tabPageParams.ResumeLayout(false);
            this.tabPageFields.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageParams;
        private System.Windows.Forms.TabPage tabPageFields;
        private ColumnsControl columnsControl1;
        private ObjectRefEdit objectRefEdit1;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;

    }
}
