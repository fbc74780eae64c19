using RennoTra.UI.Controls;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace RennoTra.Forms
{
    partial class RibbonDictionaryForm
    {
        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is object))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }




        /// <summary>
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(RibbonDictionaryForm));
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.label1 = new Label();
            this.btnDisplayOnList = new Button();
            this.toolStrip1 = new ToolStrip();
            this.tsbCommands = new global::System.Windows.Forms.ToolStripButton();
            this.tsbWsFunctions = new global::System.Windows.Forms.ToolStripButton();
            this.tsbComFunctions = new global::System.Windows.Forms.ToolStripButton();
            this.tsbTemplates = new global::System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new global::System.Windows.Forms.ToolStripSeparator();
            this.tsbSubscriptionNotNeeded = new global::System.Windows.Forms.ToolStripButton();
            this.tsbSubscriptionFull = new ToolStripButton();
            this.tsbSubscriptionPartial = new global::System.Windows.Forms.ToolStripButton();
            this.tsbSubscriptionNone = new global::System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.UpdateSubscriptionsButton = new global::System.Windows.Forms.ToolStripButton();
            this.tsbView = new global::System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new SplitContainer();
            this.listObjects = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.ilSubscrStatus = new ImageList(this.components);
            this.rtbMembers = new RichTextBox();
            this.timerTextBox1 = new global::RennoTra.UI.Controls.TimerTextBox();
            this.toolStrip1.SuspendLayout();
            ((ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(916, 628);
            this.btnOK.Margin = new Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(100, 28);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(1025, 628);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 28);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(11, 47);
            this.label1.Name = "label1";
            this.label1.Size = new Size(50, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "Поиск:";
            // 
            // btnDisplayOnList
            // 
            this.btnDisplayOnList.Anchor = (AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left));
            this.btnDisplayOnList.DialogResult = DialogResult.OK;
            this.btnDisplayOnList.Location = new Point(12, 628);
            this.btnDisplayOnList.Margin = new Padding(4);
            this.btnDisplayOnList.Name = "btnDisplayOnList";
            this.btnDisplayOnList.Size = new Size(201, 28);
            this.btnDisplayOnList.TabIndex = 9;
            this.btnDisplayOnList.Text = "Вывести список на лист";
            this.btnDisplayOnList.UseVisualStyleBackColor = true;
            // 
            // toolStrip1
            // 
            this.toolStrip1.ImageScalingSize = new Size(24, 24);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsbCommands,
            this.tsbWsFunctions,
            this.tsbComFunctions,
            this.tsbTemplates,
            this.toolStripSeparator1,
            this.tsbSubscriptionNotNeeded,
            this.tsbSubscriptionFull,
            this.tsbSubscriptionPartial,
            this.tsbSubscriptionNone,
            this.toolStripSeparator2,
            this.UpdateSubscriptionsButton,
            this.tsbView});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Padding = new Padding(0, 4, 1, 0);
            this.toolStrip1.Size = new Size(1136, 35);
            this.toolStrip1.TabIndex = 10;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbCommands
            // 
            this.tsbCommands.Image = (Image)resources.GetObject("tsbCommands.Image");
            this.tsbCommands.ImageTransparentColor = Color.Magenta;
            this.tsbCommands.Name = "tsbCommands";
            this.tsbCommands.Size = new Size(146, 28);
            this.tsbCommands.Tag = global::RennoTra.Models.UI.RibbonMenu.ObjectTypeEnum.Command;
            this.tsbCommands.Text = "Команды меню";
            // 
            // tsbWsFunctions
            // 
            this.tsbWsFunctions.Image = (Image)resources.GetObject("tsbWsFunctions.Image");
            this.tsbWsFunctions.ImageTransparentColor = Color.Magenta;
            this.tsbWsFunctions.Name = "tsbWsFunctions";
            this.tsbWsFunctions.Size = new Size(140, 28);
            this.tsbWsFunctions.Tag = global::RennoTra.Models.UI.RibbonMenu.ObjectTypeEnum.WorksheetFunction;
            this.tsbWsFunctions.Text = "Функции листа";
            // 
            // tsbComFunctions
            // 
            this.tsbComFunctions.Image = (Image)resources.GetObject("tsbComFunctions.Image");
            this.tsbComFunctions.ImageTransparentColor = Color.Magenta;
            this.tsbComFunctions.Name = "tsbComFunctions";
            this.tsbComFunctions.Size = new Size(136, 28);
            this.tsbComFunctions.Tag = global::RennoTra.Models.UI.RibbonMenu.ObjectTypeEnum.COMMethod;
            this.tsbComFunctions.Text = "COM-функции";
            // 
            // tsbTemplates
            // 
            this.tsbTemplates.Image = (Image)resources.GetObject("tsbTemplates.Image");
            this.tsbTemplates.ImageTransparentColor = Color.Magenta;
            this.tsbTemplates.Name = "tsbTemplates";
            this.tsbTemplates.Size = new Size(105, 28);
            this.tsbTemplates.Tag = global::RennoTra.Models.UI.RibbonMenu.ObjectTypeEnum.Template;
            this.tsbTemplates.Text = "Шаблоны";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(6, 31);
            // 
            // tsbSubscriptionNotNeeded
            // 
            this.tsbSubscriptionNotNeeded.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSubscriptionNotNeeded.Image = global::RennoTra.UI.RS.Subscription_NotNeeded;
            this.tsbSubscriptionNotNeeded.ImageTransparentColor = Color.Magenta;
            this.tsbSubscriptionNotNeeded.Name = "tsbSubscriptionNotNeeded";
            this.tsbSubscriptionNotNeeded.Size = new Size(29, 28);
            this.tsbSubscriptionNotNeeded.Tag = global::RennoTra.Models.SubscriptionStatus.NotNeeded;
            this.tsbSubscriptionNotNeeded.Text = "Подписка не требуется";
            this.tsbSubscriptionNotNeeded.ToolTipText = "Подписка не требуется";
            // 
            // tsbSubscriptionFull
            // 
            this.tsbSubscriptionFull.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSubscriptionFull.Image = global::RennoTra.UI.RS.Subscription_Full;
            this.tsbSubscriptionFull.ImageTransparentColor = Color.Magenta;
            this.tsbSubscriptionFull.Name = "tsbSubscriptionFull";
            this.tsbSubscriptionFull.Size = new Size(29, 28);
            this.tsbSubscriptionFull.Tag = global::RennoTra.Models.SubscriptionStatus.Full;
            this.tsbSubscriptionFull.Text = "Полная подписка";
            this.tsbSubscriptionFull.ToolTipText = "Полная подписка";
            // 
            // tsbSubscriptionPartial
            // 
            this.tsbSubscriptionPartial.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSubscriptionPartial.Image = global::RennoTra.UI.RS.Subscription_Partial;
            this.tsbSubscriptionPartial.ImageTransparentColor = Color.Magenta;
            this.tsbSubscriptionPartial.Name = "tsbSubscriptionPartial";
            this.tsbSubscriptionPartial.Size = new Size(29, 28);
            this.tsbSubscriptionPartial.Tag = global::RennoTra.Models.SubscriptionStatus.Partial;
            this.tsbSubscriptionPartial.Text = "Частичная подписка";
            this.tsbSubscriptionPartial.ToolTipText = "Частичная подписка (может работать некорректно)";
            // 
            // tsbSubscriptionNone
            // 
            this.tsbSubscriptionNone.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSubscriptionNone.Image = global::RennoTra.UI.RS.Subscription_None;
            this.tsbSubscriptionNone.ImageTransparentColor = Color.Magenta;
            this.tsbSubscriptionNone.Name = "tsbSubscriptionNone";
            this.tsbSubscriptionNone.Size = new Size(29, 28);
            this.tsbSubscriptionNone.Tag = global::RennoTra.Models.SubscriptionStatus.None;
            this.tsbSubscriptionNone.ToolTipText = "Нет подписки";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new Size(6, 31);
            // 
            // UpdateSubscriptionsButton
            // 
            this.UpdateSubscriptionsButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.UpdateSubscriptionsButton.Image = RennoTra.UI.RS.refresh;
            this.UpdateSubscriptionsButton.ImageTransparentColor = Color.Magenta;
            this.UpdateSubscriptionsButton.Name = "UpdateSubscriptionsButton";
            this.UpdateSubscriptionsButton.Size = new Size(29, 28);
            this.UpdateSubscriptionsButton.ToolTipText = "Обновить статусы подписки";
            // 
            // tsbView
            // 
            this.tsbView.Image = (Image)resources.GetObject("tsbView.Image");
            this.tsbView.ImageTransparentColor = Color.Magenta;
            this.tsbView.Name = "tsbView";
            this.tsbView.Size = new Size(160, 28);
            this.tsbView.Text = "Переключить вид";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = (AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right));
            this.splitContainer1.Location = new Point(12, 75);
            this.splitContainer1.Margin = new Padding(4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.listObjects);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.rtbMembers);
            this.splitContainer1.Size = new Size(1113, 538);
            this.splitContainer1.SplitterDistance = 261;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 11;
            // 
            // listObjects
            // 
            this.listObjects.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listObjects.Dock = DockStyle.Fill;
            this.listObjects.FullRowSelect = true;
            this.listObjects.HideSelection = false;
            this.listObjects.LabelEdit = true;
            this.listObjects.Location = new Point(0, 0);
            this.listObjects.Margin = new Padding(4);
            this.listObjects.Name = "listObjects";
            this.listObjects.Size = new Size(1113, 261);
            this.listObjects.SmallImageList = this.ilSubscrStatus;
            this.listObjects.TabIndex = 6;
            this.listObjects.UseCompatibleStateImageBehavior = false;
            this.listObjects.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Тип";
            this.columnHeader1.Width = 150;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Наименование";
            this.columnHeader2.Width = 250;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Описание";
            this.columnHeader3.Width = 500;
            // 
            // ilSubscrStatus
            // 
            this.ilSubscrStatus.ImageStream = (ImageListStreamer)resources.GetObject("ilSubscrStatus.ImageStream");
            this.ilSubscrStatus.TransparentColor = Color.Transparent;
            this.ilSubscrStatus.Images.SetKeyName(0, "Subscription_NotNeeded.png");
            this.ilSubscrStatus.Images.SetKeyName(1, "Subscription_Full.png");
            this.ilSubscrStatus.Images.SetKeyName(2, "Subscription_Partial.png");
            this.ilSubscrStatus.Images.SetKeyName(3, "Subscription_None.png");
            // 
            // rtbMembers
            // 
            this.rtbMembers.BorderStyle = BorderStyle.FixedSingle;
            this.rtbMembers.Dock = DockStyle.Fill;
            this.rtbMembers.Font = new Font("Courier New", 10F, FontStyle.Regular, GraphicsUnit.Point, 204);
            this.rtbMembers.Location = new Point(0, 0);
            this.rtbMembers.Margin = new Padding(3, 2, 3, 2);
            this.rtbMembers.Name = "rtbMembers";
            this.rtbMembers.ReadOnly = true;
            this.rtbMembers.Size = new Size(1113, 272);
            this.rtbMembers.TabIndex = 9;
            this.rtbMembers.Text = "";
            this.rtbMembers.WordWrap = false;
            // 
            // timerTextBox1
            // 
            this.timerTextBox1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.timerTextBox1.BackColor = SystemColors.ControlLightLight;
            this.timerTextBox1.FilterEmptyText = null;
            this.timerTextBox1.Location = new Point(62, 43);
            this.timerTextBox1.Margin = new Padding(3, 2, 3, 2);
            this.timerTextBox1.Name = "timerTextBox1";
            this.timerTextBox1.Size = new Size(832, 23);
            this.timerTextBox1.TabIndex = 12;
            // 
            // RibbonDictionaryForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(1136, 669);
            this.Controls.Add(this.timerTextBox1);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.btnDisplayOnList);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(927, 56);
            this.Name = "RibbonDictionaryForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Справочник меню надстройки";
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }




        private Button btnOK;
        private Button btnCancel;
        private Label label1;
        private Button btnDisplayOnList;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbCommands;
        private ToolStripButton tsbComFunctions;
        private ToolStripButton tsbWsFunctions;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsbView;
        private ToolStripButton tsbTemplates;
        private SplitContainer splitContainer1;
        private ListView listObjects;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private RichTextBox rtbMembers;
        private TimerTextBox timerTextBox1;
        private ImageList ilSubscrStatus;
        private ToolStripButton tsbSubscriptionNotNeeded;
        private ToolStripButton tsbSubscriptionFull;
        private ToolStripButton tsbSubscriptionPartial;
        private ToolStripButton tsbSubscriptionNone;
        private ToolStripSeparator toolStripSeparator2;
        public ToolStripButton UpdateSubscriptionsButton;
    }
}
