/*
 * Extends ExcelInvokeParams with the inputs of one timing-group lookup; ReturnValue picks which
 * field TimingGroupResultEx.GetValue returns.
 */
using System;
using Common;

namespace RennoTra.Providers.RiskDate
{
    public class TimingGroupRequest : ExcelInvokeParams
    {
        public string Isin { get; set; }
        public DateTime CalculationDate { get; set; }
        public DateTime? PositionDate { get; set; }
        public bool? OfferEnable { get; set; }
        public ReturnValueType ReturnValue { get; set; }
        public string Edition { get; set; }
    }
}
