namespace RennoTra.Forms
{
    partial class EndOfDayOnExchangeSettingsForm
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
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.objectRefEdit1 = new RennoTra.Forms.ObjectRefEdit();
            this.tabPageFilter = new System.Windows.Forms.TabPage();
            this.cbOfficial = new System.Windows.Forms.CheckBox();
            this.llExchanges = new System.Windows.Forms.LinkLabel();
            this.boardsTree = new RennoTra.UI.Controls.FilteredTree();
            this.rbSelectedTradeSites = new System.Windows.Forms.RadioButton();
            this.rbDefaultTradeSite = new System.Windows.Forms.RadioButton();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.tabPageFields = new System.Windows.Forms.TabPage();
            this.columnsControl1 = new RennoTra.Forms.ColumnsControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.tabControl.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.tabPageFilter.SuspendLayout();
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
            this.tabControl.Controls.Add(this.tabPage2);
            this.tabControl.Controls.Add(this.tabPageFilter);
            this.tabControl.Controls.Add(this.tabPage1);
            this.tabControl.Controls.Add(this.tabPageFields);
            this.tabControl.Location = new System.Drawing.Point(4, 11);
            this.tabControl.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(800, 629);
            this.tabControl.TabIndex = 2;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.objectRefEdit1);
            this.tabPage2.Location = new System.Drawing.Point(4, 25);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(792, 600);
            this.tabPage2.TabIndex = 3;
            this.tabPage2.Text = "Торговые инструменты";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // objectRefEdit1
            // 
            this.objectRefEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectRefEdit1.Location = new System.Drawing.Point(0, 0);
            this.objectRefEdit1.Margin = new System.Windows.Forms.Padding(5);
            this.objectRefEdit1.Name = "objectRefEdit1";
            this.objectRefEdit1.Size = new System.Drawing.Size(792, 600);
            this.objectRefEdit1.TabIndex = 13;
            // 
            // tabPageFilter
            // 
            this.tabPageFilter.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFilter.Controls.Add(this.cbOfficial);
            this.tabPageFilter.Controls.Add(this.llExchanges);
            this.tabPageFilter.Controls.Add(this.boardsTree);
            this.tabPageFilter.Controls.Add(this.rbSelectedTradeSites);
            this.tabPageFilter.Controls.Add(this.rbDefaultTradeSite);
            this.tabPageFilter.Location = new System.Drawing.Point(4, 25);
            this.tabPageFilter.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageFilter.Name = "tabPageFilter";
            this.tabPageFilter.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageFilter.Size = new System.Drawing.Size(792, 600);
            this.tabPageFilter.TabIndex = 0;
            this.tabPageFilter.Text = "Площадки";
            // 
            // cbOfficial
            // 
            this.cbOfficial.AutoSize = true;
            this.cbOfficial.Location = new System.Drawing.Point(218, 17);
            this.cbOfficial.Name = "cbOfficial";
            this.cbOfficial.Size = new System.Drawing.Size(162, 20);
            this.cbOfficial.TabIndex = 5;
            this.cbOfficial.Text = "Официальные итоги";
            this.cbOfficial.UseVisualStyleBackColor = true;
            // 
            // llExchanges
            // 
            this.llExchanges.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.llExchanges.AutoSize = true;
            this.llExchanges.Location = new System.Drawing.Point(7, 580);
            this.llExchanges.Name = "llExchanges";
            this.llExchanges.Size = new System.Drawing.Size(277, 16);
            this.llExchanges.TabIndex = 4;
            this.llExchanges.TabStop = true;
            this.llExchanges.Text = "Выгрузить на лист справочник площадок";
            // 
            // boardsTree
            // 
            this.boardsTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.boardsTree.Enabled = false;
            this.boardsTree.Location = new System.Drawing.Point(6, 76);
            this.boardsTree.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.boardsTree.Name = "boardsTree";
            this.boardsTree.Size = new System.Drawing.Size(778, 502);
            this.boardsTree.TabIndex = 2;
            // 
            // rbSelectedTradeSites
            // 
            this.rbSelectedTradeSites.AutoSize = true;
            this.rbSelectedTradeSites.Location = new System.Drawing.Point(17, 43);
            this.rbSelectedTradeSites.Name = "rbSelectedTradeSites";
            this.rbSelectedTradeSites.Size = new System.Drawing.Size(173, 20);
            this.rbSelectedTradeSites.TabIndex = 1;
            this.rbSelectedTradeSites.Text = "Выбранные площадки:";
            this.rbSelectedTradeSites.UseVisualStyleBackColor = true;
            // 
            // rbDefaultTradeSite
            // 
            this.rbDefaultTradeSite.AutoSize = true;
            this.rbDefaultTradeSite.Checked = true;
            this.rbDefaultTradeSite.Location = new System.Drawing.Point(17, 17);
            this.rbDefaultTradeSite.Name = "rbDefaultTradeSite";
            this.rbDefaultTradeSite.Size = new System.Drawing.Size(159, 20);
            this.rbDefaultTradeSite.TabIndex = 0;
            this.rbDefaultTradeSite.TabStop = true;
            this.rbDefaultTradeSite.Text = "Основная площадка";
            this.rbDefaultTradeSite.UseVisualStyleBackColor = true;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Location = new System.Drawing.Point(4, 25);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(792, 600);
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
            this.panel1.Size = new System.Drawing.Size(792, 600);
            this.panel1.TabIndex = 1;
            // 
            // dateFromToRef1
            // 
            this.dateFromToRef1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateFromToRef1.Location = new System.Drawing.Point(15, 14);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Size = new System.Drawing.Size(769, 106);
            this.dateFromToRef1.TabIndex = 2;
            // 
            // tabPageFields
            // 
            this.tabPageFields.BackColor = System.Drawing.SystemColors.Control;
            this.tabPageFields.Controls.Add(this.columnsControl1);
            this.tabPageFields.Location = new System.Drawing.Point(4, 25);
            this.tabPageFields.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Name = "tabPageFields";
            this.tabPageFields.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageFields.Size = new System.Drawing.Size(792, 600);
            this.tabPageFields.TabIndex = 1;
            this.tabPageFields.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = RennoTra.Forms.InputSource.UI;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Name;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.HeaderCase = ((RennoTra.Models.HeaderCaseEnum)(((byte)(0))));
            this.columnsControl1.Location = new System.Drawing.Point(4, 4);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5, 6, 5, 6);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Size = new System.Drawing.Size(784, 592);
            this.columnsControl1.TabIndex = 0;
            this.columnsControl1.UseTips = true;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 637);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.Size = new System.Drawing.Size(804, 46);
            this.okCancelHelp1.TabIndex = 14;
            // 
            // EndOfDayOnExchangeSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(804, 683);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.tabControl);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EndOfDayOnExchangeSettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Архив с разных площадок";
            this.tabControl.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPageFilter.ResumeLayout(false);
            this.tabPageFilter.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tabPageFields.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPage2;
        private ObjectRefEdit objectRefEdit1;
        private System.Windows.Forms.TabPage tabPageFilter;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPageFields;
        private ColumnsControl columnsControl1;
        private UI.Controls.OkCancelHelp okCancelHelp1;
        private System.Windows.Forms.RadioButton rbSelectedTradeSites;
        private System.Windows.Forms.RadioButton rbDefaultTradeSite;
        private UI.Controls.FilteredTree boardsTree;
        private System.Windows.Forms.Panel panel1;
        private UI.Controls.RefEdit.DateFromToRef dateFromToRef1;
        private System.Windows.Forms.LinkLabel llExchanges;
        private System.Windows.Forms.CheckBox cbOfficial;
    }
}
