/*
 * Answers working-day questions from the Russian holiday calendar read through the info API. Each
 * public method fetches holidays for a date window through GetHolidaysFields. GetWorkingDaysAsync
 * turns them into a WorkingDays for that window, and the previous-day methods search a fixed
 * fourteen-day window ending at or just before the given date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Models.Bond;
using DataHubAdapter.GenericAdapters;
using BridaZo.Common;
using BridaZo.Common.Extensions;

namespace RennoTra.Providers
{
    public partial class WorkingDaysProvider : IWorkingDaysProvider
    {
        private readonly IInfoApi _infoApi;
        public WorkingDaysProvider(IInfoApi infoApi)
        {
            _infoApi = infoApi;
        }

        public async Task<DateTime> GetPreviousWorkingDayAsync(DateTime date)
        {
            // The window is the 14 days before date, with date itself excluded; e.g. for 15 March
            // it requests 1 to 14 March.
            var workingDays = await GetWorkingDaysAsync(date.AddDays(-14), date.AddDays(-1)).ConfigureAwait(false);
            return workingDays.GetPrevious(date);
        }

        public async Task<DateTime> GetPreviousOrCurrentAsync(DateTime date)
        {
            // Unlike the method above, this window includes date so IsHoliday can check it, and a
            // working date is returned unchanged.
            var workingDays = await GetWorkingDaysAsync(date.AddDays(-14), date).ConfigureAwait(false);
            return workingDays.IsHoliday(date) ? workingDays.GetPrevious(date) : date;
        }

        /// <summary>
        /// Получить список выходных дат в заданном диапазоне включительно
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public async Task<IEnumerable<DateTime>> GetHolidays(DateTime from, DateTime to)
        {

            var holidays = await GetHolidaysFields(from, to);
            // Rows without event_date are dropped before the dates are unwrapped.
            return holidays.NoNulls(v => v.event_date).Select(row => row.event_date.Value);
        }

        /// <summary>
        /// Вернуть рабочие даты в периоде
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        public async Task<WorkingDays> GetWorkingDaysAsync(DateTime from, DateTime to)
        {
            var holidays = await GetHolidaysFields(from, to);
            return WorkingDays.FromHolidays(from, to, holidays);
        }

        /// <summary>
        /// Праздничные дни календаря России в периоде
        /// </summary>
        private Task<IEnumerable<HolidaysFields>> GetHolidaysFields(DateTime from, DateTime to)
        {
            // Each call goes to the API with nothing cached here, always for Russia's country
            // calendar, and ValueOrThrow unwraps the response.
            return _infoApi.HolidaysAsync(new HolidaysRequest
            {
                BeginDate = from,
                EndDate = to,
                CountryId = InfoApi.RUSSIA_ID,
                CalendarTypeId = CalendarTypes.calendar_type_countries
            }).ValueOrThrow();
        }
    }
}
