/*
 * Request body for a period query over up to 100 instrument ids, with begin, end and cash-flow
 * dates, shift, calendar, currency and rounding options, and paging settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BondCalculator.AccruedInterest.Models.Attributes;

namespace BondCalculator.AccruedInterest.Models.Requests
{
    public class FloatersOnPeriodRequest
    {
        [MaxItems(100, ErrorMessage = "Maximum number of ids = 100")]
        public IEnumerable<long> FintoolIds { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? CashFlowCalcDate { get; set; }

        [Range(0, 31)]
        public int ShiftDays { get; set; } = 0;
        [DefaultValue(CalendarSource.Calendar)]
        public CalendarSource ShiftTypeSource { get; set; } = Models.CalendarSource.Calendar;
        public string TypeCurrency { get; set; }

        [DefaultValue(true)]
        public bool UseRounding { get; set; } = true;

        /// <summary>
        /// Both paging values are nullable, and RangeAttribute lets null pass, so only a value that
        /// is set must lie from 1 to 100000 for pageNum or from 1 to 300 for pageSize.
        /// </summary>
        [Range(1, 100000)]
        [DefaultValue(1)]
        public int? pageNum { get; set; } = 1;

        [Range(1, 300)]
        [DefaultValue(300)]
        public int? pageSize { get; set; } = 300;        
    }
}
