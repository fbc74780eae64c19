namespace RennoTra.Forms
{
    partial class ClassificationCodesSettingsForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbCountries = new System.Windows.Forms.RadioButton();
            this.rbEmitents = new System.Windows.Forms.RadioButton();
            this.rbInstruments = new System.Windows.Forms.RadioButton();
            this.rbAll = new System.Windows.Forms.RadioButton();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbCategories = new System.Windows.Forms.RadioButton();
            this.rbClassificators = new System.Windows.Forms.RadioButton();
            this.cbGroupsOnly = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.rbCountries);
            this.groupBox1.Controls.Add(this.rbEmitents);
            this.groupBox1.Controls.Add(this.rbInstruments);
            this.groupBox1.Controls.Add(this.rbAll);
            this.groupBox1.Location = new System.Drawing.Point(12, 119);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(432, 139);
            this.groupBox1.TabIndex = 18;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Выбрать объект типизации:";
            // 
            // rbCountries
            // 
            this.rbCountries.AutoSize = true;
            this.rbCountries.Location = new System.Drawing.Point(12, 107);
            this.rbCountries.Margin = new System.Windows.Forms.Padding(4);
            this.rbCountries.Name = "rbCountries";
            this.rbCountries.Size = new System.Drawing.Size(97, 20);
            this.rbCountries.TabIndex = 3;
            this.rbCountries.TabStop = true;
            this.rbCountries.Text = "Для стран";
            this.rbCountries.UseVisualStyleBackColor = true;
            // 
            // rbEmitents
            // 
            this.rbEmitents.AutoSize = true;
            this.rbEmitents.Location = new System.Drawing.Point(12, 80);
            this.rbEmitents.Margin = new System.Windows.Forms.Padding(4);
            this.rbEmitents.Name = "rbEmitents";
            this.rbEmitents.Size = new System.Drawing.Size(130, 20);
            this.rbEmitents.TabIndex = 2;
            this.rbEmitents.TabStop = true;
            this.rbEmitents.Text = "Для эмитентов";
            this.rbEmitents.UseVisualStyleBackColor = true;
            // 
            // rbInstruments
            // 
            this.rbInstruments.AutoSize = true;
            this.rbInstruments.Location = new System.Drawing.Point(12, 52);
            this.rbInstruments.Margin = new System.Windows.Forms.Padding(4);
            this.rbInstruments.Name = "rbInstruments";
            this.rbInstruments.Size = new System.Drawing.Size(153, 20);
            this.rbInstruments.TabIndex = 1;
            this.rbInstruments.TabStop = true;
            this.rbInstruments.Text = "Для инструментов";
            this.rbInstruments.UseVisualStyleBackColor = true;
            // 
            // rbAll
            // 
            this.rbAll.AutoSize = true;
            this.rbAll.Checked = true;
            this.rbAll.Location = new System.Drawing.Point(12, 23);
            this.rbAll.Margin = new System.Windows.Forms.Padding(4);
            this.rbAll.Name = "rbAll";
            this.rbAll.Size = new System.Drawing.Size(56, 20);
            this.rbAll.TabIndex = 0;
            this.rbAll.TabStop = true;
            this.rbAll.Text = "Все";
            this.rbAll.UseVisualStyleBackColor = true;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 301);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(457, 46);
            this.okCancelHelp1.TabIndex = 20;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbCategories);
            this.groupBox2.Controls.Add(this.rbClassificators);
            this.groupBox2.Location = new System.Drawing.Point(12, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(432, 100);
            this.groupBox2.TabIndex = 21;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Выбрать вид типизции";
            // 
            // rbCategories
            // 
            this.rbCategories.AutoSize = true;
            this.rbCategories.Location = new System.Drawing.Point(12, 59);
            this.rbCategories.Name = "rbCategories";
            this.rbCategories.Size = new System.Drawing.Size(101, 20);
            this.rbCategories.TabIndex = 1;
            this.rbCategories.TabStop = true;
            this.rbCategories.Text = "Категории";
            this.rbCategories.UseVisualStyleBackColor = true;
            // 
            // rbClassificators
            // 
            this.rbClassificators.AutoSize = true;
            this.rbClassificators.Location = new System.Drawing.Point(12, 29);
            this.rbClassificators.Name = "rbClassificators";
            this.rbClassificators.Size = new System.Drawing.Size(144, 20);
            this.rbClassificators.TabIndex = 0;
            this.rbClassificators.TabStop = true;
            this.rbClassificators.Text = "Классификаторы";
            this.rbClassificators.UseVisualStyleBackColor = true;
            // 
            // cbGroupsOnly
            // 
            this.cbGroupsOnly.AutoSize = true;
            this.cbGroupsOnly.Location = new System.Drawing.Point(12, 271);
            this.cbGroupsOnly.Name = "cbGroupsOnly";
            this.cbGroupsOnly.Size = new System.Drawing.Size(187, 21);
            this.cbGroupsOnly.TabIndex = 22;
            this.cbGroupsOnly.Text = "Вывести только группы";
            this.cbGroupsOnly.UseVisualStyleBackColor = true;
            // 
            // ClassificationCodesSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 347);
            this.Controls.Add(this.cbGroupsOnly);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClassificationCodesSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Классификаторы инструментов и эмитентов";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbEmitents;
        private System.Windows.Forms.RadioButton rbInstruments;
        private System.Windows.Forms.RadioButton rbAll;
        private RennoTra.UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.RadioButton rbCountries;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbCategories;
        private System.Windows.Forms.RadioButton rbClassificators;
        private System.Windows.Forms.CheckBox cbGroupsOnly;
    }
}
