/*
 * Lets the user send output either to a new sheet or to an existing sheet starting at a cell
 * picked in a RefEdit. The Settings setter keeps the IOutput object and shows its choice on the
 * radio buttons. The getter writes the current choice back into that same object, so reading
 * Settings both updates and returns it. EditMode disables the whole control and forces NewSheet to
 * false on read. IsAddressCorrect lets the host check the cell reference before reading the
 * settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetOffice.ExcelApi;
using RefEditControl;
using RennoTra.Models;

namespace RennoTra.UI.Controls
{
    /// <summary>
    /// Куда выводить результат (настройки IOutput): на новый лист или на лист, начиная с заданной ячейки.
    /// В режиме редактирования существующей таблицы место вывода не меняется.
    /// </summary>
    public class OutputRefEdit : UserControl, ISettingsControl<IOutput>, IWorksheet, IControlWithValidator
    {
        private readonly RadioButton _rbNewSheet = new RadioButton { Text = "Вывести на новый лист", AutoSize = true, Checked = true };
        private readonly RadioButton _rbCell = new RadioButton { Text = "Вывести на лист, начиная с ячейки", AutoSize = true };
        private readonly RefEditDotNet _refEdit = new RefEditDotNet { Dock = DockStyle.Fill };
        private IOutput _settings;
        private bool _editMode;

        public OutputRefEdit()
        {
            SuspendLayout();
            var group = new GroupBox { Text = "Вывод", Dock = DockStyle.Fill };
            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            table.Controls.Add(_rbNewSheet, 0, 0);
            table.Controls.Add(_rbCell, 0, 1);
            table.Controls.Add(_refEdit, 1, 1);
            group.Controls.Add(table);
            Controls.Add(group);
            Size = new Size(600, 100);
            ResumeLayout(false);
            // The reference box starts disabled to match the initially checked new-sheet option;
            // the handler below keeps the two in step.
            _refEdit.Enabled = false;
            _rbCell.CheckedChanged += (s, e) => _refEdit.Enabled = _rbCell.Checked;
            // Any non-empty address set on the box, including one set by the Settings setter,
            // selects the cell option. Clearing the address leaves the choice unchanged.
            _refEdit.AddressChanged += (s, e) => { if (_refEdit.Address.Is()) _rbCell.Checked = true; };
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool EditMode
        {
            get => _editMode;
            // Disabling the control keeps the output place from being changed while an existing
            // table is edited.
            set { _editMode = value; Enabled = !value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Worksheet Worksheet { get => _refEdit.Worksheet; set => _refEdit.Worksheet = value; }

        /// <summary>
        /// При чтении выбор с формы записывается в настройки.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IOutput Settings
        {
            get
            {
                // Without a settings object nothing is written and null is returned.
                if (_settings != null)
                {
                    // In edit mode NewSheet is written false even when the new-sheet option is
                    // checked.
                    _settings.NewSheet = _rbNewSheet.Checked && !_editMode;
                    // The new-sheet option clears the address, so an address left in the box is
                    // not saved with it.
                    _settings.FirstCellAddress = _rbNewSheet.Checked ? null : _refEdit.Address;
                }
                return _settings;
            }
            set
            {
                _settings = value;
                // NewSheet is a nullable flag: true selects a new sheet, false selects the cell
                // option, and null decides by the address. Example: NewSheet null with no address
                // selects the new sheet, while NewSheet null with an address selects the cell. A
                // null settings object also selects the new sheet.
                var newSheet = value == null || value.NewSheet == true || (value.NewSheet == null && value.FirstCellAddress.IsNone());
                _rbNewSheet.Checked = newSheet;
                _rbCell.Checked = !newSheet;
                // Here value is non-null whenever newSheet is false, because a null value makes
                // newSheet true.
                _refEdit.Address = newSheet ? null : value.FirstCellAddress;
            }
        }

        public object GetValue() => Settings;

        public void SetValue(object value) => Settings = value as IOutput;

        public ISettingValidator Validator => null;

        /// <summary>
        /// The new-sheet option needs no address, so only the cell option validates the reference.
        /// </summary>
        public bool IsAddressCorrect() => _rbNewSheet.Checked || _refEdit.ValidateAddress();
    }
}
