namespace RennoTra.Forms
{
    partial class CorpInvestClassSettingsForm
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
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.DateTimePicker dtActual;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelDates = new System.Windows.Forms.TableLayoutPanel();
            this.llFieldsDictionary = new System.Windows.Forms.LinkLabel();
            this.panelFromDate = new System.Windows.Forms.Panel();
            this.dtDate = new System.Windows.Forms.DateTimePicker();
            this.lblDate = new System.Windows.Forms.Label();
            this.panelToDate = new System.Windows.Forms.Panel();
            this.lblTo = new System.Windows.Forms.Label();
            this.dtActual = new System.Windows.Forms.DateTimePicker();
            this.objectRefEdit1 = new ObjectRefEdit();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.rbQuality1 = new System.Windows.Forms.RadioButton();
            this.rbQuality2 = new System.Windows.Forms.RadioButton();
            this.rbQuality3 = new System.Windows.Forms.RadioButton();
            this.rbQuality4 = new System.Windows.Forms.RadioButton();
            this.rbQuality5 = new System.Windows.Forms.RadioButton();
            this.panelDates.SuspendLayout();
            this.panelFromDate.SuspendLayout();
            this.panelToDate.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelDates
            // 
            this.panelDates.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelDates.ColumnCount = 2;
            this.panelDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.panelDates.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.panelDates.Controls.Add(this.llFieldsDictionary, 0, 3);
            this.panelDates.Controls.Add(this.panelFromDate, 0, 0);
            this.panelDates.Controls.Add(this.panelToDate, 1, 0);
            this.panelDates.Controls.Add(this.objectRefEdit1, 0, 2);
            this.panelDates.Controls.Add(this.panel1, 0, 1);
            this.panelDates.Location = new System.Drawing.Point(7, 6);
            this.panelDates.Margin = new System.Windows.Forms.Padding(0);
            this.panelDates.Name = "panelDates";
            this.panelDates.RowCount = 4;
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.panelDates.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
            this.panelDates.Size = new System.Drawing.Size(595, 524);
            this.panelDates.TabIndex = 12;
            // 
            // llFieldsDictionary
            // 
            this.llFieldsDictionary.AutoSize = true;
            this.llFieldsDictionary.Location = new System.Drawing.Point(4, 494);
            this.llFieldsDictionary.Margin = new System.Windows.Forms.Padding(4, 7, 4, 0);
            this.llFieldsDictionary.Name = "llFieldsDictionary";
            this.llFieldsDictionary.Size = new System.Drawing.Size(253, 16);
            this.llFieldsDictionary.TabIndex = 16;
            this.llFieldsDictionary.TabStop = true;
            this.llFieldsDictionary.Text = "Выгрузить на лист справочник полей";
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
            this.panelFromDate.Size = new System.Drawing.Size(289, 29);
            this.panelFromDate.TabIndex = 0;
            // 
            // dtDate
            // 
            this.dtDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtDate.Checked = false;
            this.dtDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtDate.Location = new System.Drawing.Point(116, 4);
            this.dtDate.Margin = new System.Windows.Forms.Padding(4);
            this.dtDate.Name = "dtDate";
            this.dtDate.Size = new System.Drawing.Size(172, 22);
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
            this.panelToDate.Controls.Add(this.lblTo);
            this.panelToDate.Controls.Add(this.dtActual);
            this.panelToDate.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelToDate.Location = new System.Drawing.Point(301, 4);
            this.panelToDate.Margin = new System.Windows.Forms.Padding(4);
            this.panelToDate.Name = "panelToDate";
            this.panelToDate.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.panelToDate.Size = new System.Drawing.Size(290, 29);
            this.panelToDate.TabIndex = 1;
            // 
            // lblTo
            // 
            this.lblTo.AutoSize = true;
            this.lblTo.Location = new System.Drawing.Point(11, 6);
            this.lblTo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(136, 16);
            this.lblTo.TabIndex = 8;
            this.lblTo.Text = "Дата актуальности:";
            // 
            // dtActual
            // 
            this.dtActual.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dtActual.Checked = false;
            this.dtActual.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtActual.Location = new System.Drawing.Point(163, 4);
            this.dtActual.Margin = new System.Windows.Forms.Padding(4);
            this.dtActual.Name = "dtActual";
            this.dtActual.Size = new System.Drawing.Size(125, 22);
            this.dtActual.TabIndex = 9;
            // 
            // objectRefEdit1
            // 
            this.panelDates.SetColumnSpan(this.objectRefEdit1, 2);
            this.objectRefEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectRefEdit1.Location = new System.Drawing.Point(5, 79);
            this.objectRefEdit1.Margin = new System.Windows.Forms.Padding(5);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new System.Drawing.Size(585, 403);
            this.objectRefEdit1.TabIndex = 2;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(7, 531);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(595, 46);
            this.okCancelHelp1.TabIndex = 13;
            // 
            // panel1
            // 
            this.panelDates.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.rbQuality5);
            this.panel1.Controls.Add(this.rbQuality4);
            this.panel1.Controls.Add(this.rbQuality3);
            this.panel1.Controls.Add(this.rbQuality2);
            this.panel1.Controls.Add(this.rbQuality1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 40);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(589, 31);
            this.panel1.TabIndex = 17;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(228, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Категория качества контрагента:";
            // 
            // rbQuality1
            // 
            this.rbQuality1.AutoSize = true;
            this.rbQuality1.Checked = true;
            this.rbQuality1.Location = new System.Drawing.Point(238, 5);
            this.rbQuality1.Name = "rbQuality1";
            this.rbQuality1.Size = new System.Drawing.Size(39, 20);
            this.rbQuality1.TabIndex = 1;
            this.rbQuality1.TabStop = true;
            this.rbQuality1.Text = "1";
            this.rbQuality1.UseVisualStyleBackColor = true;
            // 
            // rbQuality2
            // 
            this.rbQuality2.AutoSize = true;
            this.rbQuality2.Location = new System.Drawing.Point(283, 5);
            this.rbQuality2.Name = "rbQuality2";
            this.rbQuality2.Size = new System.Drawing.Size(39, 20);
            this.rbQuality2.TabIndex = 2;
            this.rbQuality2.Text = "2";
            this.rbQuality2.UseVisualStyleBackColor = true;
            // 
            // rbQuality3
            // 
            this.rbQuality3.AutoSize = true;
            this.rbQuality3.Location = new System.Drawing.Point(328, 5);
            this.rbQuality3.Name = "rbQuality3";
            this.rbQuality3.Size = new System.Drawing.Size(39, 20);
            this.rbQuality3.TabIndex = 3;
            this.rbQuality3.Text = "3";
            this.rbQuality3.UseVisualStyleBackColor = true;
            // 
            // rbQuality4
            // 
            this.rbQuality4.AutoSize = true;
            this.rbQuality4.Location = new System.Drawing.Point(373, 5);
            this.rbQuality4.Name = "rbQuality4";
            this.rbQuality4.Size = new System.Drawing.Size(39, 20);
            this.rbQuality4.TabIndex = 4;
            this.rbQuality4.Text = "4";
            this.rbQuality4.UseVisualStyleBackColor = true;
            // 
            // rbQuality5
            // 
            this.rbQuality5.AutoSize = true;
            this.rbQuality5.Location = new System.Drawing.Point(418, 5);
            this.rbQuality5.Name = "rbQuality5";
            this.rbQuality5.Size = new System.Drawing.Size(39, 20);
            this.rbQuality5.TabIndex = 5;
            this.rbQuality5.Text = "5";
            this.rbQuality5.UseVisualStyleBackColor = true;
            // 
            // CorpInvestClassSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(609, 583);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.panelDates);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(1591, 1087);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(551, 572);
            this.Name = "CorpInvestClassSettingsForm";
            this.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Инвестиционный класс";
            this.panelDates.ResumeLayout(false);
            this.panelDates.PerformLayout();
            this.panelFromDate.ResumeLayout(false);
            this.panelFromDate.PerformLayout();
            this.panelToDate.ResumeLayout(false);
            this.panelToDate.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
        private ObjectRefEdit objectRefEdit1;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.LinkLabel llFieldsDictionary;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbQuality5;
        private System.Windows.Forms.RadioButton rbQuality4;
        private System.Windows.Forms.RadioButton rbQuality3;
        private System.Windows.Forms.RadioButton rbQuality2;
        private System.Windows.Forms.RadioButton rbQuality1;
    }
}
