using BridaZo.BondCalculator.Enums;
using BridaZo.Common.Enums;
using Codes = BridaZo.BondCalculator.Consts.EventType;

namespace BridaZo.BondCalculator.Extensions
{
    public static class EventTypeExtensions
    {
        /// <summary>
        /// Event type of a schedule code ("CPN", "MTY", "CALL", "SELL"); null for any other code.
        /// </summary>
        public static EventType? ToEventType(this string code)
        {
            switch (code)
            {
                case Codes.Coupon: return EventType.Coupon;
                case Codes.Maturity: return EventType.Maturity;
                case Codes.Call: return EventType.Call;
                case Codes.Sell: return EventType.Sell;
                default: return null;
            }
        }

        /// <summary>
        /// A call is asked for as a call; every other event as all events of its type.
        /// </summary>
        public static RequestType ToRequestType(this EventType eventType)
        {
            return eventType == EventType.Call ? RequestType.Call : RequestType.All;
        }

        public static ReferencePointType ToReferencePointType(this EventType eventType)
        {
            switch (eventType)
            {
                case EventType.Coupon: return ReferencePointType.Rate;
                case EventType.Maturity: return ReferencePointType.Mty;
                case EventType.Call: return ReferencePointType.Call;
                default: return ReferencePointType.Sell;
            }
        }
    }
}
