using RennoTra.Models;
using RennoTra.UI.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.Forms
{
	public partial class RsbuReportSettingsForm
	{
		private IContainer components;
		private TabControl tabControl1;
		private TabPage tabPage1;
		private ObjectRefEdit oreCompanies;
		private TabPage tabPage2;
		private TabPage tabPage3;
		private ColumnsControl columnsControl1;
		private ListView lvQuarters;
		private OkCancelHelp okCancelHelp1;
		private TabPage tabPage4;
		private RadioButton rbVertical;
		private PictureBox pictureBox1;
		private RadioButton rbHorizontal;
		private PictureBox pictureBox2;
		private Label EmptyCompaniesLabel;
		private Label EmptyQuartersLabel;
		private SplitContainer fieldsSplitContainer;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(RsbuReportSettingsForm));
			this.tabControl1 = new TabControl();
			this.tabPage4 = new TabPage();
			this.pictureBox2 = new PictureBox();
			this.rbVertical = new RadioButton();
			this.pictureBox1 = new PictureBox();
			this.rbHorizontal = new RadioButton();
			this.tabPage1 = new TabPage();
			this.oreCompanies = new ObjectRefEdit();
			this.tabPage2 = new TabPage();
			this.EmptyCompaniesLabel = new Label();
			this.lvQuarters = new ListView();
			this.tabPage3 = new TabPage();
			this.fieldsSplitContainer = new SplitContainer();
			this.EmptyQuartersLabel = new Label();
			this.columnsControl1 = new ColumnsControl();
			this.okCancelHelp1 = new OkCancelHelp();
			this.tabControl1.SuspendLayout();
			this.tabPage4.SuspendLayout();
			((ISupportInitialize)this.pictureBox2).BeginInit();
			((ISupportInitialize)this.pictureBox1).BeginInit();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			this.tabPage3.SuspendLayout();
			((ISupportInitialize)this.fieldsSplitContainer).BeginInit();
			this.fieldsSplitContainer.Panel1.SuspendLayout();
			this.fieldsSplitContainer.Panel2.SuspendLayout();
			this.fieldsSplitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tabControl1.Controls.Add(this.tabPage4);
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Location = new Point(13, 13);
			this.tabControl1.Margin = new Padding(4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(728, 578);
			this.tabControl1.TabIndex = 10;
			// 
			// tabPage4
			// 
			this.tabPage4.Controls.Add(this.pictureBox2);
			this.tabPage4.Controls.Add(this.rbVertical);
			this.tabPage4.Controls.Add(this.pictureBox1);
			this.tabPage4.Controls.Add(this.rbHorizontal);
			this.tabPage4.Location = new Point(4, 25);
			this.tabPage4.Name = "tabPage4";
			this.tabPage4.Size = new Size(710, 538);
			this.tabPage4.TabIndex = 3;
			this.tabPage4.Text = "Ориентация таблицы";
			this.tabPage4.UseVisualStyleBackColor = true;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.pictureBox2.Image = (Image)resources.GetObject("pictureBox2.Image");
			this.pictureBox2.Location = new Point(14, 282);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new Size(678, 170);
			this.pictureBox2.TabIndex = 3;
			this.pictureBox2.TabStop = false;
			// 
			// rbVertical
			// 
			this.rbVertical.AutoSize = true;
			this.rbVertical.Location = new Point(14, 256);
			this.rbVertical.Name = "rbVertical";
			this.rbVertical.Size = new Size(114, 20);
			this.rbVertical.TabIndex = 2;
			this.rbVertical.TabStop = true;
			this.rbVertical.Text = "Вертикально";
			this.rbVertical.UseVisualStyleBackColor = true;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
			this.pictureBox1.Location = new Point(14, 41);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(680, 193);
			this.pictureBox1.TabIndex = 1;
			this.pictureBox1.TabStop = false;
			// 
			// rbHorizontal
			// 
			this.rbHorizontal.AutoSize = true;
			this.rbHorizontal.Location = new Point(14, 15);
			this.rbHorizontal.Name = "rbHorizontal";
			this.rbHorizontal.Size = new Size(129, 20);
			this.rbHorizontal.TabIndex = 0;
			this.rbHorizontal.TabStop = true;
			this.rbHorizontal.Text = "Горизонтально";
			this.rbHorizontal.UseVisualStyleBackColor = true;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.oreCompanies);
			this.tabPage1.Location = new Point(4, 25);
			this.tabPage1.Margin = new Padding(4);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new Padding(4);
			this.tabPage1.Size = new Size(710, 538);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Компании";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// oreCompanies
			// 
			this.oreCompanies.Dock = DockStyle.Fill;
			this.oreCompanies.Location = new Point(4, 4);
			this.oreCompanies.Margin = new Padding(5, 6, 5, 6);
			this.oreCompanies.Name = "oreCompanies";
			this.oreCompanies.Size = new Size(702, 530);
			this.oreCompanies.TabIndex = 7;
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.EmptyCompaniesLabel);
			this.tabPage2.Controls.Add(this.lvQuarters);
			this.tabPage2.Location = new Point(4, 25);
			this.tabPage2.Margin = new Padding(4);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new Padding(4);
			this.tabPage2.Size = new Size(710, 538);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Кварталы";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// EmptyCompaniesLabel
			// 
			this.EmptyCompaniesLabel.AutoSize = true;
			this.EmptyCompaniesLabel.Location = new Point(8, 8);
			this.EmptyCompaniesLabel.Name = "EmptyCompaniesLabel";
			this.EmptyCompaniesLabel.Size = new Size(422, 16);
			this.EmptyCompaniesLabel.TabIndex = 1;
			this.EmptyCompaniesLabel.Text = "Для отображения кварталов, выберите хотя бы одну компанию.";
			// 
			// lvQuarters
			// 
			this.lvQuarters.CheckBoxes = true;
			this.lvQuarters.Dock = DockStyle.Fill;
			this.lvQuarters.HideSelection = false;
			this.lvQuarters.Location = new Point(4, 4);
			this.lvQuarters.Margin = new Padding(4);
			this.lvQuarters.Name = "lvQuarters";
			this.lvQuarters.Size = new Size(702, 530);
			this.lvQuarters.TabIndex = 0;
			this.lvQuarters.UseCompatibleStateImageBehavior = false;
			this.lvQuarters.View = View.List;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.fieldsSplitContainer);
			this.tabPage3.Location = new Point(4, 25);
			this.tabPage3.Margin = new Padding(4);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new Size(720, 549);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Поля";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// fieldsSplitContainer
			// 
			this.fieldsSplitContainer.Dock = DockStyle.Fill;
			this.fieldsSplitContainer.FixedPanel = FixedPanel.Panel1;
			this.fieldsSplitContainer.Location = new Point(0, 0);
			this.fieldsSplitContainer.Name = "fieldsSplitContainer";
			this.fieldsSplitContainer.Orientation = Orientation.Horizontal;
			this.fieldsSplitContainer.Panel1.BackgroundImageLayout = ImageLayout.None;
			this.fieldsSplitContainer.Panel1.Controls.Add(this.EmptyQuartersLabel);
			this.fieldsSplitContainer.Panel2.Controls.Add(this.columnsControl1);
			this.fieldsSplitContainer.Size = new Size(720, 549);
			this.fieldsSplitContainer.SplitterDistance = 36;
			this.fieldsSplitContainer.TabIndex = 2;
			// 
			// EmptyQuartersLabel
			// 
			this.EmptyQuartersLabel.AutoSize = true;
			this.EmptyQuartersLabel.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
			this.EmptyQuartersLabel.Location = new Point(12, 9);
			this.EmptyQuartersLabel.Name = "EmptyQuartersLabel";
			this.EmptyQuartersLabel.Size = new Size(485, 16);
			this.EmptyQuartersLabel.TabIndex = 1;
			this.EmptyQuartersLabel.Text = "Для отображения полей отчета, выберите хотя бы один квартал";
			// 
			// columnsControl1
			// 
			this.columnsControl1.CodesSource = InputSource.UI;
			this.columnsControl1.DisplayMember = default(HeaderTypes);
			this.columnsControl1.Dock = DockStyle.Fill;
			this.columnsControl1.Location = new Point(0, 0);
			this.columnsControl1.Margin = new Padding(5, 6, 5, 6);
			this.columnsControl1.Name = "columnsControl1";
			this.columnsControl1.Size = new Size(720, 509);
			this.columnsControl1.TabIndex = 0;
			// 
			// okCancelHelp1
			// 
			this.okCancelHelp1.Dock = DockStyle.Bottom;
			this.okCancelHelp1.LinkVisible = true;
			this.okCancelHelp1.Location = new Point(0, 597);
			this.okCancelHelp1.Margin = new Padding(3, 2, 3, 2);
			this.okCancelHelp1.MaximumSize = new Size(0, 46);
			this.okCancelHelp1.MinimumSize = new Size(444, 46);
			this.okCancelHelp1.Name = "okCancelHelp1";
			this.okCancelHelp1.OkEnabled = true;
			this.okCancelHelp1.Size = new Size(754, 46);
			this.okCancelHelp1.TabIndex = 15;
			// 
			// RsbuReportSettingsForm
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(754, 643);
			this.Controls.Add(this.okCancelHelp1);
			this.Controls.Add(this.tabControl1);
			this.Margin = new Padding(4);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(644, 630);
			this.Name = "RsbuReportSettingsForm";
			this.Text = "Отчетность РСБУ";
			this.tabControl1.ResumeLayout(false);
			this.tabPage4.ResumeLayout(false);
			this.tabPage4.PerformLayout();
			((ISupportInitialize)this.pictureBox2).EndInit();
			((ISupportInitialize)this.pictureBox1).EndInit();
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			this.tabPage2.PerformLayout();
			this.tabPage3.ResumeLayout(false);
			this.fieldsSplitContainer.Panel1.ResumeLayout(false);
			this.fieldsSplitContainer.Panel1.PerformLayout();
			this.fieldsSplitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)this.fieldsSplitContainer).EndInit();
			this.fieldsSplitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
