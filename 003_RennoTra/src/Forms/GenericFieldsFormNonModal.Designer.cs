using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    partial class GenericFieldsFormNonModal
    {
        /// <summary>
        /// Обязательная переменная конструктора.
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

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabFields = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new ColumnsControl();
            this.tabMarkets = new System.Windows.Forms.TabPage();
            this.tradeSiteTriStateTreeView = new FilteredTree();
            this.llExchanges = new System.Windows.Forms.LinkLabel();
            this.tabFilter = new System.Windows.Forms.TabPage();
            this.filterControl1 = new FilterControl();
            this.tabClass = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.ccClassification = new ColumnsControl();
            this.llClassificators = new System.Windows.Forms.LinkLabel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labClassColour = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabCategories = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labCategColour = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.llCategories = new System.Windows.Forms.LinkLabel();
            this.ccCategories = new ColumnsControl();
            this.tabOutput = new System.Windows.Forms.TabPage();
            this.outputRefEdit1 = new OutputRefEdit();
            this.okCancelHelp1 = new OkCancelHelp();
            this.tabControl1.SuspendLayout();
            this.tabFields.SuspendLayout();
            this.tabMarkets.SuspendLayout();
            this.tabFilter.SuspendLayout();
            this.tabClass.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tabCategories.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabOutput.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabFields);
            this.tabControl1.Controls.Add(this.tabMarkets);
            this.tabControl1.Controls.Add(this.tabFilter);
            this.tabControl1.Controls.Add(this.tabCategories);
            this.tabControl1.Controls.Add(this.tabClass);
            this.tabControl1.Controls.Add(this.tabOutput);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(736, 511);
            this.tabControl1.TabIndex = 10;
            // 
            // tabFields
            // 
            this.tabFields.BackColor = System.Drawing.SystemColors.Control;
            this.tabFields.Controls.Add(this.columnsControl1);
            this.tabFields.Location = new System.Drawing.Point(4, 25);
            this.tabFields.Margin = new System.Windows.Forms.Padding(4);
            this.tabFields.Name = "tabFields";
            this.tabFields.Padding = new System.Windows.Forms.Padding(4);
            this.tabFields.Size = new System.Drawing.Size(728, 482);
            this.tabFields.TabIndex = 0;
            this.tabFields.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.ColsetsVisible = true;
            this.columnsControl1.DisplayMember = Models.HeaderTypes.Default;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = default(Models.HeaderCaseEnum);
            this.columnsControl1.Location = new System.Drawing.Point(4, 4);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(720, 474);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = true;
            // 
            // tabMarkets
            // 
            this.tabMarkets.BackColor = System.Drawing.SystemColors.Control;
            this.tabMarkets.Controls.Add(this.tradeSiteTriStateTreeView);
            this.tabMarkets.Controls.Add(this.llExchanges);
            this.tabMarkets.Location = new System.Drawing.Point(4, 25);
            this.tabMarkets.Margin = new System.Windows.Forms.Padding(4);
            this.tabMarkets.Name = "tabMarkets";
            this.tabMarkets.Padding = new System.Windows.Forms.Padding(7, 6, 7, 6);
            this.tabMarkets.Size = new System.Drawing.Size(728, 482);
            this.tabMarkets.TabIndex = 1;
            this.tabMarkets.Text = "Площадки";
            // 
            // tradeSiteTriStateTreeView
            // 
            this.tradeSiteTriStateTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tradeSiteTriStateTreeView.Location = new System.Drawing.Point(7, 6);
            this.tradeSiteTriStateTreeView.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tradeSiteTriStateTreeView.Name = "tradeSiteTriStateTreeView";
            this.tradeSiteTriStateTreeView.Size = new System.Drawing.Size(714, 470);
            this.tradeSiteTriStateTreeView.TabIndex = 5;
            // 
            // llExchanges
            // 
            this.llExchanges.AutoSize = true;
            this.llExchanges.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.llExchanges.Location = new System.Drawing.Point(7, 460);
            this.llExchanges.Name = "llExchanges";
            this.llExchanges.Size = new System.Drawing.Size(277, 16);
            this.llExchanges.TabIndex = 4;
            this.llExchanges.TabStop = true;
            this.llExchanges.Text = "Выгрузить на лист справочник площадок";
            // 
            // tabFilter
            // 
            this.tabFilter.Controls.Add(this.filterControl1);
            this.tabFilter.Location = new System.Drawing.Point(4, 25);
            this.tabFilter.Margin = new System.Windows.Forms.Padding(4);
            this.tabFilter.Name = "tabFilter";
            this.tabFilter.Padding = new System.Windows.Forms.Padding(4);
            this.tabFilter.Size = new System.Drawing.Size(728, 482);
            this.tabFilter.TabIndex = 2;
            this.tabFilter.Text = "Фильтр";
            this.tabFilter.UseVisualStyleBackColor = true;
            // 
            // filterControl1
            // 
            this.filterControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterControl1.Location = new System.Drawing.Point(4, 4);
            this.filterControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.filterControl1.MinimumSize = new System.Drawing.Size(613, 0);
            this.filterControl1.Name = "filterControl1";
            this.filterControl1.Size = new System.Drawing.Size(720, 474);
            this.filterControl1.TabIndex = 0;
            // 
            // tabClass
            // 
            this.tabClass.Controls.Add(this.tableLayoutPanel1);
            this.tabClass.Location = new System.Drawing.Point(4, 25);
            this.tabClass.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabClass.Name = "tabClass";
            this.tabClass.Size = new System.Drawing.Size(728, 482);
            this.tabClass.TabIndex = 3;
            this.tabClass.Text = "Классификаторы";
            this.tabClass.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.ccClassification, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.llClassificators, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(728, 482);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // ccClassification
            // 
            this.ccClassification.CodesSource = InputSource.UI;
            this.ccClassification.ColsetsVisible = true;
            this.ccClassification.DisplayMember = Models.HeaderTypes.Default;
            this.ccClassification.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ccClassification.HeaderCase = default(Models.HeaderCaseEnum);
            this.ccClassification.Location = new System.Drawing.Point(4, 34);
            this.ccClassification.Margin = new System.Windows.Forms.Padding(4);
            this.ccClassification.Name = "ccClassification";
            this.ccClassification.Size = new System.Drawing.Size(720, 414);
            this.ccClassification.TabIndex = 1;
            this.ccClassification.UseTips = true;
            // 
            // llClassificators
            // 
            this.llClassificators.AutoSize = true;
            this.llClassificators.Location = new System.Drawing.Point(9, 457);
            this.llClassificators.Margin = new System.Windows.Forms.Padding(9, 5, 3, 0);
            this.llClassificators.Name = "llClassificators";
            this.llClassificators.Size = new System.Drawing.Size(331, 16);
            this.llClassificators.TabIndex = 2;
            this.llClassificators.TabStop = true;
            this.llClassificators.Text = "Выгрузить на лист справочник классификаторов";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.labClassColour);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(728, 30);
            this.panel1.TabIndex = 3;
            // 
            // labClassColour
            // 
            this.labClassColour.AutoSize = true;
            this.labClassColour.Location = new System.Drawing.Point(365, 6);
            this.labClassColour.Name = "labClassColour";
            this.labClassColour.Size = new System.Drawing.Size(31, 16);
            this.labClassColour.TabIndex = 1;
            this.labClassColour.Text = "        ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(334, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Заголовки классификаторов выделяются цветом:";
            // 
            // tabCategories
            // 
            this.tabCategories.Controls.Add(this.tableLayoutPanel2);
            this.tabCategories.Location = new System.Drawing.Point(4, 25);
            this.tabCategories.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabCategories.Name = "tabCategories";
            this.tabCategories.Size = new System.Drawing.Size(728, 482);
            this.tabCategories.TabIndex = 4;
            this.tabCategories.Text = "Категории";
            this.tabCategories.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.llCategories, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.ccCategories, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(728, 482);
            this.tableLayoutPanel2.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.labCategColour);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(728, 30);
            this.panel2.TabIndex = 4;
            // 
            // labCategColour
            // 
            this.labCategColour.AutoSize = true;
            this.labCategColour.Location = new System.Drawing.Point(316, 6);
            this.labCategColour.Name = "labCategColour";
            this.labCategColour.Size = new System.Drawing.Size(31, 16);
            this.labCategColour.TabIndex = 1;
            this.labCategColour.Text = "        ";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 6);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(284, 16);
            this.label4.TabIndex = 0;
            this.label4.Text = "Заголовки категорий выделяются цветом:";
            // 
            // llCategories
            // 
            this.llCategories.AutoSize = true;
            this.llCategories.Location = new System.Drawing.Point(9, 457);
            this.llCategories.Margin = new System.Windows.Forms.Padding(9, 5, 3, 0);
            this.llCategories.Name = "llCategories";
            this.llCategories.Size = new System.Drawing.Size(281, 16);
            this.llCategories.TabIndex = 3;
            this.llCategories.TabStop = true;
            this.llCategories.Text = "Выгрузить на лист справочник категорий";
            // 
            // ccCategories
            // 
            this.ccCategories.CodesSource = InputSource.UI;
            this.ccCategories.ColsetsVisible = true;
            this.ccCategories.DisplayMember = Models.HeaderTypes.Default;
            this.ccCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ccCategories.HeaderCase = default(Models.HeaderCaseEnum);
            this.ccCategories.Location = new System.Drawing.Point(4, 34);
            this.ccCategories.Margin = new System.Windows.Forms.Padding(4);
            this.ccCategories.Name = "ccCategories";
            this.ccCategories.Size = new System.Drawing.Size(720, 414);
            this.ccCategories.TabIndex = 2;
            this.ccCategories.UseTips = true;
            // 
            // tabOutput
            // 
            this.tabOutput.Controls.Add(this.outputRefEdit1);
            this.tabOutput.Location = new System.Drawing.Point(4, 25);
            this.tabOutput.Name = "tabOutput";
            this.tabOutput.Size = new System.Drawing.Size(728, 482);
            this.tabOutput.TabIndex = 5;
            this.tabOutput.Text = "Вывод";
            this.tabOutput.UseVisualStyleBackColor = true;
            // 
            // outputRefEdit1
            // 
            this.outputRefEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputRefEdit1.Location = new System.Drawing.Point(0, 0);
            this.outputRefEdit1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.outputRefEdit1.Name = "outputRefEdit1";
            this.outputRefEdit1.Size = new System.Drawing.Size(728, 482);
            this.outputRefEdit1.TabIndex = 0;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 507);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(2);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(740, 46);
            this.okCancelHelp1.TabIndex = 14;
            // 
            // GenericFieldsFormNonModal
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 553);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(758, 576);
            this.Name = "GenericFieldsFormNonModal";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Ценные бумаги, индексы";
            this.tabControl1.ResumeLayout(false);
            this.tabFields.ResumeLayout(false);
            this.tabMarkets.ResumeLayout(false);
            this.tabMarkets.PerformLayout();
            this.tabFilter.ResumeLayout(false);
            this.tabClass.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tabCategories.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.tabOutput.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabFields;
        private System.Windows.Forms.TabPage tabMarkets;
        private ColumnsControl columnsControl1;
        private OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.TabPage tabFilter;
        private FilterControl filterControl1;
        private System.Windows.Forms.TabPage tabClass;       
        private System.Windows.Forms.LinkLabel llExchanges;
        private System.Windows.Forms.TabPage tabCategories;
        private FilteredTree tradeSiteTriStateTreeView;
        private System.Windows.Forms.TabPage tabOutput;
        private OutputRefEdit outputRefEdit1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private ColumnsControl ccClassification;
        private System.Windows.Forms.LinkLabel llClassificators;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.LinkLabel llCategories;
        private ColumnsControl ccCategories;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labClassColour;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label labCategColour;
        private System.Windows.Forms.Label label4;
    }
}
