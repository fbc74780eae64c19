namespace RennoTra.Forms
{
    partial class FintoolListingSettingsForm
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

        private System.Windows.Forms.TableLayoutPanel panelDates;
        private System.Windows.Forms.Panel panelFromDate;
        private System.Windows.Forms.DateTimePicker dtDate;
        private System.Windows.Forms.Label lblDate;
        private System.Windows.Forms.Panel panelToDate;
        private System.Windows.Forms.CheckBox chWithStat;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelDates = new System.Windows.Forms.TableLayoutPanel();
            this.panelFromDate = new System.Windows.Forms.Panel();
            this.dtDate = new System.Windows.Forms.DateTimePicker();
            this.lblDate = new System.Windows.Forms.Label();
            this.panelToDate = new System.Windows.Forms.Panel();
            this.chWithStat = new System.Windows.Forms.CheckBox();
            this.objectRefEdit1 = new ObjectRefEdit();
            this.llFieldsDictionary = new System.Windows.Forms.LinkLabel();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.panelDates.SuspendLayout();
            this.panelFromDate.SuspendLayout();
            this.panelToDate.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDates
            // 
            this.panelDates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDates.ColumnCount = 2;
            this.panelDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.panelDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.panelDates.Controls.Add(this.panelFromDate, 0, 0);
            this.panelDates.Controls.Add(this.panelToDate, 1, 0);
            this.panelDates.Controls.Add(this.objectRefEdit1, 0, 1);
            this.panelDates.Location = new System.Drawing.Point(7, 6);
            this.panelDates.Margin = new System.Windows.Forms.Padding(0);
            this.panelDates.Name = "panelDates";
            this.panelDates.RowCount = 2;
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelDates.Size = new System.Drawing.Size(523, 409);
            this.panelDates.TabIndex = 12;
            // 
            // panelFromDate
            // 
            this.panelFromDate.Controls.Add(this.dtDate);
            this.panelFromDate.Controls.Add(this.lblDate);
            this.panelFromDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelFromDate.Location = new System.Drawing.Point(4, 4);
            this.panelFromDate.Margin = new System.Windows.Forms.Padding(4);
            this.panelFromDate.Name = "panelFromDate";
            this.panelFromDate.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.panelFromDate.Size = new System.Drawing.Size(246, 29);
            this.panelFromDate.TabIndex = 0;
            // 
            // dtDate
            // 
            this.dtDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtDate.Checked = false;
            this.dtDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtDate.Location = new System.Drawing.Point(116, 2);
            this.dtDate.Margin = new System.Windows.Forms.Padding(4);
            this.dtDate.Name = "dtDate";
            this.dtDate.ShowCheckBox = true;
            this.dtDate.Size = new System.Drawing.Size(130, 22);
            this.dtDate.TabIndex = 7;
            // 
            // lblDate
            // 
            this.lblDate.AutoSize = true;
            this.lblDate.Location = new System.Drawing.Point(3, 6);
            this.lblDate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblDate.Name = "lblDate";
            this.lblDate.Size = new System.Drawing.Size(99, 16);
            this.lblDate.TabIndex = 6;
            this.lblDate.Text = "Дата расчета:";
            // 
            // panelToDate
            // 
            this.panelToDate.Controls.Add(this.chWithStat);
            this.panelToDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelToDate.Location = new System.Drawing.Point(258, 4);
            this.panelToDate.Margin = new System.Windows.Forms.Padding(4);
            this.panelToDate.Name = "panelToDate";
            this.panelToDate.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.panelToDate.Size = new System.Drawing.Size(261, 29);
            this.panelToDate.TabIndex = 1;
            // 
            // chWithStat
            // 
            this.chWithStat.AutoSize = true;
            this.chWithStat.Location = new System.Drawing.Point(11, 4);
            this.chWithStat.Margin = new System.Windows.Forms.Padding(4);
            this.chWithStat.Name = "chWithStat";
            this.chWithStat.Size = new System.Drawing.Size(242, 20);
            this.chWithStat.TabIndex = 0;
            this.chWithStat.Text = "Вычислять торговую статистику";
            this.chWithStat.UseVisualStyleBackColor = true;
            // 
            // objectRefEdit1
            // 
            this.objectRefEdit1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDates.SetColumnSpan(this.objectRefEdit1, 2);
            this.objectRefEdit1.Location = new System.Drawing.Point(5, 42);
            this.objectRefEdit1.Margin = new System.Windows.Forms.Padding(5);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new System.Drawing.Size(513, 362);
            this.objectRefEdit1.TabIndex = 2;
            // 
            // llFieldsDictionary
            // 
            this.llFieldsDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.llFieldsDictionary.AutoSize = true;
            this.llFieldsDictionary.Location = new System.Drawing.Point(11, 422);
            this.llFieldsDictionary.Margin = new System.Windows.Forms.Padding(4, 7, 4, 0);
            this.llFieldsDictionary.Name = "llFieldsDictionary";
            this.llFieldsDictionary.Size = new System.Drawing.Size(253, 16);
            this.llFieldsDictionary.TabIndex = 17;
            this.llFieldsDictionary.TabStop = true;
            this.llFieldsDictionary.Text = "Выгрузить на лист справочник полей";
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(7, 439);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(523, 46);
            this.okCancelHelp1.TabIndex = 13;
            // 
            // FintoolListingSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(537, 491);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.panelDates);
            this.Controls.Add(this.llFieldsDictionary);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1593, 1089);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(520, 500);
            this.Name = "FintoolListingSettingsForm";
            this.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Уровень листинга и суммарные объемы торгов";
            this.panelDates.ResumeLayout(false);
            this.panelFromDate.ResumeLayout(false);
            this.panelFromDate.PerformLayout();
            this.panelToDate.ResumeLayout(false);
            this.panelToDate.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private ObjectRefEdit objectRefEdit1;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.LinkLabel llFieldsDictionary;
    }
}
