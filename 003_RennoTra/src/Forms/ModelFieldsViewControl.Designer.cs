namespace RennoTra.Forms
{
    partial class ModelFieldsViewControl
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
            this.rbCodesNotes = new System.Windows.Forms.RadioButton();
            this.rbDescr = new System.Windows.Forms.RadioButton();
            this.rbCodes = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // rbCodesNotes
            // 
            this.rbCodesNotes.AutoSize = true;
            this.rbCodesNotes.Location = new System.Drawing.Point(3, 49);
            this.rbCodesNotes.Name = "rbCodesNotes";
            this.rbCodesNotes.Size = new System.Drawing.Size(215, 17);
            this.rbCodesNotes.TabIndex = 19;
            this.rbCodesNotes.Text = "Коды с описаниями  в комментариях";
            this.rbCodesNotes.UseVisualStyleBackColor = true;
            // 
            // rbDescr
            // 
            this.rbDescr.AutoSize = true;
            this.rbDescr.Location = new System.Drawing.Point(3, 26);
            this.rbDescr.Name = "rbDescr";
            this.rbDescr.Size = new System.Drawing.Size(108, 17);
            this.rbDescr.TabIndex = 18;
            this.rbDescr.Text = "Описания полей";
            this.rbDescr.UseVisualStyleBackColor = true;
            // 
            // rbCodes
            // 
            this.rbCodes.AutoSize = true;
            this.rbCodes.Checked = true;
            this.rbCodes.Location = new System.Drawing.Point(3, 3);
            this.rbCodes.Name = "rbCodes";
            this.rbCodes.Size = new System.Drawing.Size(85, 17);
            this.rbCodes.TabIndex = 17;
            this.rbCodes.TabStop = true;
            this.rbCodes.Text = "Коды полей";
            this.rbCodes.UseVisualStyleBackColor = true;
            // 
            // ModelFieldsViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbCodesNotes);
            this.Controls.Add(this.rbDescr);
            this.Controls.Add(this.rbCodes);
            this.Name = "ModelFieldsViewControl";
            this.Size = new System.Drawing.Size(225, 73);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RadioButton rbCodesNotes;
        private System.Windows.Forms.RadioButton rbDescr;
        private System.Windows.Forms.RadioButton rbCodes;
    }
}
