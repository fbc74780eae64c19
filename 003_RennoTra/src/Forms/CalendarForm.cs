using System;
using System.Drawing;
using System.Windows.Forms;
using RennoTra.UI.Controls;

namespace RennoTra.Forms
{
    /// <summary>
    /// Выбор даты в календаре в пределах [minDate; maxDate] (в пределах, которые допускает календарь).
    /// Отмена возвращает null.
    /// </summary>
    public class CalendarForm : BaseModalForm, ICalendarForm
    {
        // A month of its own size above the buttons: Mono widens a docked calendar over them without drawing its days, and its
        // days show only in a font whose line fits its day cells (8 pt does).
        private readonly MonthCalendar _calendar = new MonthCalendar { MaxSelectionCount = 1, Location = new Point(145, 40), Font = new Font("Microsoft Sans Serif", 8F, FontStyle.Regular, GraphicsUnit.Point, 204) };

        public CalendarForm()
        {
            Controls.Add(_calendar);
            Controls.Add(new OkCancelHelp { Dock = DockStyle.Bottom, LinkVisible = false });
            ClientSize = new Size(460, 260);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Выберите дату";
            _calendar.DateSelected += (s, e) => DialogResult = DialogResult.OK;
        }

        public DateTime? CreateForm(DateTime minDate, DateTime maxDate)
        {
            using (new FormDisposer(this))
            {
                _calendar.MinDate = minDate < _calendar.MinDate ? _calendar.MinDate : minDate.Date;
                _calendar.MaxDate = maxDate > _calendar.MaxDate ? _calendar.MaxDate : maxDate.Date;
                var today = DateTime.Today;
                _calendar.SetDate(today < _calendar.MinDate ? _calendar.MinDate : today > _calendar.MaxDate ? _calendar.MaxDate : today);
                return IsShowDialogOk() ? _calendar.SelectionStart.Date : (DateTime?)null;
            }
        }
    }
}
