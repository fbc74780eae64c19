/*
 * Loads holidays into a table for a country and company, either for a whole year or for a date
 * range. Default settings use the current year and Russia. When OnlyBannerDays is set, the query
 * is passed that flag and the table shows only the event_date column.
 */
using RennoTra.Common;
using RennoTra.Forms;
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter.GenericAdapters;
using NetOffice.ExcelApi;
using System;
using System.Threading.Tasks;

namespace RennoTra.Commands.EventsHandler
{
    internal class HolidayCalendar
        : BaseNonmodalCommand<IHolidaySettingsForm, HolidaysSettings, HolidayCalendarFieldsCmd>, ICommandWithForm
    {
        private readonly IInfoComProvider _infoComProvider;
        private readonly IUniversalFieldsProvider _fieldsProvider;

        public HolidayCalendar(IInfoComProvider infoComProvider, IUniversalFieldsProvider fieldsProvider)
        {
            _infoComProvider = infoComProvider;
            _fieldsProvider = fieldsProvider;
        }

        /// <summary>
        /// Defaults set a year, so a new command queries the whole current year rather than a date
        /// range.
        /// </summary>
        protected override HolidaysSettings GetDefaultSettings(Worksheet worksheet = null)
        {
            return new HolidaysSettings
            {
                YearAddress = new ValueAddress<int?>(DateTime.Today.ToUnspecified().Year),
                CountryCodeAddress = new ValueAddress<TypedId?>(new TypedId(InfoApi.RUSSIA_ID))
            };
        }

        public override async Task<ListObjectUpdateOptions> GetUpdateOptionsAsync(HolidaysSettings settings)
        {
            // A set year takes precedence over the From and To dates: year Y gives 1 January Y to
            // 31 December Y. The range is used only when no year is given.
            DateTime? beginDate = settings.YearAddress.HasValue()
                                    ? new DateTime(settings.YearAddress.Value.Value, 1, 1)
                                    : settings.DateFromValueAddress.Value;

            DateTime? endDate = settings.YearAddress.HasValue()
                                  ? new DateTime(settings.YearAddress.Value.Value, 12, 31)
                                  : settings.DateToValueAddress.Value;

            var data = await _infoComProvider.GetHolidaysAsync(settings.CountryCodeAddress.Value,
                                                               settings.CompanyCodeAddress.Value,
                                                               beginDate,
                                                               endDate,
                                                               settings.OnlyBannerDays);

            // OnlyBannerDays replaces the user's field choice with event_date alone, so the table
            // holds a plain list of dates.
            var selectedFields = settings.OnlyBannerDays ? new[] { nameof(Efir.DataHub.Models.Models.Info.HolidaysFields.event_date) }
                                                         : settings.SelectedFields;
            return _fieldsProvider.GetFields<Efir.DataHub.Models.Models.Info.HolidaysFields>()
                                  .GetSelectedTuple(selectedFields, settings.HeaderType)
                                  .GetCommonOptions(data, settings);
        }
    }
}
