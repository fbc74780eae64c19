/*
 * Declares asynchronous queries for instrument event calendars and share dividends. Each is
 * filtered by TypedId instrument codes and optional dates.
 */
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace RennoTra.Providers
{
    public interface ITimeTableComProvider
    {
        /// <summary>
        /// Only the first five arguments are required. fintoolType and calcDate default to null,
        /// dates match on PeriodDate, unknown coupons get UnknownCouponAction.None, and
        /// isZeroAfterRedemption is off.
        /// </summary>
        Task<IEnumerable<TimeTableFieldsEx>> GetTimeTableAsync(TypedId[] instrumentCodes, string[] eventTypes, bool isShowDefault, DateTime? startDate, DateTime? endDate, RennoTra.Models.FintoolType? fintoolType = null, TimeTableDateField dateField = TimeTableDateField.PeriodDate, DateTime? calcDate = null, UnknownCouponAction unknownCoupons = UnknownCouponAction.None, bool isZeroAfterRedemption = false);
        Task<IEnumerable<ShareDividendFieldsEx>> GetShareDividendAsync(TypedId[] instrumentCodes, DateTime? startDate = null, DateTime? endDate = null, TimeTableComProvider.DateField dateField = TimeTableComProvider.DateField.period_date);
        /// <summary>
        /// Takes a single optional date rather than a range. By default it matches period_date,
        /// with isMain false and isCurrentPeriod true.
        /// </summary>
        Task<IEnumerable<ShareDividendFieldsEx>> GetDividendDateParamsAsync(TypedId[] instrumentCodes, DateTime? date = null, TimeTableComProvider.DateField dateField = TimeTableComProvider.DateField.period_date, bool isMain = false, bool isCurrentPeriod = true);
        /// <summary>
        /// The V2 calendar takes EventTypesV2 values, which default to null, and sorts ascending
        /// unless sortDesc is set.
        /// </summary>
        Task<IEnumerable<TimeTableV2FieldsEx>> GetCalendarV2Async(TypedId[] instrumentCodes, bool isShowDefault, EventTypesV2[] eventTypes = null, DateTime? startDate = null, DateTime? endDate = null, bool sortDesc = false);
    }
}
