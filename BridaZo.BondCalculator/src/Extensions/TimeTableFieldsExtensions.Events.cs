/*
 * Classifies cash-flow timetable rows by their EventType and TypeOperation codes and derives dates
 * from them. The predicates compare a row's strings with the EventType and TypeOperation
 * constants, or with literals of the same value, so null or unknown codes just yield false.
 * FillRateDates is lazy: it changes each coupon row as it is enumerated and carries the last seen
 * RateDate forward. The input order therefore matters, and the fill happens only when the result
 * is enumerated.
 */
using System;
using System.Collections.Generic;
using BridaZo.BondCalculator.Consts;
using BridaZo.BondCalculator.Models;

namespace BridaZo.BondCalculator.Extensions
{
    static partial class TimeTableFieldsExtensions
    {
        public static bool IsMaturity(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.EventType == EventType.Maturity;
        }
        
        /// <summary>
        /// Full maturity covers both the OM and CM operation codes, whatever the row's EventType
        /// is.
        /// </summary>
        public static bool IsFullMaturity(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.IsFinalMaturity() || cashFlowEvent.IsFinalMaturityByCall();
        }

        public static bool IsFinalMaturityByCall(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == "CM";
        }

        public static bool IsFinalMaturity(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == "OM";
        }

        public static bool IsCoupon(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.EventType == EventType.Coupon;
        }

        public static bool IsCall(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.EventType == EventType.Call;
        }
        
        public static bool IsSell(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.EventType == EventType.Sell;
        }

        /// <summary>
        /// Needs a CALL event type and a C or M operation code; a call row with any other code is
        /// not counted.
        /// </summary>
        public static bool IsAnyCall(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.IsCall() && (cashFlowEvent.IsCallOptionOnDate() || cashFlowEvent.IsEarlyRedemptionByIssuer());
        }

        public static bool IsOffer(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == "O";
        }

        public static DateTime GetAdjustedPayDate(this TimeTableFieldsDto cashFlowEvent)
        {
            // Uses PayDate only when it is set and lies in [EventDate, EventDate plus one month).
            // For example, with an event on 10 Mar, a pay date of 9 Apr is kept and one of 10 Apr
            // falls back. EventDate must have a value whenever the fallback is taken.
            if (cashFlowEvent.PayDate != null
                && cashFlowEvent.PayDate >= cashFlowEvent.EventDate
                && cashFlowEvent.PayDate < cashFlowEvent.EventDate.Value.AddMonths(1))
            {
                return cashFlowEvent.PayDate.Value;
            }

            return cashFlowEvent.EventDate.Value;
        }
        
        public static IEnumerable<TimeTableFieldsDto> FillRateDates(this IEnumerable<TimeTableFieldsDto> data)
        {
            // Carried between iterations and null until the first coupon that has a RateDate, so
            // coupons before it stay without one.
            DateTime? lastRateDate = null;
            
            foreach (TimeTableFieldsDto cashFlowEvent in data)
            {
                if (cashFlowEvent.IsCoupon())
                {
                    // Recorded before the fill check, so a coupon that has its own RateDate is
                    // left as is and becomes the new source.
                    if (cashFlowEvent.RateDate.HasValue)
                    {
                        lastRateDate = cashFlowEvent.RateDate.Value;
                    }
                }

                if (cashFlowEvent.IsCoupon())
                {
                    if (cashFlowEvent.RateDate == null && lastRateDate != null)
                        cashFlowEvent.RateDate = lastRateDate;
                }

                yield return cashFlowEvent;
            }
        }

        public static bool IsCallOptionOnDate(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == TypeOperation.CallOption;
        }

        public static bool IsEarlyRedemptionByAgreement(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == TypeOperation.Agreement;
        }
        public static bool IsEarlyRedemptionByIssuer(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == TypeOperation.EarlyRedemptionByIssuer;
        }

        public static bool IsEarlyRedemptionByCovenant(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == TypeOperation.EarlyRedemptionByCovenant;
        }

        public static bool IsEarlyRedemptionByOwners(this TimeTableFieldsDto cashFlowEvent)
        {
            return cashFlowEvent.TypeOperation == TypeOperation.EarlyRedemptionByOwners;
        }

        public static DateTime? GetStartDate(this TimeTableFieldsDto cashFlowEvent)
        {
            // Both EventDate and EventPeriod are required; if either is missing, the result is
            // null.
            if (!cashFlowEvent.EventPeriod.HasValue || !cashFlowEvent.EventDate.HasValue)
                return null;
            
            DateTime eventDate = cashFlowEvent.EventDate.Value;

            // The period is subtracted in days, and a fractional part shifts the time of day; for
            // example, an event on 1 Jul with a period of 91 gives 1 Apr.
            return eventDate.AddDays(-Convert.ToDouble(cashFlowEvent.EventPeriod.Value));
        }
        
        public static int GetEventTypeOrder(this TimeTableFieldsDto cashFlowEvent)
        {
            // Rank for ordering rows: coupon 1, maturity 2, call 3, and any other or null type 4.
            switch (cashFlowEvent.EventType)
            {
                case EventType.Coupon:
                    return 1;
                case EventType.Maturity:
                    return 2;
                case EventType.Call:
                    return 3; 
                default:
                    return 4;
            }
        }
    }
}
