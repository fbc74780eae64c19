using RennoTra.UI.Controls;
namespace RennoTra.Forms {
    partial class ArchiveHistorySettingsForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.okCancelHelp1 = new OkCancelHelp();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.settingsTabPage = new System.Windows.Forms.TabPage();
            this.tlpSettings = new System.Windows.Forms.TableLayoutPanel();
            this.trTradeSite = new RennoTra.UI.Controls.RefEdit.TextRef();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.trMaxRecords = new RennoTra.UI.Controls.RefEdit.TextRef();
            this.chrOfficial = new RennoTra.UI.Controls.RefEdit.CheckRef();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.crSortDirection = new RennoTra.UI.Controls.RefEdit.ComboRef();
            this.label8 = new System.Windows.Forms.Label();
            this.crSortField = new RennoTra.UI.Controls.RefEdit.ComboRef();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.crStep = new RennoTra.UI.Controls.RefEdit.ComboRef();
            this.trInstrument = new RennoTra.UI.Controls.RefEdit.TextRef();
            this.panel1 = new System.Windows.Forms.Panel();
            this.llMoexBoads = new System.Windows.Forms.LinkLabel();
            this.columnsTabPage = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new RennoTra.Forms.ColumnsControl();
            this.outputTabPage = new System.Windows.Forms.TabPage();
            this.outputRefEdit1 = new RennoTra.UI.Controls.OutputRefEdit();
            this.llExchangeTree = new System.Windows.Forms.LinkLabel();
            this.tabControl1.SuspendLayout();
            this.settingsTabPage.SuspendLayout();
            this.tlpSettings.SuspendLayout();
            this.panel1.SuspendLayout();
            this.columnsTabPage.SuspendLayout();
            this.outputTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 507);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(732, 46);
            this.okCancelHelp1.TabIndex = 14;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.settingsTabPage);
            this.tabControl1.Controls.Add(this.columnsTabPage);
            this.tabControl1.Controls.Add(this.outputTabPage);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(732, 507);
            this.tabControl1.TabIndex = 15;
            // 
            // settingsTabPage
            // 
            this.settingsTabPage.Controls.Add(this.tlpSettings);
            this.settingsTabPage.Location = new System.Drawing.Point(4, 25);
            this.settingsTabPage.Name = "settingsTabPage";
            this.settingsTabPage.Size = new System.Drawing.Size(724, 478);
            this.settingsTabPage.TabIndex = 5;
            this.settingsTabPage.Text = "Параметры";
            this.settingsTabPage.UseVisualStyleBackColor = true;
            // 
            // tlpSettings
            // 
            this.tlpSettings.ColumnCount = 2;
            this.tlpSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 225F));
            this.tlpSettings.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpSettings.Controls.Add(this.trTradeSite, 1, 4);
            this.tlpSettings.Controls.Add(this.label3, 0, 4);
            this.tlpSettings.Controls.Add(this.label5, 0, 5);
            this.tlpSettings.Controls.Add(this.trMaxRecords, 1, 5);
            this.tlpSettings.Controls.Add(this.chrOfficial, 1, 3);
            this.tlpSettings.Controls.Add(this.dateFromToRef1, 0, 1);
            this.tlpSettings.Controls.Add(this.crSortDirection, 1, 7);
            this.tlpSettings.Controls.Add(this.label8, 0, 7);
            this.tlpSettings.Controls.Add(this.crSortField, 1, 6);
            this.tlpSettings.Controls.Add(this.label1, 0, 0);
            this.tlpSettings.Controls.Add(this.label2, 0, 2);
            this.tlpSettings.Controls.Add(this.label7, 0, 6);
            this.tlpSettings.Controls.Add(this.label4, 0, 3);
            this.tlpSettings.Controls.Add(this.crStep, 1, 2);
            this.tlpSettings.Controls.Add(this.trInstrument, 1, 0);
            this.tlpSettings.Controls.Add(this.panel1, 0, 8);
            this.tlpSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpSettings.Location = new System.Drawing.Point(0, 0);
            this.tlpSettings.Name = "tlpSettings";
            this.tlpSettings.RowCount = 9;
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 110F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tlpSettings.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tlpSettings.Size = new System.Drawing.Size(724, 478);
            this.tlpSettings.TabIndex = 38;
            // 
            // trTradeSite
            // 
            this.trTradeSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.trTradeSite.BackColor = System.Drawing.SystemColors.Window;
            this.trTradeSite.Location = new System.Drawing.Point(228, 218);
            this.trTradeSite.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.trTradeSite.Name = "trTradeSite";
            this.trTradeSite.Size = new System.Drawing.Size(493, 28);
            this.trTradeSite.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.trTradeSite.SplitWidth = 50F;
            this.trTradeSite.TabIndex = 49;
            // 
            // label3
            // 
            this.label3.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 224);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 16);
            this.label3.TabIndex = 48;
            this.label3.Text = "Торговая площадка";
            // 
            // label5
            // 
            this.label5.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 259);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(147, 16);
            this.label5.TabIndex = 47;
            this.label5.Text = "Макс. кол-во записей";
            // 
            // trMaxRecords
            // 
            this.trMaxRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.trMaxRecords.BackColor = System.Drawing.SystemColors.Window;
            this.trMaxRecords.Location = new System.Drawing.Point(228, 253);
            this.trMaxRecords.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.trMaxRecords.Name = "trMaxRecords";
            this.trMaxRecords.Size = new System.Drawing.Size(493, 28);
            this.trMaxRecords.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.trMaxRecords.SplitWidth = 50F;
            this.trMaxRecords.TabIndex = 46;
            // 
            // chrOfficial
            // 
            this.chrOfficial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chrOfficial.Checked = false;
            this.chrOfficial.Location = new System.Drawing.Point(228, 183);
            this.chrOfficial.Name = "chrOfficial";
            this.chrOfficial.Size = new System.Drawing.Size(493, 29);
            this.chrOfficial.TabIndex = 45;
            // 
            // dateFromToRef1
            // 
            this.tlpSettings.SetColumnSpan(this.dateFromToRef1, 2);
            this.dateFromToRef1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateFromToRef1.Location = new System.Drawing.Point(3, 37);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Size = new System.Drawing.Size(718, 106);
            this.dateFromToRef1.TabIndex = 44;
            // 
            // crSortDirection
            // 
            this.crSortDirection.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.crSortDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.crSortDirection.Location = new System.Drawing.Point(228, 323);
            this.crSortDirection.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.crSortDirection.Name = "crSortDirection";
            this.crSortDirection.NullText = "<пусто>";
            this.crSortDirection.Size = new System.Drawing.Size(493, 28);
            this.crSortDirection.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.crSortDirection.SplitWidth = 50F;
            this.crSortDirection.TabIndex = 31;
            // 
            // label8
            // 
            this.label8.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 329);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(177, 16);
            this.label8.TabIndex = 37;
            this.label8.Text = "Направление сортировки";
            // 
            // crSortField
            // 
            this.crSortField.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.crSortField.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.crSortField.Location = new System.Drawing.Point(228, 288);
            this.crSortField.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.crSortField.Name = "crSortField";
            this.crSortField.NullText = "<не применять>";
            this.crSortField.Size = new System.Drawing.Size(493, 28);
            this.crSortField.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.crSortField.SplitWidth = 50F;
            this.crSortField.TabIndex = 32;
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(87, 16);
            this.label1.TabIndex = 16;
            this.label1.Text = "Инструмент";
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 154);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 16);
            this.label2.TabIndex = 22;
            this.label2.Text = "Шаг";
            // 
            // label7
            // 
            this.label7.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(3, 294);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(121, 16);
            this.label7.TabIndex = 36;
            this.label7.Text = "Поле сортировки";
            // 
            // label4
            // 
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(3, 189);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(140, 16);
            this.label4.TabIndex = 28;
            this.label4.Text = "Официальные итоги";
            // 
            // crStep
            // 
            this.crStep.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.crStep.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.crStep.Location = new System.Drawing.Point(228, 147);
            this.crStep.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.crStep.Name = "crStep";
            this.crStep.NullText = "<пусто>";
            this.crStep.Size = new System.Drawing.Size(493, 31);
            this.crStep.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.crStep.SplitWidth = 50F;
            this.crStep.TabIndex = 41;
            // 
            // trInstrument
            // 
            this.trInstrument.BackColor = System.Drawing.SystemColors.Window;
            this.trInstrument.Dock = System.Windows.Forms.DockStyle.Fill;
            this.trInstrument.Location = new System.Drawing.Point(228, 2);
            this.trInstrument.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.trInstrument.Name = "trInstrument";
            this.trInstrument.Size = new System.Drawing.Size(493, 31);
            this.trInstrument.SplitSizeType = System.Windows.Forms.SizeType.Percent;
            this.trInstrument.SplitWidth = 50F;
            this.trInstrument.TabIndex = 43;
            // 
            // panel1
            // 
            this.tlpSettings.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.llExchangeTree);
            this.panel1.Controls.Add(this.llMoexBoads);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 358);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(718, 117);
            this.panel1.TabIndex = 50;
            // 
            // llMoexBoads
            // 
            this.llMoexBoads.AutoSize = true;
            this.llMoexBoads.Location = new System.Drawing.Point(0, 12);
            this.llMoexBoads.Name = "llMoexBoads";
            this.llMoexBoads.Size = new System.Drawing.Size(232, 16);
            this.llMoexBoads.TabIndex = 0;
            this.llMoexBoads.TabStop = true;
            this.llMoexBoads.Text = "Площадки, рынки и режимы торгов";
            // 
            // columnsTabPage
            // 
            this.columnsTabPage.Controls.Add(this.columnsControl1);
            this.columnsTabPage.Location = new System.Drawing.Point(4, 25);
            this.columnsTabPage.Margin = new System.Windows.Forms.Padding(4);
            this.columnsTabPage.Name = "columnsTabPage";
            this.columnsTabPage.Size = new System.Drawing.Size(724, 478);
            this.columnsTabPage.TabIndex = 4;
            this.columnsTabPage.Text = "Поля";
            this.columnsTabPage.UseVisualStyleBackColor = true;
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.ColsetsVisible = true;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Name;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = RennoTra.Models.HeaderCaseEnum.Nominal;
            this.columnsControl1.Location = new System.Drawing.Point(0, 0);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(724, 478);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = false;
            // 
            // outputTabPage
            // 
            this.outputTabPage.Controls.Add(this.outputRefEdit1);
            this.outputTabPage.Location = new System.Drawing.Point(4, 25);
            this.outputTabPage.Name = "outputTabPage";
            this.outputTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.outputTabPage.Size = new System.Drawing.Size(724, 478);
            this.outputTabPage.TabIndex = 6;
            this.outputTabPage.Text = "Вывод";
            this.outputTabPage.UseVisualStyleBackColor = true;
            // 
            // outputRefEdit1
            // 
            this.outputRefEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputRefEdit1.Location = new System.Drawing.Point(3, 3);
            this.outputRefEdit1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.outputRefEdit1.Name = "outputRefEdit1";
            this.outputRefEdit1.Size = new System.Drawing.Size(718, 472);
            this.outputRefEdit1.TabIndex = 0;
            // 
            // llExchangeTree
            // 
            this.llExchangeTree.AutoSize = true;
            this.llExchangeTree.Location = new System.Drawing.Point(1, 37);
            this.llExchangeTree.Name = "llExchangeTree";
            this.llExchangeTree.Size = new System.Drawing.Size(138, 16);
            this.llExchangeTree.TabIndex = 1;
            this.llExchangeTree.TabStop = true;
            this.llExchangeTree.Text = "Торговые площадки";
            // 
            // ArchiveHistorySettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(732, 553);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.okCancelHelp1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(750, 600);
            this.Name = "ArchiveHistorySettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Агрегированные рейтинги по компаниям";
            this.tabControl1.ResumeLayout(false);
            this.settingsTabPage.ResumeLayout(false);
            this.tlpSettings.ResumeLayout(false);
            this.tlpSettings.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.columnsTabPage.ResumeLayout(false);
            this.outputTabPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ToolTip toolTip;
        private OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage columnsTabPage;
        private ColumnsControl columnsControl1;
        private System.Windows.Forms.TabPage settingsTabPage;
        private System.Windows.Forms.Label label4;
        private UI.Controls.RefEdit.ComboRef crSortField;
        private UI.Controls.RefEdit.ComboRef crSortDirection;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label7;
        private UI.Controls.RefEdit.ComboRef crStep;
        private System.Windows.Forms.TabPage outputTabPage;
        private UI.Controls.OutputRefEdit outputRefEdit1;
        private UI.Controls.RefEdit.TextRef trInstrument;
        private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;
        private UI.Controls.RefEdit.CheckRef chrOfficial;
        private UI.Controls.RefEdit.TextRef trMaxRecords;
        private UI.Controls.RefEdit.TextRef trTradeSite;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TableLayoutPanel tlpSettings;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.LinkLabel llMoexBoads;
        private System.Windows.Forms.LinkLabel llExchangeTree;
    }
}
