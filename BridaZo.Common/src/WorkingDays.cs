using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.Common.Extensions;
using Efir.DataHub.Models.Models.Info;

namespace BridaZo.Common
{
    /// <summary>
    /// Working-day calendar of a date range. Inside the range a day is working when it is in the
    /// list; outside it every day but Saturday and Sunday is, since no holidays are known there.
    /// </summary>
    public class WorkingDays
    {
        private readonly DateTime _from;
        private readonly DateTime _to;
        private readonly List<DateTime> _days;
        private readonly HashSet<DateTime> _daySet;

        /// <summary>
        /// The range runs from the first to the last of the given working days.
        /// </summary>
        public WorkingDays(IEnumerable<DateTime?> workingDays)
            : this(workingDays.Where(day => day.HasValue).Select(day => day.Value.Date).ToList())
        {
        }

        private WorkingDays(List<DateTime> days, DateTime? from = null, DateTime? to = null)
        {
            _days = days.Distinct().OrderBy(day => day).ToList();
            _daySet = new HashSet<DateTime>(_days);
            _from = from ?? _days.FirstOrDefault();
            _to = to ?? _days.LastOrDefault();
        }

        /// <summary>
        /// Every day from from to to, both included, that is neither a weekend nor a holiday.
        /// </summary>
        public static WorkingDays FromHolidays(DateTime from, DateTime to, IEnumerable<HolidaysFields> holidays)
        {
            var holidayDates = new HashSet<DateTime>(holidays.Where(h => h.event_date.HasValue).Select(h => h.event_date.Value.Date));
            var days = new List<DateTime>();
            for (var day = from.Date; day <= to.Date; day = day.AddDays(1))
            {
                if (!day.IsWeekend() && !holidayDates.Contains(day))
                    days.Add(day);
            }
            return new WorkingDays(days, from.Date, to.Date);
        }

        public DateTime FirstDate => _days.First();

        public DateTime LastDate => _days.Last();

        public IEnumerable<DateTime> GetWorkingDays() => _days;

        public bool IsHoliday(DateTime date)
        {
            date = date.Date;
            return date >= _from && date <= _to ? !_daySet.Contains(date) : date.IsWeekend();
        }

        /// <summary>
        /// Moves by days working days: 1 gives the next working day after date, -1 the previous one,
        /// 0 the date itself.
        /// </summary>
        public DateTime AddDays(DateTime date, int days)
        {
            var step = Math.Sign(days);
            date = date.Date;
            while (days != 0)
            {
                date = date.AddDays(step);
                if (!IsHoliday(date))
                    days -= step;
            }
            return date;
        }

        public DateTime GetNext(DateTime date) => AddDays(date, 1);

        public DateTime GetPrevious(DateTime date) => AddDays(date, -1);

        /// <summary>
        /// Working days from from to to, both included; 0 when to is missing or before from.
        /// </summary>
        public int GetWorkingDaysBetween(DateTime from, DateTime? to)
        {
            if (to == null)
                return 0;
            var count = 0;
            for (var day = from.Date; day <= to.Value.Date; day = day.AddDays(1))
            {
                if (!IsHoliday(day))
                    count++;
            }
            return count;
        }
    }
}
