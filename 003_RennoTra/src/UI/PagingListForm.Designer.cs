using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RennoTra.UI
{
    partial class PagingListForm
    {
        private IContainer components;
        private ListViewEmbedding listViewEmbedding1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;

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
            this.listViewEmbedding1 = new ListViewEmbedding();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.SuspendLayout();
            // 
            // listViewEmbedding1
            // 
            this.listViewEmbedding1.Columns.AddRange(new ColumnHeader[] {
                this.columnHeader1,
                this.columnHeader2,
                this.columnHeader3,
                this.columnHeader4});
            this.listViewEmbedding1.Dock = DockStyle.Fill;
            this.listViewEmbedding1.HideSelection = false;
            this.listViewEmbedding1.Location = new Point(0, 0);
            this.listViewEmbedding1.Name = "listViewEmbedding1";
            this.listViewEmbedding1.Size = new Size(1172, 602);
            this.listViewEmbedding1.TabIndex = 0;
            this.listViewEmbedding1.UseCompatibleStateImageBehavior = false;
            this.listViewEmbedding1.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Команда";
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Лист";
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Прогресс";
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Отмена";
            // 
            // PagingListForm
            // 
            this.AutoScaleDimensions = new SizeF(9F, 20F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1172, 602);
            this.ControlBox = false;
            this.Controls.Add(this.listViewEmbedding1);
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Margin = new Padding(4, 5, 4, 5);
            this.Name = "PagingListForm";
            this.Text = "Выполняемые загрузки данных";
            this.ResumeLayout(false);
        }
    }
}
