namespace RennoTra.Forms
{
    partial class SecQualifierForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupDepth;
        private System.Windows.Forms.RadioButton rbThird;
        private System.Windows.Forms.RadioButton rbSecond;
        private System.Windows.Forms.RadioButton rbFirst;
        private UI.Controls.OkCancelHelp okCancelHelp1;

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
            this.groupDepth = new System.Windows.Forms.GroupBox();
            this.rbThird = new System.Windows.Forms.RadioButton();
            this.rbSecond = new System.Windows.Forms.RadioButton();
            this.rbFirst = new System.Windows.Forms.RadioButton();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.groupDepth.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupDepth
            // 
            this.groupDepth.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupDepth.Controls.Add(this.rbThird);
            this.groupDepth.Controls.Add(this.rbSecond);
            this.groupDepth.Controls.Add(this.rbFirst);
            this.groupDepth.Location = new System.Drawing.Point(20, 20);
            this.groupDepth.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupDepth.Name = "groupDepth";
            this.groupDepth.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.groupDepth.Size = new System.Drawing.Size(603, 145);
            this.groupDepth.TabIndex = 0;
            this.groupDepth.TabStop = false;
            this.groupDepth.Text = "Детализация";
            // 
            // rbThird
            // 
            this.rbThird.AutoSize = true;
            this.rbThird.Checked = true;
            this.rbThird.Location = new System.Drawing.Point(10, 105);
            this.rbThird.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbThird.Name = "rbThird";
            this.rbThird.Size = new System.Drawing.Size(323, 24);
            this.rbThird.TabIndex = 2;
            this.rbThird.TabStop = true;
            this.rbThird.Text = "Fintool Type, Security Type, Security Kind";
            this.rbThird.UseVisualStyleBackColor = true;
            // 
            // rbSecond
            // 
            this.rbSecond.AutoSize = true;
            this.rbSecond.Location = new System.Drawing.Point(10, 68);
            this.rbSecond.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbSecond.Name = "rbSecond";
            this.rbSecond.Size = new System.Drawing.Size(223, 24);
            this.rbSecond.TabIndex = 1;
            this.rbSecond.Text = "Fintool Type, Security Type";
            this.rbSecond.UseVisualStyleBackColor = true;
            // 
            // rbFirst
            // 
            this.rbFirst.AutoSize = true;
            this.rbFirst.Location = new System.Drawing.Point(10, 31);
            this.rbFirst.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rbFirst.Name = "rbFirst";
            this.rbFirst.Size = new System.Drawing.Size(120, 24);
            this.rbFirst.TabIndex = 0;
            this.rbFirst.Text = "Fintool Type";
            this.rbFirst.UseVisualStyleBackColor = true;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 169);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 57);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(500, 57);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(640, 57);
            this.okCancelHelp1.TabIndex = 15;
            // 
            // SecQualifierForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 226);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.groupDepth);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecQualifierForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Классификатор инструментов";
            this.groupDepth.ResumeLayout(false);
            this.groupDepth.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
