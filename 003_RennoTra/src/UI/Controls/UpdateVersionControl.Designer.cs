namespace RennoTra.UI.Controls
{
    partial class UpdateVersionControl
    {
        /// <summary>
        /// Требуется переменная конструктора.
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

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gbVersion = new System.Windows.Forms.GroupBox();
            this.cmdDownload = new System.Windows.Forms.Button();
            this.txtDescr = new System.Windows.Forms.TextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.gbVersion.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbVersion
            // 
            this.gbVersion.Controls.Add(this.cmdDownload);
            this.gbVersion.Controls.Add(this.txtDescr);
            this.gbVersion.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbVersion.Location = new System.Drawing.Point(0, 0);
            this.gbVersion.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gbVersion.Name = "gbVersion";
            this.gbVersion.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gbVersion.Size = new System.Drawing.Size(785, 140);
            this.gbVersion.TabIndex = 1;
            this.gbVersion.TabStop = false;
            this.gbVersion.Text = "groupBox1";
            // 
            // cmdDownload
            // 
            this.cmdDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDownload.Image = global::RennoTra.RS.download_update;
            this.cmdDownload.Location = new System.Drawing.Point(690, 26);
            this.cmdDownload.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmdDownload.Name = "cmdDownload";
            this.cmdDownload.Size = new System.Drawing.Size(90, 100);
            this.cmdDownload.TabIndex = 1;
            this.cmdDownload.UseVisualStyleBackColor = true;
            // 
            // txtDescr
            // 
            this.txtDescr.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDescr.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtDescr.Location = new System.Drawing.Point(7, 26);
            this.txtDescr.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.txtDescr.Multiline = true;
            this.txtDescr.Name = "txtDescr";
            this.txtDescr.ReadOnly = true;
            this.txtDescr.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDescr.Size = new System.Drawing.Size(676, 100);
            this.txtDescr.TabIndex = 0;
            // 
            // UpdateVersionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbVersion);
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "TemplatesVersionControl";
            this.Size = new System.Drawing.Size(785, 140);
            this.gbVersion.ResumeLayout(false);
            this.gbVersion.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox gbVersion;
        private System.Windows.Forms.Button cmdDownload;
        private System.Windows.Forms.TextBox txtDescr;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
