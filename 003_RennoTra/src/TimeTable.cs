/*
 * Exposes event-calendar and dividend requests to COM. Each method forwards its raw arguments, in
 * signature order, to an async method of the provider resolved from Container and returns the
 * outcome through GetTableResult.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

using RennoTra.Helpers;
using RennoTra.Models;
using RennoTra.Providers;
using RennoTra.Caches;

using BridaZo.Common;
using DataHubAdapter;
using Common;
using System.Reflection;
using RennoTra.Common;

namespace RennoTra
{
    [Description("Предоставляет доступ к календарю событий")]
    [Guid("702794F1-1DD4-4AF1-B275-82A0A36CB056")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class TimeTable : BaseComApi, ITimeTable
    {
        private readonly ITimeTableComProvider _provider = Container.Resolve<ITimeTableComProvider>();

        /// <summary>
        /// ids is optional even though the required eventTypes and isShowDefault follow it.
        /// dateField and unknownCoupons are objects defaulting to a boxed 0, the other optional
        /// values default to null, and isZeroAfterRedemption to false. All ten arguments go to
        /// GetTimeTableAsync in this order.
        /// </summary>
        [Description("Возвращает массив событий календаря")]
        public ITableResult GetTimeTable([Optional][DefaultParameterValue(null)] object ids, object eventTypes, bool isShowDefault, [Optional][DefaultParameterValue(null)] object startDate, [Optional][DefaultParameterValue(null)] object endDate, [Optional][DefaultParameterValue(null)] object fintoolType, [Optional][DefaultParameterValue(0)] object dateField, [Optional][DefaultParameterValue(null)] object dateR, [Optional][DefaultParameterValue(0)] object unknownCoupons, bool isZeroAfterRedemption = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetTimeTableAsync, ids, eventTypes, isShowDefault, startDate, endDate, fintoolType, dateField, dateR, unknownCoupons, isZeroAfterRedemption).GetTableResult();

        /// <summary>
        /// Here dateField is a plain int defaulting to 0, and both period bounds default to null.
        /// </summary>
        [Description("Возвращает информацию по дивидендам")]
        public ITableResult GetShareDividend(object codes, object startDate = null, object endDate = null, int dateField = 0)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetShareDividendAsync, codes, startDate, endDate, dateField).GetTableResult();

        /// <summary>
        /// isShowDefault is required and comes before the optional eventTypes, the two dates and
        /// sortDesc, which defaults to false.
        /// </summary>
        [Description("Возвращает календарь событий по инструментам за период")]
        public ITableResult GetCalendarV2(object instrumentCodes, bool isShowDefault, object eventTypes = null, object startDate = null, object endDate = null, bool sortDesc = false)
            => MethodBase.GetCurrentMethod().MakeComCallAsync(this, _provider.GetCalendarV2Async, instrumentCodes, isShowDefault, eventTypes, startDate, endDate, sortDesc).GetTableResult();
    }
}
