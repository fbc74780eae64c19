/*
 * Parses a comma-separated list of point codes into requests that pair a combination of reference
 * point types with a mode, nearest or all. Properties are set only in the constructor, so the
 * replace methods return either a new request or the same instance.
 */
using BridaZo.Common.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.BondCalculator {
    public class ReferencePointRequest {

        public ReferencePointType EventTypes { get; private set; }
        public RequestType Request { get; private set; }

        public static List<ReferencePointRequest> ParsePoints(string points) {
            // Empty entries between commas are dropped and entries are not trimmed, so "O,,E"
            // yields two requests; a null string throws.
            string[] pointCodes = points.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (!pointCodes.Any())
                return new List<ReferencePointRequest>();

            return pointCodes.Select(point => GetRequest(point)).ToList();


        }

        public static ReferencePointRequest Nearest(ReferencePointType eventTypes) {
            return new ReferencePointRequest(eventTypes, RequestType.Nearest);
        }
        public static ReferencePointRequest All(ReferencePointType eventTypes) {
            return new ReferencePointRequest(eventTypes, RequestType.All);
        }

        public ReferencePointRequest GetReplacedWithMaturity(ReferencePointType old) {
            // When every flag of old is present, those flags are cleared and Mty is added while
            // the mode is kept; for example, Offer | Call with old Call becomes Offer | Mty.
            if (EventTypes.HasFlag(old))
                return new ReferencePointRequest((EventTypes & ~old) | ReferencePointType.Mty, Request);
            return this;
        }

        public ReferencePointRequest GetMaturityReplacedWith(RequestType request, ReferencePointType eventType) {
            // This also replaces the mode; without Mty the request argument is ignored.
            if (EventTypes.HasFlag(ReferencePointType.Mty))
                return new ReferencePointRequest((EventTypes & ~ReferencePointType.Mty) | eventType, request);
            return this;
        }

        private ReferencePointRequest(ReferencePointType eventTypes, RequestType request) {
            EventTypes = eventTypes;
            Request = request;
        }

        /// <summary>
        /// Возвращает запрос отсчётной точки по её коду.
        /// </summary>
        /// <param name="point">Код отсчётной точки.</param>
        private static ReferencePointRequest GetRequest(string point) {
            // A trailing plus selects all points of one type, taken from the first character only,
            // so "F+" is All(Rate). Otherwise every character is mapped and the flags combined, so
            // "OE" is Nearest(Offer | Call).
            if (point.EndsWith("+"))
                return All(GetEventType(point.First()));
            return Nearest(point.Select(c => GetEventType(c)).Aggregate((x, y) => x | y));
        }


        /// <summary>
        /// Возвращает тип отсчётной точки.
        /// </summary>
        /// <param name="letter">буква, указывающая на тип точки.</param>
        private static ReferencePointType GetEventType(char letter) {
            switch (letter) {
                case 'O':
                    return ReferencePointType.Offer;
                case 'E':
                    return ReferencePointType.Call;
                case 'F':
                    return ReferencePointType.Rate;
                case 'M':
                    return ReferencePointType.Mty;
                case 'S':
                    return ReferencePointType.Sell;
                // Any unrecognised character, including a space, maps to None.
                default:
                    return ReferencePointType.None;
            }
        }
    }
}
