/*
 * Carries the outcome of one accrued-interest calculation for an instrument on a date: the shift
 * settings applied, interest and face value as amounts and as percentages, any error text, and the
 * currencies and last-known date used.
 */
using System;

namespace BondCalculator.AccruedInterest.Models
{
	public class AccruedInterestRecord
	{
		public long FintoolId { get; set; }
		public int ShiftDays { get; set; }
		public CalendarSource ShiftTypeSource { get; set; }
		public string TypeCurrency { get; set; }
		public DateTime? Date { get; set; }
		public decimal? AccruedInterest { get; set; }
		public decimal? AccruedInterestPct { get; set; }
		public decimal? CurrentFaceValue { get; set; }
		public decimal? CurrentFaceValuePct { get; set; }
		public CalculationType? CalculationType { get; set; }
		public string Error { get; set; }
		// Parameters of calculations
		public string FaceValueCurrency { get; set; }
		public string AccruedInterestCurrency { get; set; }
		public DateTime? FaceValueLastKnownDate { get; set; }
	}
}
