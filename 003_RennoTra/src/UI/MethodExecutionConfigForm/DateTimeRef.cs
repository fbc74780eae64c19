/*
 * DateTimePicker editor for a BaseRef parameter, where the picker's checkbox carries whether a
 * value is set.
 */
using System;
using System.Windows.Forms;
using Common;
using RennoTra.UI.Controls.RefEdit;

namespace RennoTra.UI.MethodExecutionConfigForm
{
    /// <summary>
    /// Дата со временем или ссылка на ячейку. Снятая галочка означает "значение не задано".
    /// </summary>
    internal class DateTimeRef : BaseRef
    {
        private readonly DateTimePicker _picker;

        public DateTimeRef() : this(new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "dd.MM.yyyy HH:mm:ss", ShowCheckBox = true })
        {
        }

        private DateTimeRef(DateTimePicker picker) : base(picker)
        {
            _picker = picker;
        }

        /// <summary>
        /// An unchecked box reads as null, whatever date the picker holds.
        /// </summary>
        protected override object GetEditorValue() => _picker.Checked ? _picker.Value : (object)null;

        protected override void SetEditorValue(object value)
        {
            // A value that TryParse cannot read as a DateTime unchecks the box. The old date stays
            // visible but reads as null.
            if (BaseParamsParser.TryParse<DateTime>(value, out var date))
            {
                _picker.Checked = true;
                _picker.Value = date;
            }
            else
                _picker.Checked = false;
        }
    }
}
