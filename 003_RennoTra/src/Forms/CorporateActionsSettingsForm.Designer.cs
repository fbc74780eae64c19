namespace RennoTra.Forms
{
    using System.Windows.Forms;
    using RennoTra.UI;
    using RennoTra.UI.Controls;
    using RikTheVeggie;

    partial class CorporateActionsSettingsForm
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Загружается...");
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageObjects = new System.Windows.Forms.TabPage();
            this.splitObjects = new System.Windows.Forms.SplitContainer();
            this.oreInstruments = new ObjectRefEdit();
            this.oreCompanies = new ObjectRefEdit();
            this.tabPageFilter = new System.Windows.Forms.TabPage();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.dtLabel = new System.Windows.Forms.Label();
            this.cmbDate = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.CAkinds_linkLabel = new System.Windows.Forms.LinkLabel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.listMessageType = new System.Windows.Forms.CheckedListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.treeCAKind = new TriStateTreeView();
            this.tabPageFields = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new ColumnsControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl.SuspendLayout();
            this.tabPageObjects.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitObjects)).BeginInit();
            this.splitObjects.Panel1.SuspendLayout();
            this.splitObjects.Panel2.SuspendLayout();
            this.splitObjects.SuspendLayout();
            this.tabPageFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageFields.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabPageObjects);
            this.tabControl.Controls.Add(this.tabPageFilter);
            this.tabControl.Controls.Add(this.tabPageFields);
            this.tabControl.Location = new System.Drawing.Point(7, 6);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(597, 599);
            this.tabControl.TabIndex = 5;
            // 
            // tabPageObjects
            // 
            this.tabPageObjects.Controls.Add(this.splitObjects);
            this.tabPageObjects.Location = new System.Drawing.Point(4, 25);
            this.tabPageObjects.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageObjects.Name = "tabPageObjects";
            this.tabPageObjects.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageObjects.Size = new System.Drawing.Size(589, 570);
            this.tabPageObjects.TabIndex = 0;
            this.tabPageObjects.Text = "Объекты";
            // 
            // splitObjects
            // 
            this.splitObjects.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitObjects.Location = new System.Drawing.Point(4, 4);
            this.splitObjects.Margin = new System.Windows.Forms.Padding(4);
            this.splitObjects.Name = "splitObjects";
            this.splitObjects.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitObjects.Panel1
            // 
            this.splitObjects.Panel1.Controls.Add(this.oreInstruments);
            this.splitObjects.Panel1MinSize = 50;
            // 
            // splitObjects.Panel2
            // 
            this.splitObjects.Panel2.Controls.Add(this.oreCompanies);
            this.splitObjects.Panel2MinSize = 50;
            this.splitObjects.Size = new System.Drawing.Size(581, 562);
            this.splitObjects.SplitterDistance = 256;
            this.splitObjects.SplitterWidth = 5;
            this.splitObjects.TabIndex = 0;
            this.splitObjects.TabStop = false;
            // 
            // oreInstruments
            // 
            this.oreInstruments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oreInstruments.Location = new System.Drawing.Point(0, 0);
            this.oreInstruments.Margin = new System.Windows.Forms.Padding(5);
            this.oreInstruments.Name = "oreInstruments";
            this.oreInstruments.Size = new System.Drawing.Size(581, 256);
            this.oreInstruments.TabIndex = 0;
            // 
            // oreCompanies
            // 
            this.oreCompanies.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oreCompanies.Location = new System.Drawing.Point(0, 0);
            this.oreCompanies.Margin = new System.Windows.Forms.Padding(5);
            this.oreCompanies.Name = "oreCompanies";
            this.oreCompanies.Size = new System.Drawing.Size(581, 301);
            this.oreCompanies.TabIndex = 1;
            // 
            // tabPageFilter
            // 
            this.tabPageFilter.Controls.Add(this.splitContainer3);
            this.tabPageFilter.Location = new System.Drawing.Point(4, 25);
            this.tabPageFilter.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageFilter.Name = "tabPageFilter";
            this.tabPageFilter.Size = new System.Drawing.Size(589, 570);
            this.tabPageFilter.TabIndex = 2;
            this.tabPageFilter.Text = "Фильтр";
            // 
            // splitContainer3
            // 
            this.splitContainer3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer3.Location = new System.Drawing.Point(3, 2);
            this.splitContainer3.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.dateFromToRef1);
            this.splitContainer3.Panel1.Controls.Add(this.dtLabel);
            this.splitContainer3.Panel1.Controls.Add(this.cmbDate);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer3.Size = new System.Drawing.Size(583, 566);
            this.splitContainer3.SplitterDistance = 154;
            this.splitContainer3.TabIndex = 33;
            // 
            // dateFromToRef1
            // 
            this.dateFromToRef1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dateFromToRef1.Location = new System.Drawing.Point(0, 44);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Size = new System.Drawing.Size(568, 104);
            this.dateFromToRef1.TabIndex = 1;
            // 
            // dtLabel
            // 
            this.dtLabel.AutoSize = true;
            this.dtLabel.Location = new System.Drawing.Point(7, 14);
            this.dtLabel.Name = "dtLabel";
            this.dtLabel.Size = new System.Drawing.Size(42, 16);
            this.dtLabel.TabIndex = 29;
            this.dtLabel.Text = "Дата:";
            // 
            // cmbDate
            // 
            this.cmbDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDate.FormattingEnabled = true;
            this.cmbDate.Location = new System.Drawing.Point(64, 11);
            this.cmbDate.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cmbDate.Name = "cmbDate";
            this.cmbDate.Size = new System.Drawing.Size(306, 24);
            this.cmbDate.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 150F));
            this.tableLayoutPanel1.Controls.Add(this.CAkinds_linkLabel, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBox2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(583, 408);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // CAkinds_linkLabel
            // 
            this.CAkinds_linkLabel.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.CAkinds_linkLabel, 2);
            this.CAkinds_linkLabel.Location = new System.Drawing.Point(3, 388);
            this.CAkinds_linkLabel.Name = "CAkinds_linkLabel";
            this.CAkinds_linkLabel.Size = new System.Drawing.Size(299, 16);
            this.CAkinds_linkLabel.TabIndex = 35;
            this.CAkinds_linkLabel.TabStop = true;
            this.CAkinds_linkLabel.Text = "Справочник видов корпоративных действий";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.listMessageType);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox2.Location = new System.Drawing.Point(436, 3);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(144, 382);
            this.groupBox2.TabIndex = 18;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Тип сообщения:";
            // 
            // listMessageType
            // 
            this.listMessageType.CheckOnClick = true;
            this.listMessageType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listMessageType.Enabled = false;
            this.listMessageType.FormattingEnabled = true;
            this.listMessageType.IntegralHeight = false;
            this.listMessageType.Items.AddRange(new object[] {
            "Загружается..."});
            this.listMessageType.Location = new System.Drawing.Point(3, 18);
            this.listMessageType.Margin = new System.Windows.Forms.Padding(4);
            this.listMessageType.Name = "listMessageType";
            this.listMessageType.Size = new System.Drawing.Size(138, 361);
            this.listMessageType.TabIndex = 4;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.treeCAKind);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(427, 382);
            this.groupBox1.TabIndex = 17;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Вид КД:";
            // 
            // treeCAKind
            // 
            this.treeCAKind.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeCAKind.Enabled = false;
            this.treeCAKind.Location = new System.Drawing.Point(3, 18);
            this.treeCAKind.Margin = new System.Windows.Forms.Padding(4);
            this.treeCAKind.Name = "treeCAKind";
            treeNode1.Name = "AllKinds";
            treeNode1.StateImageIndex = 0;
            treeNode1.Text = "Загружается...";
            this.treeCAKind.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.treeCAKind.ShowRootLines = false;
            this.treeCAKind.Size = new System.Drawing.Size(421, 361);
            this.treeCAKind.TabIndex = 3;
            this.treeCAKind.TriStateStyleProperty = TriStateTreeView.TriStateStyles.Installer;
            // 
            // tabPageFields
            // 
            this.tabPageFields.Controls.Add(this.columnsControl1);
            this.tabPageFields.Location = new System.Drawing.Point(4, 25);
            this.tabPageFields.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Name = "tabPageFields";
            this.tabPageFields.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Size = new System.Drawing.Size(192, 71);
            this.tabPageFields.TabIndex = 1;
            this.tabPageFields.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.ColsetsVisible = true;
            this.columnsControl1.DisplayMember = ((RennoTra.Models.HeaderTypes)(0));
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = ((RennoTra.Models.HeaderCaseEnum)(0));
            this.columnsControl1.Location = new System.Drawing.Point(4, 4);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(184, 63);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = true;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(7, 606);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(597, 46);
            this.okCancelHelp1.TabIndex = 15;
            // 
            // CorporateActionsSettingsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(611, 658);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(629, 696);
            this.Name = "CorporateActionsSettingsForm";
            this.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Корпоративные действия";
            this.tabControl.ResumeLayout(false);
            this.tabPageObjects.ResumeLayout(false);
            this.splitObjects.Panel1.ResumeLayout(false);
            this.splitObjects.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitObjects)).EndInit();
            this.splitObjects.ResumeLayout(false);
            this.tabPageFilter.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel1.PerformLayout();
            this.splitContainer3.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.tabPageFields.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private TabControl tabControl;
        private TabPage tabPageObjects;
        private TabPage tabPageFields;
        private ColumnsControl columnsControl1;
        private SplitContainer splitObjects;
        private ObjectRefEdit oreInstruments;
        private ObjectRefEdit oreCompanies;
        private OkCancelHelp okCancelHelp1;
        private TabPage tabPageFilter;
        private Label dtLabel;
        private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;
        private SplitContainer splitContainer3;
        private ComboBox cmbDate;
        private TableLayoutPanel tableLayoutPanel1;
        private LinkLabel CAkinds_linkLabel;
        private GroupBox groupBox2;
        private CheckedListBox listMessageType;
        private GroupBox groupBox1;
        private TriStateTreeView treeCAKind;

        private class DateComboItem
        {
            public string Text { get; set; }
            public string FieldName { get; set; }

            public DateComboItem((string displayText, string fieldName, int index) item)
            {
                Text = item.displayText;
                FieldName = item.fieldName;
            }

            public override string ToString() => Text;
        }
    }
}
