using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.UI;
using RennoTra.UI.Controls;
using RennoTra.UI.PagingForm;

namespace RennoTra.Forms
{
	partial class ColumnsControl
	{
		private class ColSets : Dictionary<string, string[]> { }

		internal enum ListType { Both, Available, Selected };

		private enum MoveItems { Selected, All, OnSheet, ByRightClick };

		private const string DEFAULT_AVAILABLE_TEXT = "Доступные поля";
		

		private IFieldsSettings _fields;


		private IWithTooltips _withTooltips;
		private IHeaderType _headerType;
		private IHeaderCase _headerCase;


		private List<FilteredColumnsList.ListItem> _allFields;
		private List<FilteredColumnsList.ListItem> _displayFields;
		private List<BaseColumns> _origDisplayFields;

		private ColSets _colSets = new ColSets();

		private IUniversalFieldsProvider _fieldsProvider;

		/// <summary>
		/// Игнорировать событие AddressChanged
		/// </summary>
		private bool _ignoreAddressChanged;

		private readonly float _defaultColsetsHeight;
		private readonly float _defaultHeaderButtonsHeight;
		private readonly System.Threading.Tasks.TaskScheduler _taskScheduler;

		private bool _displayMemberManuallyChanged;


		const int NEW_SET = 0;
		const int DEFAULT_SET = 1;

		private SpinnerTimer _animateTimer = new SpinnerTimer();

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnsControl));
			this.buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.btnRemoveAll = new System.Windows.Forms.Button();
			this.btnAdd = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnAddAll = new System.Windows.Forms.Button();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.cbFieldSets = new System.Windows.Forms.ComboBox();
			this.groupSelected = new System.Windows.Forms.GroupBox();
			this.listSelected = new RennoTra.UI.FilteredColumnsList();
			this.groupAvailable = new System.Windows.Forms.GroupBox();
			this.columnsTree1 = new RennoTra.UI.Controls.ColumnsTree();
			this.tlpHeaderType = new System.Windows.Forms.TableLayoutPanel();
			this.label1 = new System.Windows.Forms.Label();
			this.cbColStyle = new System.Windows.Forms.ComboBox();
			this.panel3 = new System.Windows.Forms.Panel();
			this.btnDelColSet = new System.Windows.Forms.Button();
			this.btnSaveColSet = new System.Windows.Forms.Button();
			this.llFieldsDictionary = new System.Windows.Forms.LinkLabel();
			this.accordionControl1 = new RennoTra.UI.Controls.AccordionControl();
			this.tlpAdditional = new System.Windows.Forms.TableLayoutPanel();
			this.TipsLabel = new System.Windows.Forms.Label();
			this.CaseLabel = new System.Windows.Forms.Label();
			this.TipsTLP = new System.Windows.Forms.TableLayoutPanel();
			this.TipsYesRadioButton = new System.Windows.Forms.RadioButton();
			this.TipsNoRadioButton = new System.Windows.Forms.RadioButton();
			this.AddressLabel = new System.Windows.Forms.Label();
			this.CaseTLP = new System.Windows.Forms.TableLayoutPanel();
			this.CaseNotChangeRadioButton = new System.Windows.Forms.RadioButton();
			this.CaseToUpperRadioButton = new System.Windows.Forms.RadioButton();
			this.CaseToLowerRadioButton = new System.Windows.Forms.RadioButton();
			this.AddressRefEdit = new RefEditControl.RefEditDotNet();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.tlpMain.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.groupSelected.SuspendLayout();
			this.groupAvailable.SuspendLayout();
			this.tlpHeaderType.SuspendLayout();
			this.panel3.SuspendLayout();
			this.accordionControl1.DropZone.SuspendLayout();
			this.accordionControl1.SuspendLayout();
			this.tlpAdditional.SuspendLayout();
			this.TipsTLP.SuspendLayout();
			this.CaseTLP.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonImages
			// 
			this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImages.ImageStream")));
			this.buttonImages.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImages.Images.SetKeyName(0, "arrow_right16x16.gif");
			this.buttonImages.Images.SetKeyName(1, "arrow_rightright16x16.gif");
			this.buttonImages.Images.SetKeyName(2, "arrow_left16x16.gif");
			this.buttonImages.Images.SetKeyName(3, "arrow_leftleft16x16.gif");
			this.buttonImages.Images.SetKeyName(4, "arrow_up16x16.gif");
			this.buttonImages.Images.SetKeyName(5, "arrow_down16x16.gif");
			// 
			// tlpMain
			// 
			this.tlpMain.AutoSize = true;
			this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpMain.ColumnCount = 4;
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 53F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 60F));
			this.tlpMain.Controls.Add(this.tableLayoutPanel2, 1, 3);
			this.tlpMain.Controls.Add(this.tableLayoutPanel1, 0, 1);
			this.tlpMain.Controls.Add(this.groupSelected, 2, 3);
			this.tlpMain.Controls.Add(this.groupAvailable, 0, 3);
			this.tlpMain.Controls.Add(this.tlpHeaderType, 0, 0);
			this.tlpMain.Controls.Add(this.panel3, 2, 1);
			this.tlpMain.Controls.Add(this.llFieldsDictionary, 0, 4);
			this.tlpMain.Controls.Add(this.accordionControl1, 0, 2);
			this.tlpMain.Controls.Add(this.tableLayoutPanel3, 3, 3);
			this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpMain.Location = new System.Drawing.Point(0, 0);
			this.tlpMain.Margin = new System.Windows.Forms.Padding(4);
			this.tlpMain.Name = "tlpMain";
			this.tlpMain.RowCount = 5;
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tlpMain.Size = new System.Drawing.Size(1091, 594);
			this.tlpMain.TabIndex = 0;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.ColumnCount = 1;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.Controls.Add(this.btnRemoveAll, 0, 5);
			this.tableLayoutPanel2.Controls.Add(this.btnAdd, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.btnRemove, 0, 4);
			this.tableLayoutPanel2.Controls.Add(this.btnAddAll, 0, 2);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(492, 210);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 6;
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 46F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
			this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 39F));
			this.tableLayoutPanel2.Size = new System.Drawing.Size(47, 356);
			this.tableLayoutPanel2.TabIndex = 9;
			// 
			// btnRemoveAll
			// 
			this.btnRemoveAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnRemoveAll.Enabled = false;
			this.btnRemoveAll.ImageIndex = 3;
			this.btnRemoveAll.ImageList = this.buttonImages;
			this.btnRemoveAll.Location = new System.Drawing.Point(5, 321);
			this.btnRemoveAll.Margin = new System.Windows.Forms.Padding(4);
			this.btnRemoveAll.Name = "btnRemoveAll";
			this.btnRemoveAll.Size = new System.Drawing.Size(37, 28);
			this.btnRemoveAll.TabIndex = 8;
			this.btnRemoveAll.UseVisualStyleBackColor = true;
			// 
			// btnAdd
			// 
			this.btnAdd.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnAdd.Enabled = false;
			this.btnAdd.ImageIndex = 0;
			this.btnAdd.ImageList = this.buttonImages;
			this.btnAdd.Location = new System.Drawing.Point(5, 50);
			this.btnAdd.Margin = new System.Windows.Forms.Padding(4);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(37, 28);
			this.btnAdd.TabIndex = 5;
			this.btnAdd.UseVisualStyleBackColor = true;
			// 
			// btnRemove
			// 
			this.btnRemove.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnRemove.Enabled = false;
			this.btnRemove.ImageIndex = 2;
			this.btnRemove.ImageList = this.buttonImages;
			this.btnRemove.Location = new System.Drawing.Point(5, 282);
			this.btnRemove.Margin = new System.Windows.Forms.Padding(4);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(37, 28);
			this.btnRemove.TabIndex = 7;
			this.btnRemove.UseVisualStyleBackColor = true;
			// 
			// btnAddAll
			// 
			this.btnAddAll.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnAddAll.Enabled = false;
			this.btnAddAll.ImageIndex = 1;
			this.btnAddAll.ImageList = this.buttonImages;
			this.btnAddAll.Location = new System.Drawing.Point(5, 89);
			this.btnAddAll.Margin = new System.Windows.Forms.Padding(4);
			this.btnAddAll.Name = "btnAddAll";
			this.btnAddAll.Size = new System.Drawing.Size(37, 28);
			this.btnAddAll.TabIndex = 6;
			this.btnAddAll.UseVisualStyleBackColor = true;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tlpMain.SetColumnSpan(this.tableLayoutPanel1, 2);
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cbFieldSets, 1, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 37);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.Size = new System.Drawing.Size(542, 37);
			this.tableLayoutPanel1.TabIndex = 13;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(4, 4);
			this.label2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 0);
			this.label2.Name = "label2";
			this.label2.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
			this.label2.Size = new System.Drawing.Size(123, 22);
			this.label2.TabIndex = 0;
			this.label2.Text = "Наборы колонок:";
			// 
			// cbFieldSets
			// 
			this.cbFieldSets.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbFieldSets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFieldSets.FormattingEnabled = true;
			this.cbFieldSets.Items.AddRange(new object[] {
			"<новый>",
			"<по умолчанию>"});
			this.cbFieldSets.Location = new System.Drawing.Point(144, 6);
			this.cbFieldSets.Margin = new System.Windows.Forms.Padding(4, 6, 4, 4);
			this.cbFieldSets.Name = "cbFieldSets";
			this.cbFieldSets.Size = new System.Drawing.Size(394, 24);
			this.cbFieldSets.TabIndex = 1;
			// 
			// groupSelected
			// 
			this.groupSelected.Controls.Add(this.listSelected);
			this.groupSelected.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupSelected.Location = new System.Drawing.Point(546, 212);
			this.groupSelected.Margin = new System.Windows.Forms.Padding(4);
			this.groupSelected.Name = "groupSelected";
			this.groupSelected.Padding = new System.Windows.Forms.Padding(4);
			this.groupSelected.Size = new System.Drawing.Size(481, 352);
			this.groupSelected.TabIndex = 6;
			this.groupSelected.TabStop = false;
			this.groupSelected.Text = "Выбранные поля";
			// 
			// listSelected
			// 
			this.listSelected.AllowSelfDrop = false;
			this.listSelected.AutoSize = true;
			this.listSelected.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.listSelected.DisplayMember = HeaderTypes.TechCodes;
			this.listSelected.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listSelected.Location = new System.Drawing.Point(4, 19);
			this.listSelected.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.listSelected.Name = "listSelected";
			this.listSelected.Size = new System.Drawing.Size(473, 329);
			this.listSelected.TabIndex = 1;
			// 
			// groupAvailable
			// 
			this.groupAvailable.Controls.Add(this.columnsTree1);
			this.groupAvailable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupAvailable.Location = new System.Drawing.Point(4, 212);
			this.groupAvailable.Margin = new System.Windows.Forms.Padding(4);
			this.groupAvailable.Name = "groupAvailable";
			this.groupAvailable.Padding = new System.Windows.Forms.Padding(4);
			this.groupAvailable.Size = new System.Drawing.Size(481, 352);
			this.groupAvailable.TabIndex = 4;
			this.groupAvailable.TabStop = false;
			this.groupAvailable.Text = "Все поля";
			// 
			// columnsTree1
			// 
			this.columnsTree1.DisplayMember = HeaderTypes.TechCodes;
			this.columnsTree1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.columnsTree1.FullTree = null;
			this.columnsTree1.Location = new System.Drawing.Point(4, 19);
			this.columnsTree1.Name = "columnsTree1";
			this.columnsTree1.Size = new System.Drawing.Size(473, 329);
			this.columnsTree1.TabIndex = 0;
			// 
			// tlpHeaderType
			// 
			this.tlpHeaderType.ColumnCount = 2;
			this.tlpMain.SetColumnSpan(this.tlpHeaderType, 2);
			this.tlpHeaderType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
			this.tlpHeaderType.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpHeaderType.Controls.Add(this.label1, 0, 0);
			this.tlpHeaderType.Controls.Add(this.cbColStyle, 1, 0);
			this.tlpHeaderType.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpHeaderType.Location = new System.Drawing.Point(0, 0);
			this.tlpHeaderType.Margin = new System.Windows.Forms.Padding(0);
			this.tlpHeaderType.Name = "tlpHeaderType";
			this.tlpHeaderType.RowCount = 1;
			this.tlpHeaderType.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpHeaderType.Size = new System.Drawing.Size(542, 37);
			this.tlpHeaderType.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(4, 2);
			this.label1.Margin = new System.Windows.Forms.Padding(4, 2, 4, 0);
			this.label1.Name = "label1";
			this.label1.Padding = new System.Windows.Forms.Padding(5, 6, 0, 0);
			this.label1.Size = new System.Drawing.Size(120, 22);
			this.label1.TabIndex = 0;
			this.label1.Text = "Вид заголовков:";
			// 
			// cbColStyle
			// 
			this.cbColStyle.Dock = System.Windows.Forms.DockStyle.Fill;
			this.cbColStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbColStyle.FormattingEnabled = true;
			this.cbColStyle.Location = new System.Drawing.Point(144, 6);
			this.cbColStyle.Margin = new System.Windows.Forms.Padding(4, 6, 4, 4);
			this.cbColStyle.Name = "cbColStyle";
			this.cbColStyle.Size = new System.Drawing.Size(394, 24);
			this.cbColStyle.TabIndex = 1;
			// 
			// panel3
			// 
			this.panel3.Controls.Add(this.btnDelColSet);
			this.panel3.Controls.Add(this.btnSaveColSet);
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.Location = new System.Drawing.Point(542, 37);
			this.panel3.Margin = new System.Windows.Forms.Padding(0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(489, 37);
			this.panel3.TabIndex = 14;
			// 
			// btnDelColSet
			// 
			this.btnDelColSet.Enabled = false;
			this.btnDelColSet.Image = ((System.Drawing.Image)(resources.GetObject("btnDelColSet.Image")));
			this.btnDelColSet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDelColSet.Location = new System.Drawing.Point(13, 5);
			this.btnDelColSet.Margin = new System.Windows.Forms.Padding(13, 4, 5, 2);
			this.btnDelColSet.Name = "btnDelColSet";
			this.btnDelColSet.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btnDelColSet.Size = new System.Drawing.Size(108, 26);
			this.btnDelColSet.TabIndex = 16;
			this.btnDelColSet.Text = "Удалить";
			this.btnDelColSet.UseVisualStyleBackColor = true;
			// 
			// btnSaveColSet
			// 
			this.btnSaveColSet.Enabled = false;
			this.btnSaveColSet.Image = ((System.Drawing.Image)(resources.GetObject("btnSaveColSet.Image")));
			this.btnSaveColSet.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnSaveColSet.Location = new System.Drawing.Point(130, 5);
			this.btnSaveColSet.Margin = new System.Windows.Forms.Padding(13, 4, 5, 2);
			this.btnSaveColSet.Name = "btnSaveColSet";
			this.btnSaveColSet.Padding = new System.Windows.Forms.Padding(4, 0, 0, 0);
			this.btnSaveColSet.Size = new System.Drawing.Size(108, 26);
			this.btnSaveColSet.TabIndex = 15;
			this.btnSaveColSet.Text = "Сохранить";
			this.btnSaveColSet.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.btnSaveColSet.UseVisualStyleBackColor = true;
			// 
			// llFieldsDictionary
			// 
			this.llFieldsDictionary.Dock = System.Windows.Forms.DockStyle.Fill;
			this.llFieldsDictionary.Enabled = false;
			this.llFieldsDictionary.Location = new System.Drawing.Point(5, 573);
			this.llFieldsDictionary.Margin = new System.Windows.Forms.Padding(5);
			this.llFieldsDictionary.Name = "llFieldsDictionary";
			this.llFieldsDictionary.Size = new System.Drawing.Size(479, 16);
			this.llFieldsDictionary.TabIndex = 15;
			this.llFieldsDictionary.TabStop = true;
			this.llFieldsDictionary.Text = "Выгрузить на лист справочник полей";
			// 
			// accordionControl1
			// 
			this.accordionControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.accordionControl1.AutoSize = true;
			this.accordionControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tlpMain.SetColumnSpan(this.accordionControl1, 3);
			this.accordionControl1.Cursor = System.Windows.Forms.Cursors.Hand;
			// 
			// accordionControl1.DropZone
			// 
			this.accordionControl1.DropZone.AutoSize = true;
			this.accordionControl1.DropZone.Controls.Add(this.tlpAdditional);
			this.accordionControl1.DropZone.Cursor = System.Windows.Forms.Cursors.Hand;
			this.accordionControl1.DropZone.Dock = System.Windows.Forms.DockStyle.Fill;
			this.accordionControl1.DropZone.Location = new System.Drawing.Point(0, 0);
			this.accordionControl1.DropZone.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.accordionControl1.DropZone.Name = "DropZone";
			this.accordionControl1.DropZone.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.accordionControl1.DropZone.Size = new System.Drawing.Size(1025, 130);
			this.accordionControl1.DropZone.TabIndex = 13;
			this.accordionControl1.DropZone.TabStop = false;
			this.accordionControl1.DropZone.Text = "Дополнительные настройки полей:";
			this.accordionControl1.Expanded = true;
			this.accordionControl1.Location = new System.Drawing.Point(3, 76);
			this.accordionControl1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.accordionControl1.Name = "accordionControl1";
			this.accordionControl1.Size = new System.Drawing.Size(1025, 130);
			this.accordionControl1.TabIndex = 16;
			// 
			// tlpAdditional
			// 
			this.tlpAdditional.AutoSize = true;
			this.tlpAdditional.ColumnCount = 2;
			this.tlpAdditional.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 200F));
			this.tlpAdditional.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tlpAdditional.Controls.Add(this.TipsLabel, 0, 0);
			this.tlpAdditional.Controls.Add(this.CaseLabel, 0, 1);
			this.tlpAdditional.Controls.Add(this.TipsTLP, 1, 0);
			this.tlpAdditional.Controls.Add(this.AddressLabel, 0, 2);
			this.tlpAdditional.Controls.Add(this.CaseTLP, 1, 1);
			this.tlpAdditional.Controls.Add(this.AddressRefEdit, 1, 2);
			this.tlpAdditional.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlpAdditional.Location = new System.Drawing.Point(3, 19);
			this.tlpAdditional.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.tlpAdditional.Name = "tlpAdditional";
			this.tlpAdditional.RowCount = 3;
			this.tlpAdditional.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tlpAdditional.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tlpAdditional.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 37F));
			this.tlpAdditional.Size = new System.Drawing.Size(1019, 107);
			this.tlpAdditional.TabIndex = 2;
			// 
			// TipsLabel
			// 
			this.TipsLabel.AutoSize = true;
			this.TipsLabel.Location = new System.Drawing.Point(30, 8);
			this.TipsLabel.Margin = new System.Windows.Forms.Padding(30, 8, 3, 5);
			this.TipsLabel.Name = "TipsLabel";
			this.TipsLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.TipsLabel.Size = new System.Drawing.Size(81, 18);
			this.TipsLabel.TabIndex = 1;
			this.TipsLabel.Text = "Подсказки:";
			// 
			// CaseLabel
			// 
			this.CaseLabel.AutoSize = true;
			this.CaseLabel.Location = new System.Drawing.Point(30, 43);
			this.CaseLabel.Margin = new System.Windows.Forms.Padding(30, 8, 3, 5);
			this.CaseLabel.Name = "CaseLabel";
			this.CaseLabel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this.CaseLabel.Size = new System.Drawing.Size(63, 18);
			this.CaseLabel.TabIndex = 2;
			this.CaseLabel.Text = "Регистр:";
			// 
			// TipsTLP
			// 
			this.TipsTLP.AutoSize = true;
			this.TipsTLP.ColumnCount = 2;
			this.TipsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.TipsTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.TipsTLP.Controls.Add(this.TipsYesRadioButton, 0, 0);
			this.TipsTLP.Controls.Add(this.TipsNoRadioButton, 1, 0);
			this.TipsTLP.Location = new System.Drawing.Point(200, 4);
			this.TipsTLP.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
			this.TipsTLP.Name = "TipsTLP";
			this.TipsTLP.RowCount = 1;
			this.TipsTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.TipsTLP.Size = new System.Drawing.Size(126, 24);
			this.TipsTLP.TabIndex = 8;
			// 
			// TipsYesRadioButton
			// 
			this.TipsYesRadioButton.AutoSize = true;
			this.TipsYesRadioButton.Checked = true;
			this.TipsYesRadioButton.Location = new System.Drawing.Point(3, 2);
			this.TipsYesRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.TipsYesRadioButton.Name = "TipsYesRadioButton";
			this.TipsYesRadioButton.Size = new System.Drawing.Size(49, 20);
			this.TipsYesRadioButton.TabIndex = 6;
			this.TipsYesRadioButton.TabStop = true;
			this.TipsYesRadioButton.Text = "Да";
			this.TipsYesRadioButton.UseVisualStyleBackColor = true;
			// 
			// TipsNoRadioButton
			// 
			this.TipsNoRadioButton.AutoSize = true;
			this.TipsNoRadioButton.Location = new System.Drawing.Point(66, 2);
			this.TipsNoRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.TipsNoRadioButton.Name = "TipsNoRadioButton";
			this.TipsNoRadioButton.Size = new System.Drawing.Size(57, 20);
			this.TipsNoRadioButton.TabIndex = 7;
			this.TipsNoRadioButton.TabStop = true;
			this.TipsNoRadioButton.Text = "Нет";
			this.TipsNoRadioButton.UseVisualStyleBackColor = true;
			// 
			// AddressLabel
			// 
			this.AddressLabel.AutoSize = true;
			this.AddressLabel.Location = new System.Drawing.Point(30, 78);
			this.AddressLabel.Margin = new System.Windows.Forms.Padding(30, 8, 3, 5);
			this.AddressLabel.Name = "AddressLabel";
			this.AddressLabel.Size = new System.Drawing.Size(111, 16);
			this.AddressLabel.TabIndex = 3;
			this.AddressLabel.Text = "Ссылка на поля:";
			// 
			// CaseTLP
			// 
			this.CaseTLP.ColumnCount = 3;
			this.CaseTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.CaseTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.CaseTLP.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 33.33333F));
			this.CaseTLP.Controls.Add(this.CaseNotChangeRadioButton, 0, 0);
			this.CaseTLP.Controls.Add(this.CaseToUpperRadioButton, 1, 0);
			this.CaseTLP.Controls.Add(this.CaseToLowerRadioButton, 2, 0);
			this.CaseTLP.Location = new System.Drawing.Point(200, 40);
			this.CaseTLP.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.CaseTLP.Name = "CaseTLP";
			this.CaseTLP.RowCount = 1;
			this.CaseTLP.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.CaseTLP.Size = new System.Drawing.Size(466, 25);
			this.CaseTLP.TabIndex = 9;
			// 
			// CaseNotChangeRadioButton
			// 
			this.CaseNotChangeRadioButton.AutoSize = true;
			this.CaseNotChangeRadioButton.Checked = true;
			this.CaseNotChangeRadioButton.Location = new System.Drawing.Point(3, 2);
			this.CaseNotChangeRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.CaseNotChangeRadioButton.Name = "CaseNotChangeRadioButton";
			this.CaseNotChangeRadioButton.Size = new System.Drawing.Size(115, 20);
			this.CaseNotChangeRadioButton.TabIndex = 0;
			this.CaseNotChangeRadioButton.TabStop = true;
			this.CaseNotChangeRadioButton.Text = "Не изменять";
			this.CaseNotChangeRadioButton.UseVisualStyleBackColor = true;
			// 
			// CaseToUpperRadioButton
			// 
			this.CaseToUpperRadioButton.AutoSize = true;
			this.CaseToUpperRadioButton.Location = new System.Drawing.Point(158, 2);
			this.CaseToUpperRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.CaseToUpperRadioButton.Name = "CaseToUpperRadioButton";
			this.CaseToUpperRadioButton.Size = new System.Drawing.Size(106, 20);
			this.CaseToUpperRadioButton.TabIndex = 1;
			this.CaseToUpperRadioButton.TabStop = true;
			this.CaseToUpperRadioButton.Text = "К верхнему";
			this.CaseToUpperRadioButton.UseVisualStyleBackColor = true;
			// 
			// CaseToLowerRadioButton
			// 
			this.CaseToLowerRadioButton.AutoSize = true;
			this.CaseToLowerRadioButton.Location = new System.Drawing.Point(313, 2);
			this.CaseToLowerRadioButton.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.CaseToLowerRadioButton.Name = "CaseToLowerRadioButton";
			this.CaseToLowerRadioButton.Size = new System.Drawing.Size(101, 20);
			this.CaseToLowerRadioButton.TabIndex = 2;
			this.CaseToLowerRadioButton.TabStop = true;
			this.CaseToLowerRadioButton.Text = "К нижнему";
			this.CaseToLowerRadioButton.UseVisualStyleBackColor = true;
			// 
			// AddressRefEdit
			// 
			this.AddressRefEdit.BackColor = System.Drawing.SystemColors.Window;
			this.AddressRefEdit.Dock = System.Windows.Forms.DockStyle.Fill;
			this.AddressRefEdit.Location = new System.Drawing.Point(200, 75);
			this.AddressRefEdit.Margin = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.AddressRefEdit.Name = "AddressRefEdit";
			this.AddressRefEdit.Size = new System.Drawing.Size(819, 32);
			this.AddressRefEdit.TabIndex = 10;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.ColumnCount = 1;
			this.tableLayoutPanel3.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel3.Controls.Add(this.btnDown, 0, 2);
			this.tableLayoutPanel3.Controls.Add(this.btnUp, 0, 1);
			this.tableLayoutPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel3.Location = new System.Drawing.Point(1034, 211);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 4;
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 35F));
			this.tableLayoutPanel3.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this.tableLayoutPanel3.Size = new System.Drawing.Size(54, 354);
			this.tableLayoutPanel3.TabIndex = 17;
			// 
			// btnDown
			// 
			this.btnDown.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnDown.Enabled = false;
			this.btnDown.ImageIndex = 5;
			this.btnDown.ImageList = this.buttonImages;
			this.btnDown.Location = new System.Drawing.Point(8, 181);
			this.btnDown.Margin = new System.Windows.Forms.Padding(4);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(37, 27);
			this.btnDown.TabIndex = 11;
			this.btnDown.UseVisualStyleBackColor = true;
			// 
			// btnUp
			// 
			this.btnUp.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.btnUp.Enabled = false;
			this.btnUp.ImageIndex = 4;
			this.btnUp.ImageList = this.buttonImages;
			this.btnUp.Location = new System.Drawing.Point(8, 146);
			this.btnUp.Margin = new System.Windows.Forms.Padding(4);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(37, 27);
			this.btnUp.TabIndex = 10;
			this.btnUp.UseVisualStyleBackColor = true;
			// 
			// ColumnsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tlpMain);
			this.Margin = new System.Windows.Forms.Padding(4);
			this.Name = "ColumnsControl";
			this.Size = new System.Drawing.Size(1091, 594);
			this.tlpMain.ResumeLayout(false);
			this.tlpMain.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.groupSelected.ResumeLayout(false);
			this.groupSelected.PerformLayout();
			this.groupAvailable.ResumeLayout(false);
			this.tlpHeaderType.ResumeLayout(false);
			this.tlpHeaderType.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.accordionControl1.DropZone.ResumeLayout(false);
			this.accordionControl1.DropZone.PerformLayout();
			this.accordionControl1.ResumeLayout(false);
			this.accordionControl1.PerformLayout();
			this.tlpAdditional.ResumeLayout(false);
			this.tlpAdditional.PerformLayout();
			this.TipsTLP.ResumeLayout(false);
			this.TipsTLP.PerformLayout();
			this.CaseTLP.ResumeLayout(false);
			this.CaseTLP.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ImageList buttonImages;
		private System.Windows.Forms.TableLayoutPanel tlpMain;
		private System.Windows.Forms.Button btnRemoveAll;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button btnAddAll;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.GroupBox groupAvailable;
		private System.Windows.Forms.GroupBox groupSelected;
		private System.Windows.Forms.TableLayoutPanel tlpHeaderType;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbColStyle;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbFieldSets;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnDelColSet;
		private System.Windows.Forms.Button btnSaveColSet;
		private RennoTra.UI.FilteredColumnsList listSelected;
		private System.Windows.Forms.LinkLabel llFieldsDictionary;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private RennoTra.UI.Controls.AccordionControl accordionControl1;
		private System.Windows.Forms.TableLayoutPanel tlpAdditional;
		private System.Windows.Forms.Label TipsLabel;
		private System.Windows.Forms.Label CaseLabel;
		private System.Windows.Forms.TableLayoutPanel TipsTLP;
		private System.Windows.Forms.RadioButton TipsYesRadioButton;
		private System.Windows.Forms.RadioButton TipsNoRadioButton;
		private System.Windows.Forms.Label AddressLabel;
		private System.Windows.Forms.TableLayoutPanel CaseTLP;
		private System.Windows.Forms.RadioButton CaseNotChangeRadioButton;
		private System.Windows.Forms.RadioButton CaseToUpperRadioButton;
		private System.Windows.Forms.RadioButton CaseToLowerRadioButton;
		public RefEditControl.RefEditDotNet AddressRefEdit;
		private RennoTra.UI.Controls.ColumnsTree columnsTree1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
	}
}
