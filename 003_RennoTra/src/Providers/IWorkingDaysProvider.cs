/*
 * Declares calendar queries: working days and holidays in a date range, and stepping back from a
 * date to a working day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using BridaZo.Common;

namespace RennoTra.Providers
{
    public interface IWorkingDaysProvider
    {
        Task<WorkingDays> GetWorkingDaysAsync(DateTime from, DateTime to);
        /// <summary>
        /// GetHolidays returns a Task despite lacking the Async suffix, so callers must still await
        /// it.
        /// </summary>
        Task<IEnumerable<DateTime>> GetHolidays(DateTime from, DateTime to);
        Task<DateTime> GetPreviousWorkingDayAsync(DateTime date);
        Task<DateTime> GetPreviousOrCurrentAsync(DateTime date);
    }
}
