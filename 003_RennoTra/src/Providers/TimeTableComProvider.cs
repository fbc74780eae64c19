/*
 * Builds event calendars and dividend tables for instruments from the info API. Each public method
 * resolves the requested codes through the instrument cache and sends the distinct primary ids;
 * the calendar and dividend requests go in batches of 100. The rows are then filtered or selected
 * locally, mapped to the Ex types, and given back the caller's codes through UpdateRequestedCodes.
 * The event calendar also needs a working-day calendar for its date filters. The dividend methods
 * pick their date column by reflection from DateField and fill in ISIN and name from the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BridaZo.Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using Efir.DataHub.Models.Requests.V2.Info;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    /// <summary>
    /// Календарь событий по инструментам (купоны, погашения, оферты, конвертации) и дивиденды
    /// </summary>
    public class TimeTableComProvider : ITimeTableComProvider
    {
        /// <summary>
        /// Дата дивиденда, по которой отбираются записи: имя поля ShareDividendFields
        /// </summary>
        public enum DateField
        {
            /// <summary>
            /// Each member name must equal a property name of ShareDividendFields exactly, because
            /// GetDateProperty looks the property up by the member's ToString. A renamed member
            /// therefore fails at run time.
            /// </summary>
            period_date,
            registry_cutoff_date,
            last_purchasing_date
        }

        private readonly IInfoApi _infoApi;
        private readonly IFinToolCache _fintoolCache;
        private readonly IWorkingDaysProvider _workingDaysProvider;
        private readonly IEfirMapper _mapper;

        public TimeTableComProvider(IInfoApi infoApi, IFinToolCache fintoolCache, IWorkingDaysProvider workingDaysProvider, IEfirMapper mapper)
        {
            _infoApi = infoApi;
            _fintoolCache = fintoolCache;
            _workingDaysProvider = workingDaysProvider;
            _mapper = mapper;
        }

        public async Task<IEnumerable<TimeTableFieldsEx>> GetTimeTableAsync(TypedId[] instrumentCodes, string[] eventTypes, bool isShowDefault, DateTime? startDate, DateTime? endDate, RennoTra.Models.FintoolType? fintoolType = null, TimeTableDateField dateField = TimeTableDateField.PeriodDate, DateTime? calcDate = null, UnknownCouponAction unknownCoupons = UnknownCouponAction.None, bool isZeroAfterRedemption = false)
        {
            SettingsValidator.EnsureValidPeriod((startDate, endDate));

            var findResult = _fintoolCache.FindItems(instrumentCodes);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // The request carries no dates, so the API returns each instrument's full calendar,
            // and the period and dateField are applied locally afterwards. Ids are sent in
            // requests of at most 100, and the answers of all batches come back as one sequence of
            // TimeTableFields.
            var rows = ids.Any()
                ? await ids.PrepareBatch(100, batch => new CalendarRequest { FintoolIds = batch, EventTypes = eventTypes, IsShowDefault = isShowDefault })
                    .FetchAsync(_infoApi.CalendarAsync)
                    .ValueOrThrow()
                : Enumerable.Empty<TimeTableFields>();

            // Pay dates and calls are shifted by working days, so the calendar covers the period
            // with a margin on both sides.
            var workingDays = await GetWorkingDaysAsync(startDate, endDate, calcDate);
            // Rows are filtered by the chosen date field and the working-day calendar before
            // mapping, so mapped objects are built only for rows inside the period.
            var data = rows.FilterByDateField(dateField, startDate, endDate, workingDays)
                .MapTo<TimeTableFieldsEx>(_mapper)
                .ToList();

            // Securities converted into a requested one are shown with its events.
            var withCodes = data.HasConversions()
                ? data.WithRequestedCodesForConversions(findResult, instrumentCodes)
                : data.UpdateRequestedCodes(_fintoolCache, instrumentCodes, findResult);

            // The result is materialised once. The steps then run in this order: unknown coupons
            // are handled as unknownCoupons says, values after redemption are zeroed when asked,
            // and the rows are filtered against calcDate.
            return withCodes.ToList()
                .FillUnknownCoupons(unknownCoupons)
                .ZeroAfterRedemption(isZeroAfterRedemption)
                .FilterByCalcDate(calcDate, workingDays);
        }

        public async Task<IEnumerable<ShareDividendFieldsEx>> GetShareDividendAsync(TypedId[] instrumentCodes, DateTime? startDate = null, DateTime? endDate = null, DateField dateField = DateField.period_date)
        {
            SettingsValidator.EnsureValidPeriod((startDate, endDate));

            var findResult = _fintoolCache.FindItems(instrumentCodes);
            var dateProperty = GetDateProperty(dateField);
            // Ids are not deduplicated here, because GetShareDividendsAsync does that.
            var rows = await GetShareDividendsAsync(findResult.Item1.GetPrimaryIds());

            // A row is kept when its reflected date lies in the period according to IsFitRange.
            // The property value is cast to DateTime?, so the property must be of type DateTime or
            // DateTime?.
            return WithInstrumentNames(rows
                    .Where(row => TimeTableExtensions.IsFitRange((DateTime?)dateProperty.GetValue(row), startDate, endDate))
                    .MapTo<ShareDividendFieldsEx>(_mapper)
                    .UpdateRequestedCodes(_fintoolCache, instrumentCodes, findResult),
                findResult.Item1);
        }

        public async Task<IEnumerable<ShareDividendFieldsEx>> GetDividendDateParamsAsync(TypedId[] instrumentCodes, DateTime? date = null, DateField dateField = DateField.period_date, bool isMain = false, bool isCurrentPeriod = true)
        {
            var findResult = _fintoolCache.FindItems(instrumentCodes);
            var dateProperty = GetDateProperty(dateField);
            // A missing date means today.
            var onDate = date ?? DateTime.Today;
            var rows = await GetShareDividendsAsync(findResult.Item1.GetPrimaryIds());

            // One dividend per instrument: the current period is the first dividend dated on or
            // after the date, otherwise the last one dated before it.
            var selected = rows
                .Where(row => !isMain || row.is_main == true)
                .Select(row => (Row: row, Date: (DateTime?)dateProperty.GetValue(row)))
                .Where(v => v.Date.HasValue)
                .GroupBy(v => v.Row.fintoolid)
                .Select(g => isCurrentPeriod
                    ? g.Where(v => v.Date >= onDate).OrderBy(v => v.Date).FirstOrDefault().Row
                    : g.Where(v => v.Date < onDate).OrderByDescending(v => v.Date).FirstOrDefault().Row)
                .NoNulls();

            // selected holds at most one row per fintoolid. With isMain set, only rows whose
            // is_main is true take part, and rows with an empty date are dropped before grouping.
            // If a group has no row on the needed side of the date, FirstOrDefault yields a
            // default tuple with a null Row, and NoNulls removes it, so that instrument is missing
            // from the result. Example: with dividends a month before and a month after onDate,
            // the current period gives the later one and otherwise the earlier one.
            return WithInstrumentNames(selected
                    .MapTo<ShareDividendFieldsEx>(_mapper)
                    .UpdateRequestedCodes(_fintoolCache, instrumentCodes, findResult),
                findResult.Item1);
        }

        public async Task<IEnumerable<TimeTableV2FieldsEx>> GetCalendarV2Async(TypedId[] instrumentCodes, bool isShowDefault, EventTypesV2[] eventTypes = null, DateTime? startDate = null, DateTime? endDate = null, bool sortDesc = false)
        {
            SettingsValidator.EnsureValidPeriod((startDate, endDate));

            var findResult = _fintoolCache.FindItems(instrumentCodes);
            var ids = findResult.Item1.GetPrimaryIds().Distinct().ToArray();
            // All ids go in one request, and the period is sent to the API instead of being
            // filtered locally. A null eventTypes is sent as null.
            var rows = ids.Any()
                ? await _infoApi.CalendarV2Async(new CalendarV2Request
                {
                    FintoolIds = ids,
                    EventTypes = eventTypes?.Select(v => v.ToString()).ToArray(),
                    StartDate = startDate,
                    EndDate = endDate,
                    IsShowDefault = isShowDefault
                }).ValueOrThrow()
                : Enumerable.Empty<TimeTableV2FieldsEx>();

            // Rows are sorted by EventDate before the codes are restored: ascending, or descending
            // when sortDesc is set.
            var sorted = sortDesc ? rows.OrderByDescending(v => v.EventDate) : rows.OrderBy(v => v.EventDate);
            return sorted.UpdateRequestedCodes(_fintoolCache, instrumentCodes, findResult);
        }

        private async Task<IEnumerable<ShareDividendFields>> GetShareDividendsAsync(IEnumerable<long> fintoolIds)
        {
            // Duplicate ids are removed here. With no ids the API is not called.
            var ids = fintoolIds.Distinct().ToArray();
            if (!ids.Any())
                return Enumerable.Empty<ShareDividendFields>();

            return await ids.PrepareBatch(100, batch => new ShareDividendRequestExt { FintoolIds = batch })
                .FetchAsync(_infoApi.ShareDividendAsync)
                .ValueOrThrow();
        }

        private async Task<WorkingDays> GetWorkingDaysAsync(params DateTime?[] dates)
        {
            // Today's date is always added, so the range exists even when every given date is
            // null, and it always reaches today. The range is then widened by one month on each
            // side. Example: if only endDate is given and it is before today, the range runs from
            // a month before endDate to a month after today.
            var known = dates.NoNulls().Select(v => v.Value).Append(DateTime.Today).ToArray();
            return await _workingDaysProvider.GetWorkingDaysAsync(known.Min().AddMonths(-1), known.Max().AddMonths(1));
        }

        /// <summary>
        /// Returns the ShareDividendFields property named like the enum member. A value with no
        /// such property, such as an int cast outside the enum, throws ArgumentException.
        /// </summary>
        private static PropertyInfo GetDateProperty(DateField dateField) =>
            typeof(ShareDividendFields).GetProperty(dateField.ToString())
            ?? throw new ArgumentException("Аргумент dateField имеет некорректное значение: " + dateField, nameof(dateField));

        /// <summary>
        /// Fills the ISIN and name of the requested instrument from the cache.
        /// </summary>
        private static IEnumerable<ShareDividendFieldsEx> WithInstrumentNames(IEnumerable<ShareDividendFieldsEx> rows, IDictionary<TypedId, SelectFintoolCacheFieldsEx> found) =>
            rows.ForEach(row =>
            {
                // Rows whose typed id was not found in the cache, or was found with a null entry,
                // keep their ISIN and NickName as mapped.
                if (found.TryGetValue(row.GetTypedId(), out var fintool) && fintool != null)
                {
                    row.ISIN = fintool.isincode;
                    row.NickName = fintool.nickname;
                }
            });
    }
}
