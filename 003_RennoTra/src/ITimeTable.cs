/*
 * COM-visible calendar queries that return ITableResult: an event timetable, share dividends and a
 * second calendar by instrument codes.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using RennoTra.Common;

namespace RennoTra
{
    [Guid("B658CDD3-8A44-47EE-AD15-9E2A3FC393E5")]
    [ComVisible(true)]
    public interface ITimeTable
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        [Description("Возвращает массив событий календаря")]
        ITableResult GetTimeTable([Optional][DefaultParameterValue(null)]object ids, object eventTypes,
            bool isShowDefault, [Optional][DefaultParameterValue(null)] object startDate, [Optional][DefaultParameterValue(null)] object endDate,
            [Optional][DefaultParameterValue(null)] object fintoolType, [Optional][DefaultParameterValue(0)] object dateField,
            [Optional][DefaultParameterValue(null)] object dateR, [Optional][DefaultParameterValue(0)] object unknownCoupons,
            bool isZeroAfterRedemption = false);

        [Description("Возвращает информацию по дивидендам")]
        ITableResult GetShareDividend(object codes,
            object startDate = null, object endDate = null, int dateField = 0);

        [Description("Возвращает календарь событий по инструментам за период")]
        ITableResult GetCalendarV2(object instrumentCodes, bool isShowDefault,
            object eventTypes = null, object startDate = null, object endDate = null, bool sortDesc = false);
    }
}
