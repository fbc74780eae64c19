namespace RennoTra.UI.Controls
{
    partial class FilteredTree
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
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Загружается...");
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tsTreeView = new RikTheVeggie.TriStateTreeView();
            this.refEditDotNet1 = new RefEditControl.RefEditDotNet();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.txtFilter = new TimerTextBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.tsTreeView, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.refEditDotNet1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 3;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(749, 586);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // tsTreeView
            // 
            this.tsTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsTreeView.Location = new System.Drawing.Point(4, 54);
            this.tsTreeView.Margin = new System.Windows.Forms.Padding(4);
            this.tsTreeView.Name = "tsTreeView";
            treeNode1.Name = "Node0";
            treeNode1.StateImageIndex = 0;
            treeNode1.Text = "Загружается...";
            this.tsTreeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            treeNode1});
            this.tsTreeView.ShowNodeToolTips = true;
            this.tsTreeView.ShowRootLines = false;
            this.tsTreeView.Size = new System.Drawing.Size(741, 528);
            this.tsTreeView.TabIndex = 2;
            this.tsTreeView.TriStateStyleProperty = RikTheVeggie.TriStateTreeView.TriStateStyles.Installer;
            // 
            // refEditDotNet1
            // 
            this.refEditDotNet1.AutoSize = true;
            this.refEditDotNet1.BackColor = System.Drawing.SystemColors.Control;
            this.refEditDotNet1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.refEditDotNet1.Location = new System.Drawing.Point(3, 0);
            this.refEditDotNet1.Margin = new System.Windows.Forms.Padding(3, 0, 2, 0);
            this.refEditDotNet1.Name = "refEditDotNet1";
            this.refEditDotNet1.Size = new System.Drawing.Size(744, 24);
            this.refEditDotNet1.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.txtFilter);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(749, 26);
            this.panel1.TabIndex = 6;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 6);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Фильтр:";
            // 
            // txtFilter
            // 
            this.txtFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFilter.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtFilter.Location = new System.Drawing.Point(68, 4);
            this.txtFilter.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(677, 22);
            this.txtFilter.TabIndex = 5;
            this.toolTip1.SetToolTip(this.txtFilter, "Фильтр");
            // 
            // FilteredTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "FilteredTree";
            this.Size = new System.Drawing.Size(749, 586);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private RikTheVeggie.TriStateTreeView tsTreeView;
        private RefEditControl.RefEditDotNet refEditDotNet1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private TimerTextBox txtFilter;
    }
}
