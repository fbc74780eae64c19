using BridaZo.BondCalculator.Enums;
using BridaZo.BondCalculator.Models;
using BridaZo.Common.Enums;
using BridaZo.Common.Extensions;
using System;

namespace BridaZo.BondCalculator.Extensions
{
    public static class TimeTableFieldsExtensions
    {
        /// <summary>
        /// Pay date shifted by the row's relative day offset, with 0 as the default; throws when
        /// PayDate is null.
        /// </summary>
        public static DateTime GetAdjustedPayDate(this TimeTableFieldsDto row)
        {
            return row.PayDate.Value.AddDays(row.GetTextRelDay(0));
        }

        public static RequestType? GetRequestType(this TimeTableFieldsDto row)
        {
            var eventType = row.GetEventType();

            return eventType?.ToRequestType();
        }

        public static ReferencePointType? GetReferencePointType(this TimeTableFieldsDto row)
        {
            var eventType = row.GetEventType();

            return eventType?.ToReferencePointType();
        }

        public static bool IsMaturity(this TimeTableFieldsDto row)
        {
            return GetEventType(row) == EventType.Maturity;
        }

        public static bool IsFullMaturity(this TimeTableFieldsDto row)
        {
            return GetEventType(row) == EventType.FullMaturity;
        }

        public static bool IsCall(this TimeTableFieldsDto row)
        {
            return GetEventType(row) == EventType.Call;
        }

        public static bool IsCoupon(this TimeTableFieldsDto row)
        {
            return GetEventType(row) == EventType.Coupon;
        }

        /// <summary>
        /// Every event type check here compares this parsed short code, so an unrecognised code
        /// matches none of them.
        /// </summary>
        public static EventType? GetEventType(this TimeTableFieldsDto row)
        {
            return row.EventTypeShort.ToEventType();
        }
    }
}
