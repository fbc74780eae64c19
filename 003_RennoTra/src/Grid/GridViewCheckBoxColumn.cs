/*
 * Supplies a checkbox column whose header cell draws its own checkbox. Clicking that box sets
 * every editable cell in the column to the new state and raises OnHeaderCheckBoxClicked.
 * RefreshColumnHeaderState works the other way: it reads the row values and sets the header to
 * checked, unchecked or mixed. The header cell stores where it last drew the glyph, and its click
 * hit-test depends on that. The checkbox only responds to clicks after the header has been painted
 * once.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace RennoTra.Grid
{
    [ToolboxBitmap(typeof(DataGridViewCheckBoxColumn))]
    public class GridViewCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        #region Constructor

        public GridViewCheckBoxColumn()
        {
            var headerCell = new DataGridViewCheckBoxHeaderCell();
            HeaderCell = headerCell;
            // The header cell's constructor leaves ToggleOnCheckBoxOnly true, so only clicks on
            // the glyph toggle this column.
            Width = 50;

            headerCell.OnCheckBoxClicked += dataGridViewCheckBoxHeaderCell_OnCheckBoxClicked;
        }

        #endregion

        #region Public Event

        public event CheckBoxClickedHandler OnHeaderCheckBoxClicked;
        #endregion

        #region Public Methods

        /// <summary>
        /// Example: rows true, false gives Mixed as soon as the second row is read. Rows true, true
        /// gives Checked. An empty grid, or one holding only the new row, gives Unchecked.
        /// </summary>
        public void RefreshColumnHeaderState()
        {
            if (DataGridView == null)
            {
                return;
            }

            var checkedFound = false;
            var uncheckedFound = false;
            foreach (DataGridViewRow row in (IEnumerable) DataGridView.Rows)
            {
                // The new row is skipped; a null or non-bool value counts as unchecked.
                if (row.IsNewRow)
                {
                    continue;
                }

                // Only a boxed true counts as checked, so false, null and DBNull all set
                // uncheckedFound.
                if (row.Cells[Index].Value is bool isChecked && isChecked)
                {
                    checkedFound = true;
                }
                else
                {
                    uncheckedFound = true;
                }

                // Once both kinds have been seen the result cannot change, so the loop stops
                // early.
                if (checkedFound && uncheckedFound)
                {
                    ((DataGridViewCheckBoxHeaderCell) HeaderCell).CheckState =
                        CheckBoxState.MixedNormal;
                    return;
                }
            }

            ((DataGridViewCheckBoxHeaderCell) HeaderCell).CheckState =
                checkedFound ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
        }

        #endregion

        #region Event Handlers

        private void dataGridViewCheckBoxHeaderCell_OnCheckBoxClicked(int columnIndex, bool state)
        {
            // The first RefreshEdit discards any pending edit in the current cell so it cannot
            // overwrite the new value. The second makes an open editor show the value just
            // written.
            DataGridView.RefreshEdit();
            foreach (DataGridViewRow row in (IEnumerable) DataGridView.Rows)
            {
                // Read-only cells keep their value, so the header can show checked while some rows
                // stay false.
                if (!row.Cells[columnIndex].ReadOnly)
                {
                    row.Cells[columnIndex].Value = state;
                }
            }

            DataGridView.RefreshEdit();

            // Listeners are told only after all rows are updated, so a handler that reads the
            // column sees the final values.
            OnHeaderCheckBoxClicked?.Invoke(columnIndex, state);
        }
        #endregion
    }

    /// <summary>
    /// A column header cell that draws a checkbox glyph next to its text and toggles between
    /// checked and unchecked on click. It reports each toggle through OnCheckBoxClicked with the
    /// column index and the new state.
    /// </summary>
    internal class DataGridViewCheckBoxHeaderCell : DataGridViewColumnHeaderCell
    {
        /// <summary>
        /// This field and the next two are filled in by Paint and read by OnMouseClick. Until the
        /// first paint they are zero, so a glyph-only hit-test finds an empty box at the origin.
        /// </summary>
        private Point checkBoxLocation;
        private Size checkBoxSize;
        private CheckBoxState _checkState = CheckBoxState.UncheckedNormal;
        private Point _cellLocation = new Point();
        /// <summary>
        /// Pixels of space between the cell edge, the glyph and the text.
        /// </summary>
        private const int CheckBoxPadding = 4;
        #region Constructor

        public DataGridViewCheckBoxHeaderCell()
        {
            CheckState = CheckBoxState.UncheckedNormal;
            ToggleOnCheckBoxOnly = true;
        }

        #endregion

        #region Public Properties

        public CheckBoxState CheckState
        {
            get => _checkState;
            set
            {
                // Returning early on an unchanged state avoids a needless invalidate. DataGridView
                // is null while the cell is not attached to a grid.
                if (_checkState == value)
                {
                    return;
                }

                _checkState = value;
                DataGridView?.InvalidateCell(this);
            }
        }

        public bool ToggleOnCheckBoxOnly { get; set; }
        #endregion

        #region Public Event

        public event CheckBoxClickedHandler OnCheckBoxClicked;
        #endregion

        #region Public Methods

        /// <summary>
        /// For the header row, the width grows by the glyph width plus two paddings. Example: base
        /// width 60 with a 13-pixel glyph gives 60 + 13 + 8 = 81.
        /// </summary>
        protected override Size GetPreferredSize(
                                        Graphics graphics,
                                        DataGridViewCellStyle cellStyle,
                                        int rowIndex,
                                        Size constraintSize)
        {
            Size baseSize = base.GetPreferredSize(graphics, cellStyle, rowIndex, constraintSize);

            if (rowIndex != -1)
            {
                return baseSize;
            }

            // A negative base width means no preferred size was measured, so no glyph space is
            // added.
            if (baseSize.Width < 0)
            {
                return baseSize;
            }

            Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
            return new Size(baseSize.Width + glyphSize.Width + CheckBoxPadding * 2, baseSize.Height);
        }

        protected override void Paint(Graphics graphics,
                                        Rectangle clipBounds,
                                        Rectangle cellBounds,
                                        int rowIndex,
                                        DataGridViewElementStates dataGridViewElementState,
                                        object value,
                                        object formattedValue,
                                        string errorText,
                                        DataGridViewCellStyle cellStyle,
                                        DataGridViewAdvancedBorderStyle advancedBorderStyle,
                                        DataGridViewPaintParts paintParts)
        {
            if (rowIndex != -1)
            {
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value,
                                formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
            }
            else
            {
                // The first pass draws the background and borders; the error icon and the text are
                // left out of it.
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, dataGridViewElementState, value,
                                formattedValue, errorText, cellStyle, advancedBorderStyle,
                                paintParts & ~(DataGridViewPaintParts.ErrorIcon | DataGridViewPaintParts.ContentForeground));

                // The glyph and the text are drawn only when the caller asks for foreground
                // content.
                if ((paintParts & DataGridViewPaintParts.ContentForeground) != DataGridViewPaintParts.None)
                {
                    Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, CheckBoxState.UncheckedNormal);
                    // The glyph starts at the top-left corner plus padding, and the alignment
                    // switch below may move it down. Example for middle alignment: cell Y 0,
                    // height 30, glyph 13 gives Y = (30 - 13) / 2 = 8.
                    Point point = new Point(cellBounds.Location.X + CheckBoxPadding, cellBounds.Location.Y + CheckBoxPadding);
                    switch (cellStyle.Alignment)
                    {
                        case DataGridViewContentAlignment.MiddleLeft:
                        case DataGridViewContentAlignment.MiddleCenter:
                        case DataGridViewContentAlignment.MiddleRight:
                            point.Y = cellBounds.Y + (cellBounds.Height - glyphSize.Height) / 2;
                            break;
                        case DataGridViewContentAlignment.BottomLeft:
                        case DataGridViewContentAlignment.BottomCenter:
                        case DataGridViewContentAlignment.BottomRight:
                            point.Y = cellBounds.Y + (cellBounds.Height - glyphSize.Height - CheckBoxPadding);
                            break;
                        case DataGridViewContentAlignment.TopLeft:
                        case DataGridViewContentAlignment.TopCenter:
                        case DataGridViewContentAlignment.TopRight:
                            break;
                    }

                    // With no header text the glyph is centred. Example: cell X 0, width 50, glyph
                    // 13 gives X = 25 - 6 = 19.
                    if (string.IsNullOrEmpty(formattedValue as string))
                    {
                        point.X = cellBounds.X + (cellBounds.Width / 2) - (glyphSize.Width / 2);
                    }

                    // Saves the cell origin and the glyph rectangle in the same coordinates, so
                    // OnMouseClick can compare a click against them.
                    _cellLocation = cellBounds.Location;
                    checkBoxLocation = point;
                    checkBoxSize = glyphSize;
                    CheckBoxRenderer.DrawCheckBox(graphics, checkBoxLocation, CheckState);

                    // The text box starts after the glyph and both paddings. It is as narrow as
                    // the cell minus the glyph and the two paddings, so the text does not overlap
                    // the box.
                    Rectangle textBounds = new Rectangle(
                                                    cellBounds.X + CheckBoxPadding * 2 + glyphSize.Width,
                                                    cellBounds.Y,
                                                    cellBounds.Width - glyphSize.Width - CheckBoxPadding * 2,
                                                    cellBounds.Height);

                    base.Paint(graphics, clipBounds, textBounds, rowIndex, dataGridViewElementState,
                                    value, formattedValue, errorText, cellStyle, advancedBorderStyle,
                                    DataGridViewPaintParts.ContentForeground);
                }
            }
        }

        protected override void OnMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // The event coordinates are relative to the cell, so adding the stored cell origin
            // puts the point in the same coordinates as checkBoxLocation.
            Point p = new Point(e.X + _cellLocation.X, e.Y + _cellLocation.Y);
            // The && checks bind tighter than ||, so either a click anywhere in the header toggles
            // the box, or the point must lie inside the glyph, edges included.
            if (!ToggleOnCheckBoxOnly ||
                (p.X >= checkBoxLocation.X) && (p.X <= checkBoxLocation.X + checkBoxSize.Width) &&
                (p.Y >= checkBoxLocation.Y) && (p.Y <= checkBoxLocation.Y + checkBoxSize.Height))
            {
                // Mixed and Unchecked both become Checked, and only Checked becomes Unchecked.
                var state = CheckState == CheckBoxState.CheckedNormal;
                state = !state;
                CheckState = state ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
                OnCheckBoxClicked?.Invoke(e.ColumnIndex, state);
            }

            base.OnMouseClick(e);
        }
        #endregion
    }
}
