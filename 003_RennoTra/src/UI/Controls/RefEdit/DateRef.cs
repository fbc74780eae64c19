/*
 * Date input built on BaseRef, with a DateTimePicker as the editor whose check box, shown by
 * default, marks whether a date is set. Choosing a date by hand clears the cell reference, so the
 * chosen date is used instead of the range.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Common;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Дата или ссылка на ячейку с датой. Снятая галочка означает "дата не задана".
    /// </summary>
    public class DateRef : BaseRef
    {
        private readonly DateTimePicker _picker;

        public DateRef() : this(new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true })
        {
        }

        private DateRef(DateTimePicker picker) : base(picker)
        {
            _picker = picker;
            // Only changes made while the picker has focus clear the address. Dates pushed in from
            // a range by SetEditorValue leave the reference in place.
            _picker.ValueChanged += (s, e) => { if (_picker.Focused) RefEdit.Address = null; };
        }

        [DefaultValue(true)]
        public bool ShowCheckBox { get => _picker.ShowCheckBox; set => _picker.ShowCheckBox = value; }

        [DefaultValue(false)]
        public bool Checked { get => _picker.Checked; set => _picker.Checked = value; }

        /// <summary>
        /// Дата с адресом в виде настроек команды.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ValueAddressSettings<DateTime?> Settings
        {
            get
            {
                // A held value of any other type is replaced with a new empty
                // ValueAddressSettings<DateTime?>, and its old contents are dropped.
                if (!(ValueAddress is ValueAddressSettings<DateTime?>))
                    Value = new ValueAddressSettings<DateTime?>();
                return (ValueAddressSettings<DateTime?>)Value;
            }
            set => Value = value;
        }

        protected override object GetEditorValue() => _picker.GetDate();

        protected override void SetEditorValue(object value)
        {
            // A value that does not parse as a date unchecks the picker so it reads as no date.
            // Without a check box, the last date stays shown.
            if (BaseParamsParser.TryParse<DateTime>(value, out var date))
                _picker.SetDate(date);
            else if (_picker.ShowCheckBox)
                _picker.Checked = false;
        }
    }
}
