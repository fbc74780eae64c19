/*
 * Date helpers: range checks with inclusive bounds, where a null bound means no limit on that
 * side, plus a Saturday/Sunday test.
 */
using System;

namespace BridaZo.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool IsInRange(this DateTime date, DateTime? beginDate, DateTime? endDate)
        {
            return (beginDate == null || date >= beginDate) && (endDate == null || date <= endDate);
        }

        public static bool IsInRange(this DateTime? date, DateTime? beginDate, DateTime? endDate)
        {
            // A null date counts as in range whatever the bounds are.
            return date == null || date.Value.IsInRange(beginDate, endDate);
        }

        public static bool IsWeekend(this DateTime date)
        {
            return date.DayOfWeek == DayOfWeek.Sunday || date.DayOfWeek == DayOfWeek.Saturday;
        }
    }
    
}
