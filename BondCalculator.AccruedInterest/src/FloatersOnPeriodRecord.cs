/*
 * Holds one row of a per-period result: accrued interest and face value, as amounts and as
 * percentages, for an instrument on a date, with AddDate and Counter.
 */
using System;

namespace BondCalculator.AccruedInterest.Models
{
    public class FloatersOnPeriodRecord
    {
        public long FintoolId { get; set; }
        public DateTime? Date { get; set; }
        public decimal? AccruedInterest { get; set; }
        public decimal? AccruedInterestPct { get; set; }
        public decimal? CurrentFaceValue { get; set; }
        public decimal? CurrentFaceValuePct { get; set; }
        public string FaceValueCurrency { get; set; }

        public DateTime? AddDate { get; set; }
        public long Counter { get; set; }
    }
}
