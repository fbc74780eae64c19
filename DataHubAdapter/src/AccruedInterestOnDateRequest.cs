/*
 * Request body for accrued interest on a date. It carries instrument ids, an optional cash-flow
 * calculation date, a day shift with its calendar source, a currency type and optional rounding.
 */
using System;
using System.Collections.Generic;
using BondCalculator.AccruedInterest.Models;
using Efir.DataHub.Models.Requests.V2;

namespace DataHubAdapter
{
    public class AccruedInterestOnDateRequest : Request
    {
        public IEnumerable<long> FintoolIds { get; set; }

        public DateTime? CashFlowCalcDate { get; set; }

        public int ShiftDays { get; set; }

        public CalendarSource ShiftTypeSource { get; set; }

        public string TypeCurrency { get; set; }

        public bool? UseRounding { get; set; }
    }
}
