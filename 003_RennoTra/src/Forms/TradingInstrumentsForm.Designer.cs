namespace RennoTra.Forms
{
    partial class TradingInstrumentsForm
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
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new RennoTra.Forms.ColumnsControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.includeArchiveCheckBox = new System.Windows.Forms.CheckBox();
            this.ftExchanges = new RennoTra.UI.Controls.FilteredTree();
            this.llExchanges = new System.Windows.Forms.LinkLabel();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.llTypes = new System.Windows.Forms.LinkLabel();
            this.ftTypes = new RennoTra.UI.Controls.FilteredTree();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Location = new System.Drawing.Point(5, 5);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.MinimumSize = new System.Drawing.Size(600, 400);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Padding = new System.Drawing.Point(0, 0);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(679, 500);
            this.tabControl1.TabIndex = 12;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.columnsControl1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(671, 471);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.NameHeader;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.Location = new System.Drawing.Point(4, 4);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(663, 463);
            this.columnsControl1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage2.Controls.Add(this.tableLayoutPanel1);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.tabPage2.Size = new System.Drawing.Size(671, 471);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Площадки";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.includeArchiveCheckBox, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ftExchanges, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.llExchanges, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(7, 6);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 16F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(657, 459);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // includeArchiveCheckBox
            // 
            this.includeArchiveCheckBox.AutoSize = true;
            this.includeArchiveCheckBox.Location = new System.Drawing.Point(4, 4);
            this.includeArchiveCheckBox.Margin = new System.Windows.Forms.Padding(4);
            this.includeArchiveCheckBox.Name = "includeArchiveCheckBox";
            this.includeArchiveCheckBox.Size = new System.Drawing.Size(151, 16);
            this.includeArchiveCheckBox.TabIndex = 1;
            this.includeArchiveCheckBox.Text = "включая архивные";
            this.includeArchiveCheckBox.UseVisualStyleBackColor = true;
            // 
            // ftExchanges
            // 
            this.ftExchanges.CodesSource = InputSource.None;
            this.ftExchanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftExchanges.Location = new System.Drawing.Point(3, 26);
            this.ftExchanges.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ftExchanges.Name = "ftExchanges";
            this.ftExchanges.Settings = null;
            this.ftExchanges.Size = new System.Drawing.Size(651, 415);
            this.ftExchanges.TabIndex = 2;
            this.ftExchanges.Worksheet = null;
            // 
            // llExchanges
            // 
            this.llExchanges.AutoSize = true;
            this.llExchanges.Location = new System.Drawing.Point(3, 443);
            this.llExchanges.Name = "llExchanges";
            this.llExchanges.Size = new System.Drawing.Size(277, 16);
            this.llExchanges.TabIndex = 3;
            this.llExchanges.TabStop = true;
            this.llExchanges.Text = "Выгрузить на лист справочник площадок";
            // 
            // tabPage3
            // 
            this.tabPage3.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage3.Controls.Add(this.llTypes);
            this.tabPage3.Controls.Add(this.ftTypes);
            this.tabPage3.Location = new System.Drawing.Point(4, 25);
            this.tabPage3.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.tabPage3.Size = new System.Drawing.Size(671, 471);
            this.tabPage3.TabIndex = 2;
            this.tabPage3.Text = "Типы";
            // 
            // llTypes
            // 
            this.llTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.llTypes.AutoSize = true;
            this.llTypes.Location = new System.Drawing.Point(4, 448);
            this.llTypes.Name = "llTypes";
            this.llTypes.Size = new System.Drawing.Size(252, 16);
            this.llTypes.TabIndex = 4;
            this.llTypes.TabStop = true;
            this.llTypes.Text = "Выгрузить на лист справочник типов";
            // 
            // ftTypes
            // 
            this.ftTypes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ftTypes.CodesSource = InputSource.None;
            this.ftTypes.Location = new System.Drawing.Point(7, 8);
            this.ftTypes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ftTypes.Name = "ftTypes";
            this.ftTypes.Settings = null;
            this.ftTypes.Size = new System.Drawing.Size(654, 438);
            this.ftTypes.TabIndex = 0;
            this.ftTypes.Worksheet = null;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 496);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(684, 46);
            this.okCancelHelp1.TabIndex = 15;
            // 
            // TradingInstrumentsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(684, 542);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 500);
            this.Name = "TradingInstrumentsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Торговые инструменты";
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tabPage3.ResumeLayout(false);
            this.tabPage3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private ColumnsControl columnsControl1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.CheckBox includeArchiveCheckBox;
        private RennoTra.UI.Controls.FilteredTree ftTypes;
        private RennoTra.UI.Controls.FilteredTree ftExchanges;
        private RennoTra.UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.LinkLabel llExchanges;
        private System.Windows.Forms.LinkLabel llTypes;
    }
}
