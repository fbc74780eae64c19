namespace RennoTra.Forms
{
    partial class CompanyGroupsSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.dtpActualDate = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.oreCompanies = new RennoTra.Forms.ObjectRefEdit();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.mainTabPage = new System.Windows.Forms.TabPage();
            this.resultTypeIdComboRef = new RennoTra.UI.Controls.RefEdit.ComboRef();
            this.label4 = new System.Windows.Forms.Label();
            this.columnsTabPage = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new ColumnsControl();
            this.tabControl1.SuspendLayout();
            this.mainTabPage.SuspendLayout();
            this.columnsTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // dtpActualDate
            // 
            this.dtpActualDate.Checked = false;
            this.dtpActualDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpActualDate.Location = new System.Drawing.Point(162, 11);
            this.dtpActualDate.Margin = new System.Windows.Forms.Padding(4);
            this.dtpActualDate.Name = "dtpActualDate";
            this.dtpActualDate.ShowCheckBox = true;
            this.dtpActualDate.Size = new System.Drawing.Size(153, 22);
            this.dtpActualDate.TabIndex = 18;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 16);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(136, 16);
            this.label2.TabIndex = 19;
            this.label2.Text = "Дата актуальности:";
            // 
            // oreCompanies
            // 
            this.oreCompanies.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.oreCompanies.AutoSize = true;
            this.oreCompanies.Location = new System.Drawing.Point(9, 118);
            this.oreCompanies.Margin = new System.Windows.Forms.Padding(4);
            this.oreCompanies.Name = "oreCompanies";
            this.oreCompanies.Size = new System.Drawing.Size(649, 403);
            this.oreCompanies.TabIndex = 20;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 557);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(682, 46);
            this.okCancelHelp1.TabIndex = 22;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.mainTabPage);
            this.tabControl1.Controls.Add(this.columnsTabPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(682, 557);
            this.tabControl1.TabIndex = 25;
            // 
            // mainTabPage
            // 
            this.mainTabPage.Controls.Add(this.resultTypeIdComboRef);
            this.mainTabPage.Controls.Add(this.label4);
            this.mainTabPage.Controls.Add(this.label2);
            this.mainTabPage.Controls.Add(this.oreCompanies);
            this.mainTabPage.Controls.Add(this.dtpActualDate);
            this.mainTabPage.Location = new System.Drawing.Point(4, 25);
            this.mainTabPage.Name = "mainTabPage";
            this.mainTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.mainTabPage.Size = new System.Drawing.Size(674, 528);
            this.mainTabPage.TabIndex = 0;
            this.mainTabPage.Text = "Компании";
            this.mainTabPage.UseVisualStyleBackColor = true;
            // 
            // resultTypeIdComboRef
            // 
            this.resultTypeIdComboRef.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultTypeIdComboRef.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.resultTypeIdComboRef.Location = new System.Drawing.Point(9, 74);
            this.resultTypeIdComboRef.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.resultTypeIdComboRef.Name = "resultTypeIdComboRef";
            this.resultTypeIdComboRef.NullText = "<пусто>";
            this.resultTypeIdComboRef.Size = new System.Drawing.Size(649, 28);
            this.resultTypeIdComboRef.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.resultTypeIdComboRef.SplitWidth = 50F;
            this.resultTypeIdComboRef.TabIndex = 31;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(9, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(115, 16);
            this.label4.TabIndex = 30;
            this.label4.Text = "Тип результата:";
            // 
            // columnsTabPage
            // 
            this.columnsTabPage.Controls.Add(this.columnsControl1);
            this.columnsTabPage.Location = new System.Drawing.Point(4, 25);
            this.columnsTabPage.Name = "columnsTabPage";
            this.columnsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.columnsTabPage.Size = new System.Drawing.Size(674, 528);
            this.columnsTabPage.TabIndex = 1;
            this.columnsTabPage.Text = "Поля";
            this.columnsTabPage.UseVisualStyleBackColor = true;
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.ColsetsVisible = true;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Rus;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = RennoTra.Models.HeaderCaseEnum.Common;
            this.columnsControl1.Location = new System.Drawing.Point(3, 3);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(4);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(668, 522);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = true;
            // 
            // CompanyGroupsSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 603);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.okCancelHelp1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 550);
            this.Name = "CompanyGroupsSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Группы компаний по ID";
            this.tabControl1.ResumeLayout(false);
            this.mainTabPage.ResumeLayout(false);
            this.mainTabPage.PerformLayout();
            this.columnsTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DateTimePicker dtpActualDate;
        private System.Windows.Forms.Label label2;
        private RennoTra.Forms.ObjectRefEdit oreCompanies;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage mainTabPage;
        private System.Windows.Forms.TabPage columnsTabPage;
        private ColumnsControl columnsControl1;
        private UI.Controls.RefEdit.ComboRef resultTypeIdComboRef;
        private System.Windows.Forms.Label label4;
    }
}
