/*
 * Pairs two DateRef inputs for the start and end of a period and maps them to an IDateFromToRef
 * settings object. The setter gives each DateRef its matching ValueAddress<DateTime?>, or a new
 * empty one. The getter reads both back into the same settings object. Both inputs share one
 * worksheet, and the references count as valid only when both are.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetOffice.ExcelApi;
using RennoTra.Models;

namespace RennoTra.UI.Controls.RefEdit
{
    /// <summary>
    /// Период "с - по": две даты, каждая значением или ссылкой на ячейку (настройки IDateFromToRef).
    /// </summary>
    public class DateFromToRef : UserControl, ISettingsControl<IDateFromToRef>, IWorksheet, IControlWithValidator
    {
        private readonly DateRef _dateFrom = new DateRef();
        private readonly DateRef _dateTo = new DateRef();
        private IDateFromToRef _settings;

        public DateFromToRef()
        {
            SuspendLayout();
            var table = new TableLayoutPanel { ColumnCount = 2, RowCount = 2, Dock = DockStyle.Fill };
            // The labels take a fixed 80-point column, and the date inputs stretch across the
            // rest.
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 80F));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            table.Controls.Add(new Label { Text = "Период с", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, 0, 0);
            table.Controls.Add(_dateFrom, 1, 0);
            table.Controls.Add(new Label { Text = "по", AutoSize = true, Padding = new Padding(0, 6, 0, 0) }, 0, 1);
            table.Controls.Add(_dateTo, 1, 1);
            _dateFrom.Dock = DockStyle.Fill;
            _dateTo.Dock = DockStyle.Fill;
            Controls.Add(table);
            Size = new Size(500, 80);
            ResumeLayout(false);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Worksheet Worksheet
        {
            get => _dateFrom.Worksheet;
            // Assigning sets both inputs at once, so their cell references point to the same sheet
            // and reading the start input is enough.
            set => _dateFrom.Worksheet = _dateTo.Worksheet = value;
        }

        /// <summary>
        /// При чтении даты с формы записываются в настройки.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDateFromToRef Settings
        {
            get
            {
                // Without a settings object nothing is written back and null is returned.
                if (_settings != null)
                {
                    // The cast relies on the setter below having given each DateRef a
                    // ValueAddress<DateTime?>. What comes back is that same object, refilled from
                    // the controls.
                    _settings.DateFromValueAddress = (ValueAddress<DateTime?>)_dateFrom.Value;
                    _settings.DateToValueAddress = (ValueAddress<DateTime?>)_dateTo.Value;
                }
                return _settings;
            }
            set
            {
                _settings = value;
                // A missing settings object or missing date still gets an empty value object, so
                // each input holds an object that later reads can fill.
                _dateFrom.Value = value?.DateFromValueAddress ?? new ValueAddress<DateTime?>();
                _dateTo.Value = value?.DateToValueAddress ?? new ValueAddress<DateTime?>();
            }
        }

        public object GetValue() => Settings;

        public void SetValue(object value) => Settings = value as IDateFromToRef;

        public ISettingValidator Validator => null;

        /// <summary>
        /// The period's references are valid only when both the start and the end references pass.
        /// </summary>
        public bool IsAddressCorrect() => _dateFrom.IsAddressCorrect() && _dateTo.IsAddressCorrect();
    }
}
