/*
 * Extends a timing-group result with an error text, a coupon yield and a group name, and turns it
 * into the single value a caller asks for.
 */
using System;
using BridaZo.Common.TimingGroup;

namespace RennoTra.Providers.RiskDate
{
    public class TimingGroupResultEx : TimingGroupResult
    {
        public string Error { get; set; }
        public decimal? CouponYield { get; set; }
        public string RuleName => Rule.DecodeRule();
        public string GroupName { get; set; }

        public object GetValue(ReturnValueType returnValue)
        {
            // A non-empty Error is thrown before any field is read, so the caller gets the failure
            // instead of a value.
            if (!string.IsNullOrEmpty(Error))
                throw new Exception(Error);

            switch (returnValue)
            {
                case ReturnValueType.GroupNumber:
                    return (int) TimingGroup;

                case ReturnValueType.GroupName:
                    return GroupName ?? "";

                case ReturnValueType.GroupDate:
                    // A missing date gives an empty string, so this case returns either a DateTime
                    // or "".
                    if (!Date.HasValue) return "";
                    return Date.Value;

                case ReturnValueType.DateCriteria:
                    return RuleName ?? "";

                default:
                    // Any ReturnValueType not listed above throws.
                    throw new ArgumentException();
            }
        }
    }
}
