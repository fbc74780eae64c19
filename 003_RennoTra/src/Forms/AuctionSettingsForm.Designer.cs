namespace RennoTra.Forms
{
    partial class AuctionSettingsForm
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.columnsControl1 = new ColumnsControl();
            this.okCancelHelp1 = new RennoTra.UI.Controls.OkCancelHelp();
            this.dateFromToRef1 = new RennoTra.UI.Controls.RefEdit.DateFromToRef();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.columnsControl1);
            this.groupBox1.Location = new System.Drawing.Point(13, 127);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(599, 532);
            this.groupBox1.TabIndex = 15;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Поля";
            // 
            // columnsControl1
            // 
            this.columnsControl1.CodesSource = InputSource.UI;
            this.columnsControl1.DisplayMember = RennoTra.Models.HeaderTypes.Name;
            this.columnsControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.columnsControl1.FieldsProvider = null;
            this.columnsControl1.Location = new System.Drawing.Point(4, 19);
            this.columnsControl1.Margin = new System.Windows.Forms.Padding(5);
            this.columnsControl1.Name = "columnsControl1";
            this.columnsControl1.Settings = null;
            this.columnsControl1.Size = new System.Drawing.Size(591, 509);
            this.columnsControl1.TabIndex = 0;
            // 
            // okCancelHelp1
            // 
            this.okCancelHelp1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelHelp1.LinkVisible = true;
            this.okCancelHelp1.Location = new System.Drawing.Point(0, 658);
            this.okCancelHelp1.Margin = new System.Windows.Forms.Padding(1);
            this.okCancelHelp1.MaximumSize = new System.Drawing.Size(0, 46);
            this.okCancelHelp1.MinimumSize = new System.Drawing.Size(444, 46);
            this.okCancelHelp1.Name = "okCancelHelp1";
            this.okCancelHelp1.OkEnabled = true;
            this.okCancelHelp1.Size = new System.Drawing.Size(635, 46);
            this.okCancelHelp1.TabIndex = 16;
            // 
            // dateFromToRef1
            // 
            this.dateFromToRef1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dateFromToRef1.Location = new System.Drawing.Point(20, 13);
            this.dateFromToRef1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dateFromToRef1.Name = "dateFromToRef1";
            this.dateFromToRef1.Size = new System.Drawing.Size(592, 108);
            this.dateFromToRef1.TabIndex = 17;
            // 
            // AuctionSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(635, 704);
            this.Controls.Add(this.dateFromToRef1);
            this.Controls.Add(this.okCancelHelp1);
            this.Controls.Add(this.groupBox1);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(600, 700);
            this.Name = "AuctionSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Первичные размещения облигаций";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private RennoTra.UI.Controls.OkCancelHelp okCancelHelp1;
        private ColumnsControl columnsControl1;
        private RennoTra.UI.Controls.RefEdit.DateFromToRef dateFromToRef1;
    }
}
