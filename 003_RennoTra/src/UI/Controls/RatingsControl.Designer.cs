namespace RennoTra.UI.Controls
{
    partial class RatingsControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RatingsControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.llRatingsList = new System.Windows.Forms.LinkLabel();
            this.llRatingsDictionary = new System.Windows.Forms.LinkLabel();
            this.oreRatings = new RennoTra.Forms.ObjectRefEdit();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.cbRatingSets = new System.Windows.Forms.ComboBox();
            this.btnDelColSet = new System.Windows.Forms.Button();
            this.btnSaveColSet = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.llRatingsList, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.llRatingsDictionary, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.oreRatings, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 40F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(787, 557);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // llRatingsList
            // 
            this.llRatingsList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.llRatingsList.AutoSize = true;
            this.llRatingsList.Location = new System.Drawing.Point(4, 542);
            this.llRatingsList.Margin = new System.Windows.Forms.Padding(4, 5, 4, 0);
            this.llRatingsList.Name = "llRatingsList";
            this.llRatingsList.Size = new System.Drawing.Size(235, 15);
            this.llRatingsList.TabIndex = 7;
            this.llRatingsList.TabStop = true;
            this.llRatingsList.Text = "Вывести на лист списки рейтингов";
            // 
            // llRatingsDictionary
            // 
            this.llRatingsDictionary.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.llRatingsDictionary.AutoSize = true;
            this.llRatingsDictionary.Location = new System.Drawing.Point(4, 522);
            this.llRatingsDictionary.Margin = new System.Windows.Forms.Padding(4, 5, 4, 0);
            this.llRatingsDictionary.Name = "llRatingsDictionary";
            this.llRatingsDictionary.Size = new System.Drawing.Size(292, 15);
            this.llRatingsDictionary.TabIndex = 6;
            this.llRatingsDictionary.TabStop = true;
            this.llRatingsDictionary.Text = "Вывести на лист классификатор рейтингов";
            // 
            // oreRatings
            // 
            this.oreRatings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.oreRatings.Location = new System.Drawing.Point(0, 40);
            this.oreRatings.Margin = new System.Windows.Forms.Padding(0);
            this.oreRatings.Name = "oreRatings";
            this.oreRatings.Size = new System.Drawing.Size(787, 477);
            this.oreRatings.TabIndex = 5;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.cbRatingSets);
            this.panel1.Controls.Add(this.btnDelColSet);
            this.panel1.Controls.Add(this.btnSaveColSet);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(781, 34);
            this.panel1.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(-4, 4);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
            this.label2.Size = new System.Drawing.Size(138, 22);
            this.label2.TabIndex = 17;
            this.label2.Text = "Наборы рейтингов:";
            // 
            // cbRatingSets
            // 
            this.cbRatingSets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cbRatingSets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRatingSets.FormattingEnabled = true;
            this.cbRatingSets.Items.AddRange(new object[] {
            "<новый>",
            "<по умолчанию>"});
            this.cbRatingSets.Location = new System.Drawing.Point(164, 6);
            this.cbRatingSets.Margin = new System.Windows.Forms.Padding(4, 6, 4, 4);
            this.cbRatingSets.Name = "cbRatingSets";
            this.cbRatingSets.Size = new System.Drawing.Size(380, 24);
            this.cbRatingSets.TabIndex = 18;
            // 
            // btnDelColSet
            // 
            this.btnDelColSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDelColSet.Enabled = false;
            this.btnDelColSet.Image = ((System.Drawing.Image)(resources.GetObject("btnDelColSet.Image")));
            this.btnDelColSet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDelColSet.Location = new System.Drawing.Point(557, 5);
            this.btnDelColSet.Margin = new System.Windows.Forms.Padding(13, 4, 5, 2);
            this.btnDelColSet.Name = "btnDelColSet";
            this.btnDelColSet.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnDelColSet.Size = new System.Drawing.Size(108, 26);
            this.btnDelColSet.TabIndex = 20;
            this.btnDelColSet.Text = "Удалить";
            this.btnDelColSet.UseVisualStyleBackColor = true;
            // 
            // btnSaveColSet
            // 
            this.btnSaveColSet.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSaveColSet.Enabled = false;
            this.btnSaveColSet.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveColSet.Image")));
            this.btnSaveColSet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnSaveColSet.Location = new System.Drawing.Point(668, 5);
            this.btnSaveColSet.Margin = new System.Windows.Forms.Padding(13, 4, 5, 2);
            this.btnSaveColSet.Name = "btnSaveColSet";
            this.btnSaveColSet.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
            this.btnSaveColSet.Size = new System.Drawing.Size(108, 26);
            this.btnSaveColSet.TabIndex = 19;
            this.btnSaveColSet.Text = "Сохранить";
            this.btnSaveColSet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.btnSaveColSet.UseVisualStyleBackColor = true;
            // 
            // RatingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "RatingsControl";
            this.Size = new System.Drawing.Size(787, 557);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private RennoTra.Forms.ObjectRefEdit oreRatings;
        private System.Windows.Forms.LinkLabel llRatingsList;
        private System.Windows.Forms.LinkLabel llRatingsDictionary;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cbRatingSets;
        private System.Windows.Forms.Button btnDelColSet;
        private System.Windows.Forms.Button btnSaveColSet;
    }
}
