/*
 * Adds a checkbox to the header of a text column and keeps a Checked flag in step with it. A click
 * anywhere in the header toggles the box, updates Checked and re-raises the click as
 * OnHeaderCheckBoxClicked. No row values are changed.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace RennoTra.Grid
{
    [ToolboxBitmap(typeof(DataGridViewTextBoxColumn))]
    public class CheckHeaderColumn : DataGridViewTextBoxColumn
    {
        #region Private Fields

        bool _checked;
        #endregion

        #region Constructor

        public CheckHeaderColumn()
            : base()
        {
            // Setting ToggleOnCheckBoxOnly to false overrides the header cell's default of true,
            // so a click anywhere in the header counts.
            var headerCell = new DataGridViewCheckBoxHeaderCell
            {
                ToggleOnCheckBoxOnly = false
            };

            HeaderCell = headerCell;
            headerCell.OnCheckBoxClicked += dataGridViewCheckBoxHeaderCell_OnCheckBoxClicked;
        }

        #endregion

        public override object Clone()
            => base.Clone();

        #region Public Properties

        public bool Checked
        {
            get { return _checked; }
            set
            {
                // Returning early on an unchanged value skips writing the header state, which
                // would otherwise invalidate the cell again.
                if (_checked == value)
                {
                    return;
                }

                _checked = value;
                (HeaderCell as DataGridViewCheckBoxHeaderCell).CheckState =
                    _checked ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal;
            }
        }
        #endregion

        #region Public Event

        public event CheckBoxClickedHandler OnHeaderCheckBoxClicked;
        #endregion

        #region Event Handlers

        private void dataGridViewCheckBoxHeaderCell_OnCheckBoxClicked(int columnIndex, bool state)
        {
            // The header has already switched its own state, so this call only updates _checked.
            // The header write inside the setter then sees an equal state and does not repaint.
            Checked = state;
            OnHeaderCheckBoxClicked?.Invoke(columnIndex, state);
        }

        #endregion
    }
}
