using System;
using System.Collections.Generic;

namespace DataHubAdapter
{
    public class Period
    {
        public Period(DateTime dateFrom, DateTime dateTo)
        {
            DateFrom = dateFrom;
            DateTo = dateTo;
        }

        public DateTime DateFrom { get; private set; }

        public DateTime DateTo { get; private set; }

        /// <summary>
        /// Разбивает на годовые периоды.
        /// Получившиеся интервалы включают начальную и конечную дату так:
        /// [DateFrom, DateFrom.AddYears(1).AddTick(-1)] но последний интервал может заканчиваться раньше.
        /// </summary>
        /// <returns>Список интервалов</returns>
        public IEnumerable<Period> SplitByYear()
        {
            return SplitByPeriod(date => date.AddYears(1));
        }

        /// <param name="next">Вычисление интервала на основе даты</param>
        public IEnumerable<Period> SplitByPeriod(Func<DateTime, DateTime> next)
        {
            // Compares against the end of the DateTo day, so a DateTo given at midnight still
            // counts its whole last day.
            var endOfDateTo = DateTo.EndOfDay();
            // If a single step already reaches the end, the period is returned as is, without
            // splitting.
            if (next(DateFrom) >= endOfDateTo)
            {
                yield return this;
                yield break;
            }

            var dateFrom = DateFrom;
            // Each chunk ends one tick before the next step starts, so neighbouring chunks never
            // overlap.
            var dateTo = next(dateFrom).AddTicks(-1);
            while (dateTo <= endOfDateTo)
            {
                yield return new Period(dateFrom, dateTo);
                dateFrom = next(dateFrom);
                // Steps the end from the new start, so month-based steps stay aligned with the
                // start.
                dateTo = next(dateFrom).AddTicks(-1);
            }

            // The remainder shorter than one step ends at DateTo itself, not at the end of that
            // day.
            if (dateFrom < endOfDateTo)
            {
                yield return new Period(dateFrom, DateTo);
            }
        }

        /// <summary>
        /// "1D" gives yearly chunks, "1H" quarterly ones, and any other value, null included, gives
        /// monthly chunks.
        /// </summary>
        public IEnumerable<Period> SplitByStep(string step)
        {
            switch (step)
            {
                case "1D":
                    return SplitByYear();
                case "1H":
                    return SplitByQuarter();
            }

            return SplitByMonth();
        }

        /// <summary>
        /// Разбивает на квартальные периоды.
        /// Получившиеся интервалы включают начальную и конечную дату так:
        /// [DateFrom, DateFrom.AddMonth(3).AddTick(-1)] но последний интервал может заканчиваться раньше.
        /// </summary>
        /// <returns>Список интервалов</returns>
        private IEnumerable<Period> SplitByQuarter()
        {
            return SplitByPeriod(date => date.AddMonths(3));
        }

        /// <summary>
        /// Разбивает на месячные периоды.
        /// Получившиеся интервалы включают начальную и конечную дату так:
        /// [DateFrom, DateFrom.MonthEnd()] но последний интервал может заканчиваться раньше.
        /// </summary>
        /// <returns>Список интервалов</returns>
        private IEnumerable<Period> SplitByMonth()
        {
            // The first chunk always goes out, even when DateTo is before DateFrom.
            var dateTo = DateFrom.EndOfMonth();
            yield return new Period(DateFrom, Min(dateTo, DateTo));
            while (dateTo < DateTo)
            {
                // Это обязательно, чтобы во время вычисления новой границы периода правильно указать день конца месяца
                dateTo = dateTo.AddTicks(1);
                var period = new Period(dateTo, Min(dateTo.EndOfMonth(), DateTo));
                yield return period;
                // The next month starts one tick after this chunk ends; the loop stops once the
                // chunk reaches DateTo.
                dateTo = period.DateTo;
            }
        }

        private DateTime Min(DateTime date1, DateTime date2)
        {
            return date1 < date2 ? date1 : date2;
        }
    }
}
