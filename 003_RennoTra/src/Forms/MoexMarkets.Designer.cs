namespace RennoTra.Forms
{
    partial class MoexMarkets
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

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.cmbMarkets = new System.Windows.Forms.ComboBox();
            this.lblMarket = new System.Windows.Forms.Label();
            this.cmbEngines = new System.Windows.Forms.ComboBox();
            this.lblEngine = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.cmbMarkets, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblMarket, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cmbEngines, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblEngine, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(451, 57);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // cmbMarkets
            // 
            this.cmbMarkets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbMarkets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMarkets.FormattingEnabled = true;
            this.cmbMarkets.Location = new System.Drawing.Point(93, 31);
            this.cmbMarkets.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.cmbMarkets.Name = "cmbMarkets";
            this.cmbMarkets.Size = new System.Drawing.Size(358, 21);
            this.cmbMarkets.TabIndex = 7;
            // 
            // lblMarket
            // 
            this.lblMarket.AutoSize = true;
            this.lblMarket.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblMarket.Location = new System.Drawing.Point(44, 34);
            this.lblMarket.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblMarket.Name = "lblMarket";
            this.lblMarket.Size = new System.Drawing.Size(43, 23);
            this.lblMarket.TabIndex = 6;
            this.lblMarket.Text = "Рынок:";
            // 
            // cmbEngines
            // 
            this.cmbEngines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbEngines.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbEngines.FormattingEnabled = true;
            this.cmbEngines.Location = new System.Drawing.Point(93, 3);
            this.cmbEngines.Margin = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.cmbEngines.Name = "cmbEngines";
            this.cmbEngines.Size = new System.Drawing.Size(358, 21);
            this.cmbEngines.TabIndex = 5;
            // 
            // lblEngine
            // 
            this.lblEngine.AutoSize = true;
            this.lblEngine.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblEngine.Location = new System.Drawing.Point(4, 6);
            this.lblEngine.Margin = new System.Windows.Forms.Padding(3, 6, 3, 0);
            this.lblEngine.Name = "lblEngine";
            this.lblEngine.Size = new System.Drawing.Size(83, 22);
            this.lblEngine.TabIndex = 4;
            this.lblEngine.Text = "Торг. система:";
            // 
            // MoexMarkets
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MoexMarkets";
            this.Size = new System.Drawing.Size(451, 57);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ComboBox cmbMarkets;
        private System.Windows.Forms.Label lblMarket;
        private System.Windows.Forms.ComboBox cmbEngines;
        private System.Windows.Forms.Label lblEngine;
    }
}
