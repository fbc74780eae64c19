/*
 * Parses a schedule row's event code into EventType and maps it on to request and reference-point
 * types. An unrecognised code gives null at every step.
 */
using BridaZo.BondCalculator.Enums;
using BridaZo.BondCalculator.Models;
using BridaZo.Common.Enums;
using BridaZo.Common.Extensions;
using System;

namespace BridaZo.BondCalculator.Extensions
{
    public static partial class TimeTableFieldsExtensions
    {
        public static RequestType? GetRequestType(this TimeTableFieldsDto row)
        {
            // A CALL code gives RequestType.Call, which equals Estimated, while CPN, MTY and SELL
            // give All.
            return row.GetEventType()?.ToRequestType();
        }

        public static ReferencePointType? GetReferencePointType(this TimeTableFieldsDto row)
        {
            return row.GetEventType()?.ToReferencePointType();
        }

        /// <summary>
        /// The row's event type code parsed; an unrecognised code gives null.
        /// </summary>
        public static EventType? GetEventType(this TimeTableFieldsDto row)
        {
            return row.EventType.ToEventType();
        }
    }
}
