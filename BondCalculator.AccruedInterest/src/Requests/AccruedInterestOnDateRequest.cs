/*
 * Request bodies naming up to 100 instrument ids, an optional cash-flow date, a day shift and its
 * calendar kind, a currency and a rounding switch; the period variant adds an end date.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BondCalculator.AccruedInterest.Models.Attributes;

namespace BondCalculator.AccruedInterest.Models.Requests
{
    public class AccruedInterestOnDateRequest
    {
        [MaxItems(100, ErrorMessage = "Maximum number of ids = 100")]
        public IEnumerable<long> FintoolIds { get; set; }
        public DateTimeOffset? CashFlowCalcDate { get; set; }

        [Range(0, 31)]
        public int ShiftDays { get; set; } = 0;
        [DefaultValue(CalendarSource.Calendar)]
        public CalendarSource ShiftTypeSource { get; set; } = Models.CalendarSource.Calendar;
        public string TypeCurrency { get; set; }

        [DefaultValue(true)]
        public bool? UseRounding { get; set; } = true;
    }

    public class AccruedInterestOnPeriodRequest : AccruedInterestOnDateRequest
    {
        /// <summary>
        /// Not nullable, so an omitted value leaves DateTimeOffset.MinValue rather than null.
        /// </summary>
        public DateTimeOffset EndPeriodDate { get; set; }
    }
}
