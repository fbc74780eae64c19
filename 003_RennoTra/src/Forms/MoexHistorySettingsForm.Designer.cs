using RennoTra.UI.Controls.RefEdit;

namespace RennoTra.Forms
{
    partial class MoexHistorySettingsForm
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
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageFilter = new System.Windows.Forms.TabPage();
            this.label3 = new System.Windows.Forms.Label();
            this.panelMarket = new System.Windows.Forms.Panel();
            this.moexSessions = new RennoTra.UI.Controls.MoexSessions();
            this.moexMarkets = new RennoTra.Forms.MoexMarkets();
            this.refMarket = new RefEditControl.RefEditDotNet();
            this.refEngine = new RefEditControl.RefEditDotNet();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFilter = new RennoTra.UI.Controls.TimerTextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.btnCheckAll = new System.Windows.Forms.ToolStripButton();
            this.btnUncheckAll = new System.Windows.Forms.ToolStripButton();
            this.btnInvert = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.refBoards = new RefEditControl.RefEditDotNet();
            this.listBoards = new System.Windows.Forms.CheckedListBox();
            this.menuBoards = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemClearAll = new System.Windows.Forms.ToolStripMenuItem();
            this.lblBoards = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.objectRefEdit1 = new RennoTra.Forms.ObjectRefEdit();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.tabPageFields = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new RennoTra.Forms.ColumnsControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl.SuspendLayout();
            this.tabPageFilter.SuspendLayout();
            this.panelMarket.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.menuBoards.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabPageFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageFilter);
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPageFields);
            this.tabControl.Location = new System.Drawing.Point(4, 14);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(900, 722);
            this.tabControl.TabIndex = 2;
            // 
            // tabPageFilter
            // 
            this.tabPageFilter.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFilter.Controls.Add(this.label3);
            this.tabPageFilter.Controls.Add(this.panelMarket);
            this.tabPageFilter.Controls.Add(this.label1);
            this.tabPageFilter.Controls.Add(this.txtFilter);
            this.tabPageFilter.Controls.Add(this.toolStrip1);
            this.tabPageFilter.Controls.Add(this.refBoards);
            this.tabPageFilter.Controls.Add(this.listBoards);
            this.tabPageFilter.Controls.Add(this.lblBoards);
            this.tabPageFilter.Location = new System.Drawing.Point(4, 29);
            this.tabPageFilter.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageFilter.Name = "tabPageFilter";
            this.tabPageFilter.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageFilter.Size = new System.Drawing.Size(892, 689);
            this.tabPageFilter.TabIndex = 0;
            this.tabPageFilter.Text = "Источник";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(7, 135);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(149, 20);
            this.label3.TabIndex = 19;
            this.label3.Text = "Торговые режимы:";
            // 
            // panelMarket
            // 
            this.panelMarket.Controls.Add(this.moexSessions);
            this.panelMarket.Controls.Add(this.moexMarkets);
            this.panelMarket.Controls.Add(this.refMarket);
            this.panelMarket.Controls.Add(this.refEngine);
            this.panelMarket.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMarket.Location = new System.Drawing.Point(4, 5);
            this.panelMarket.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.panelMarket.Name = "panelMarket";
            this.panelMarket.Size = new System.Drawing.Size(884, 125);
            this.panelMarket.TabIndex = 18;
            // 
            // moexSessions
            // 
            this.moexSessions.Location = new System.Drawing.Point(43, 8);
            this.moexSessions.Margin = new System.Windows.Forms.Padding(3, 5, 3, 5);
            this.moexSessions.Name = "moexSessions";
            this.moexSessions.Size = new System.Drawing.Size(584, 34);
            this.moexSessions.TabIndex = 13;
            // 
            // moexMarkets
            // 
            this.moexMarkets.AllEngines = null;
            this.moexMarkets.Location = new System.Drawing.Point(1, 42);
            this.moexMarkets.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.moexMarkets.Name = "moexMarkets";
            this.moexMarkets.Size = new System.Drawing.Size(624, 72);
            this.moexMarkets.TabIndex = 12;
            // 
            // refMarket
            // 
            this.refMarket.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.refMarket.AutoSize = true;
            this.refMarket.BackColor = System.Drawing.SystemColors.Window;
            this.refMarket.Location = new System.Drawing.Point(632, 82);
            this.refMarket.Margin = new System.Windows.Forms.Padding(0);
            this.refMarket.Name = "refMarket";
            this.refMarket.Size = new System.Drawing.Size(235, 32);
            this.refMarket.TabIndex = 11;
            // 
            // refEngine
            // 
            this.refEngine.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.refEngine.AutoSize = true;
            this.refEngine.BackColor = System.Drawing.SystemColors.Window;
            this.refEngine.Location = new System.Drawing.Point(632, 46);
            this.refEngine.Margin = new System.Windows.Forms.Padding(0);
            this.refEngine.Name = "refEngine";
            this.refEngine.Size = new System.Drawing.Size(235, 32);
            this.refEngine.TabIndex = 10;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(147, 171);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 20);
            this.label1.TabIndex = 17;
            this.label1.Text = "Фильтр:";
            // 
            // txtFilter
            // 
            this.txtFilter.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.txtFilter.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.txtFilter.FilterEmptyText = null;
            this.txtFilter.Location = new System.Drawing.Point(223, 169);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(1);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(325, 28);
            this.txtFilter.TabIndex = 16;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnCheckAll,
            this.btnUncheckAll,
            this.btnInvert,
            this.toolStripSeparator1});
            this.toolStrip1.Location = new System.Drawing.Point(10, 165);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(112, 29);
            this.toolStrip1.TabIndex = 15;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // btnCheckAll
            // 
            this.btnCheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCheckAll.Image = RennoTra.UI.RS.CheckAll;
            this.btnCheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCheckAll.Name = "btnCheckAll";
            this.btnCheckAll.Size = new System.Drawing.Size(34, 24);
            this.btnCheckAll.Text = "Выбрать все";
            this.btnCheckAll.ToolTipText = "Выбрать все";
            // 
            // btnUncheckAll
            // 
            this.btnUncheckAll.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUncheckAll.Image = RennoTra.UI.RS.UncheckAll;
            this.btnUncheckAll.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUncheckAll.Name = "btnUncheckAll";
            this.btnUncheckAll.Size = new System.Drawing.Size(34, 24);
            this.btnUncheckAll.Text = "Снять выбор";
            // 
            // btnInvert
            // 
            this.btnInvert.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnInvert.Image = RennoTra.UI.RS.Invert;
            this.btnInvert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnInvert.Name = "btnInvert";
            this.btnInvert.Size = new System.Drawing.Size(34, 24);
            this.btnInvert.Text = "Инвертировать выбор";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 29);
            // 
            // refBoards
            // 
            this.refBoards.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.refBoards.AutoSize = true;
            this.refBoards.BackColor = System.Drawing.SystemColors.Window;
            this.refBoards.Location = new System.Drawing.Point(636, 165);
            this.refBoards.Margin = new System.Windows.Forms.Padding(0);
            this.refBoards.Name = "refBoards";
            this.refBoards.Size = new System.Drawing.Size(235, 32);
            this.refBoards.TabIndex = 11;
            // 
            // listBoards
            // 
            this.listBoards.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoards.CheckOnClick = true;
            this.listBoards.ContextMenuStrip = this.menuBoards;
            this.listBoards.FormattingEnabled = true;
            this.listBoards.IntegralHeight = false;
            this.listBoards.Location = new System.Drawing.Point(10, 208);
            this.listBoards.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.listBoards.Name = "listBoards";
            this.listBoards.ScrollAlwaysVisible = true;
            this.listBoards.Size = new System.Drawing.Size(860, 442);
            this.listBoards.Sorted = true;
            this.listBoards.TabIndex = 1;
            // 
            // menuBoards
            // 
            this.menuBoards.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.menuBoards.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemSelectAll,
            this.menuItemClearAll});
            this.menuBoards.Name = "menuBoards";
            this.menuBoards.Size = new System.Drawing.Size(200, 68);
            // 
            // menuItemSelectAll
            // 
            this.menuItemSelectAll.Image = RennoTra.UI.RS.CheckAll;
            this.menuItemSelectAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menuItemSelectAll.Name = "menuItemSelectAll";
            this.menuItemSelectAll.Size = new System.Drawing.Size(199, 32);
            this.menuItemSelectAll.Text = "Выбрать все";
            this.menuItemSelectAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // menuItemClearAll
            // 
            this.menuItemClearAll.Image = RennoTra.UI.RS.UncheckAll;
            this.menuItemClearAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.menuItemClearAll.Name = "menuItemClearAll";
            this.menuItemClearAll.Size = new System.Drawing.Size(199, 32);
            this.menuItemClearAll.Text = "Очистить все";
            this.menuItemClearAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblBoards
            // 
            this.lblBoards.AutoSize = true;
            this.lblBoards.Location = new System.Drawing.Point(561, 171);
            this.lblBoards.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblBoards.Name = "lblBoards";
            this.lblBoards.Size = new System.Drawing.Size(70, 20);
            this.lblBoards.TabIndex = 0;
            this.lblBoards.Text = "Ссылка:";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.objectRefEdit1);
            this.tabPage2.Location = new System.Drawing.Point(4, 29);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(892, 689);
            this.tabPage2.TabIndex = 3;
            this.tabPage2.Text = "Инструменты";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // objectRefEdit1
            // 
            this.objectRefEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectRefEdit1.Location = new System.Drawing.Point(0, 0);
            this.objectRefEdit1.Margin = new System.Windows.Forms.Padding(6);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new System.Drawing.Size(892, 689);
            this.objectRefEdit1.TabIndex = 13;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 29);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(892, 689);
            this.tabPage1.TabIndex = 2;
            this.tabPage1.Text = "Период";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dateFromToRef1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(892, 689);
            this.panel1.TabIndex = 0;
            // 
            // dateFromToRef1
            // 
            this.dateFromToRef1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateFromToRef1.Location = new System.Drawing.Point(4, 2);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Size = new System.Drawing.Size(880, 137);
            this.dateFromToRef1.TabIndex = 1;
            // 
            // tabPageFields
            // 
            this.tabPageFields.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFields.Controls.Add(this.columnsControl1);
            this.tabPageFields.Location = new System.Drawing.Point(4, 29);
            this.tabPageFields.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageFields.Name = "tabPageFields";
            this.tabPageFields.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tabPageFields.Size = new System.Drawing.Size(892, 689);
            this.tabPageFields.TabIndex = 1;
            this.tabPageFields.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = RennoTra.Forms.InputSource.UI;
            this.columnsControl1.ColsetsVisible = true;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Ru;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = RennoTra.Models.HeaderCaseEnum.UpperSelectWords;
            this.columnsControl1.Location = new System.Drawing.Point(4, 5);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(6, 8, 6, 8);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(884, 679);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = true;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 722);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 58);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(500, 58);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(904, 58);
            this.okCancelHelp1.TabIndex = 14;
            // 
            // MoexHistorySettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(904, 780);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl);
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(785, 611);
            this.Name = "MoexHistorySettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Официальные итоги торгов";
            this.tabControl.ResumeLayout(false);
            this.tabPageFilter.ResumeLayout(false);
            this.tabPageFilter.PerformLayout();
            this.panelMarket.ResumeLayout(false);
            this.panelMarket.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.menuBoards.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPageFields.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageFilter;
        private System.Windows.Forms.TabPage tabPageFields;
        private System.Windows.Forms.Label lblBoards;
        private System.Windows.Forms.CheckedListBox listBoards;
        private System.Windows.Forms.ToolStripMenuItem menuItemSelectAll;
        private System.Windows.Forms.ToolStripMenuItem menuItemClearAll;
        private System.Windows.Forms.ContextMenuStrip menuBoards;
        private RefEditControl.RefEditDotNet refBoards;
        private ColumnsControl columnsControl1;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton btnCheckAll;
        private System.Windows.Forms.ToolStripButton btnUncheckAll;
        private System.Windows.Forms.ToolStripButton btnInvert;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.TabPage tabPage2;
        private ObjectRefEdit objectRefEdit1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel panelMarket;
        private MoexMarkets moexMarkets;
        private RefEditControl.RefEditDotNet refMarket;
        private RefEditControl.RefEditDotNet refEngine;
        private System.Windows.Forms.Label label1;
        private UI.Controls.TimerTextBox txtFilter;
        private System.Windows.Forms.Label label3;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private UI.Controls.MoexSessions moexSessions;
        private System.Windows.Forms.Panel panel1;
        private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;
    }
}
