/*
 * ListView that hosts child controls over chosen cells. Each control is stored with its column and
 * its row's ListViewItem. After every WM_PAINT, each control is hidden, or moved to its cell's
 * bounds.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace RennoTra.UI
{
    /// <summary>
    /// Список в режиме Details с элементами управления в ячейках (индикатор, кнопка). Элемент привязан к записи
    /// списка и ставится в границы ее ячейки при каждой перерисовке; запись удалена - элемент скрыт.
    /// </summary>
    public class ListViewEmbedding : ListView
    {
        private const int WM_PAINT = 0x000F;

        /// <summary>
        /// The row is kept as a ListViewItem rather than an index, so a control follows its item
        /// when rows above it are removed or reordered.
        /// </summary>
        private readonly List<(Control Control, int Column, ListViewItem Item)> _embedded = new List<(Control Control, int Column, ListViewItem Item)>();

        public void AddEmbeddedControl(Control control, int column, int row)
        {
            // row indexes Items at the moment of adding.
            _embedded.Add((control, column, Items[row]));
            Controls.Add(control);
            PlaceControls();
        }

        public void RemoveEmbeddedControl(Control control)
        {
            _embedded.RemoveAll(v => v.Control == control);
            Controls.Remove(control);
            PlaceControls();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // Placement runs after the base paint, so controls follow scrolling and column
            // resizing.
            if (m.Msg == WM_PAINT)
                PlaceControls();
        }

        private void PlaceControls()
        {
            foreach (var (control, column, item) in _embedded)
            {
                // The control is hidden once its item has left this list or its column no longer
                // exists.
                var visible = item.ListView == this && column < Columns.Count;
                control.Visible = visible;
                if (!visible)
                    continue;
                var bounds = item.Bounds;
                // The column's left edge is the sum of the widths before it. For example, widths
                // 100 and 80 put column 2 at the row's X + 180.
                bounds.X = item.Bounds.X + GetColumnLeft(column);
                bounds.Width = Columns[column].Width;
                // Bounds are assigned only when they differ, so repeated paints do not move the
                // control again.
                if (control.Bounds != bounds)
                    control.Bounds = bounds;
            }
        }

        private int GetColumnLeft(int column)
        {
            var left = 0;
            for (var i = 0; i < column; i++)
                left += Columns[i].Width;
            return left;
        }
    }
}
