namespace RennoTra.UI.Controls
{
    partial class ReportTypePicker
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
            this.rbReportTypeSimple = new System.Windows.Forms.RadioButton();
            this.rbReportTypeExtended = new System.Windows.Forms.RadioButton();
            this.rbReportTypeBank = new System.Windows.Forms.RadioButton();
            this.rbReportTypeCustom = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbReportTypeSimple);
            this.groupBox1.Controls.Add(this.rbReportTypeExtended);
            this.groupBox1.Controls.Add(this.rbReportTypeBank);
            this.groupBox1.Controls.Add(this.rbReportTypeCustom);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(453, 64);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Тип отчетности";
            // 
            // rbReportTypeSimple
            // 
            this.rbReportTypeSimple.AutoSize = true;
            this.rbReportTypeSimple.Location = new System.Drawing.Point(5, 22);
            this.rbReportTypeSimple.Margin = new System.Windows.Forms.Padding(4, 4, 2, 2);
            this.rbReportTypeSimple.Name = "rbReportTypeSimple";
            this.rbReportTypeSimple.Size = new System.Drawing.Size(102, 20);
            this.rbReportTypeSimple.TabIndex = 5;
            this.rbReportTypeSimple.TabStop = true;
            this.rbReportTypeSimple.Text = "Сокращённая";
            this.rbReportTypeSimple.UseVisualStyleBackColor = true;
            // 
            // rbReportTypeExtended
            // 
            this.rbReportTypeExtended.AutoSize = true;
            this.rbReportTypeExtended.Location = new System.Drawing.Point(113, 22);
            this.rbReportTypeExtended.Margin = new System.Windows.Forms.Padding(4, 4, 2, 2);
            this.rbReportTypeExtended.Name = "rbReportTypeExtended";
            this.rbReportTypeExtended.Size = new System.Drawing.Size(101, 20);
            this.rbReportTypeExtended.TabIndex = 6;
            this.rbReportTypeExtended.TabStop = true;
            this.rbReportTypeExtended.Text = "Расширенная";
            this.rbReportTypeExtended.UseVisualStyleBackColor = true;
            // 
            // rbReportTypeBank
            // 
            this.rbReportTypeBank.AutoSize = true;
            this.rbReportTypeBank.Location = new System.Drawing.Point(220, 22);
            this.rbReportTypeBank.Margin = new System.Windows.Forms.Padding(4, 4, 2, 2);
            this.rbReportTypeBank.Name = "rbReportTypeBank";
            this.rbReportTypeBank.Size = new System.Drawing.Size(93, 20);
            this.rbReportTypeBank.TabIndex = 7;
            this.rbReportTypeBank.TabStop = true;
            this.rbReportTypeBank.Text = "Банковская";
            this.rbReportTypeBank.UseVisualStyleBackColor = true;
            // 
            // rbReportTypeCustom
            // 
            this.rbReportTypeCustom.AutoSize = true;
            this.rbReportTypeCustom.Location = new System.Drawing.Point(319, 22);
            this.rbReportTypeCustom.Margin = new System.Windows.Forms.Padding(4, 4, 2, 2);
            this.rbReportTypeCustom.Name = "rbReportTypeCustom";
            this.rbReportTypeCustom.Size = new System.Drawing.Size(129, 20);
            this.rbReportTypeCustom.TabIndex = 8;
            this.rbReportTypeCustom.TabStop = true;
            this.rbReportTypeCustom.Text = "Пользовательская";
            this.rbReportTypeCustom.UseVisualStyleBackColor = true;
            // 
            // ReportTypePicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ReportTypePicker";
            this.Size = new System.Drawing.Size(453, 64);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbReportTypeSimple;
        private System.Windows.Forms.RadioButton rbReportTypeExtended;
        private System.Windows.Forms.RadioButton rbReportTypeBank;
        private System.Windows.Forms.RadioButton rbReportTypeCustom;
    }
}
