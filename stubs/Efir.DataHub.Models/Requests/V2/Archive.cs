// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Archive
{
    public class BondYieldsRequest : Request
    {
        public DateTime date { get; set; }
        public int mode { get; set; }
        public long? issId { get; set; }
        public string isin { get; set; }
    }

    public class CurrencyRateHistoryRequest : Request
    {
        public string BaseCurrency { get; set; }
        public string QuotedCurrency { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
    }

    public class CurrencyRateRequest : Request
    {
        public string from { get; set; }
        public string to { get; set; }
        public DateTime date { get; set; }
    }

    public class EndOfDayOnExchangesRequest : PagedRequest
    {
        public string[] BoardIds { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<long> IssIds { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public IEnumerable<string> Fields { get; set; }
        public bool Official { get; set; }
        public int[] TradeSites { get; set; }
        public bool UseDefaultTradeSite { get; set; }
    }

    public class EndOfDayRequest : Request
    {
        public string tradeSite { get; set; }
        public string isin { get; set; }
        public DateTime date { get; set; }
        public string dateType { get; set; }
        public string[] fields { get; set; }
        public bool official { get; set; }
        public long? issId { get; set; }
    }

    public class HistoryRequest : Request
    {
        public DateTime dateFrom { get; set; }
        public DateTime dateTo { get; set; }
        public string step { get; set; }
        public string sort { get; set; }
        public long? issId { get; set; }
        public bool official { get; set; }
        public string[] fields { get; set; }
        public string isin { get; set; }
        public int? rowNum { get; set; }
        public string tradeSite { get; set; }
    }

    public class MoexCurrentSnapshotRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public string[] BoardIds { get; set; }
        public string Engine { get; set; }
        public string Market { get; set; }
        public string[] Fields { get; set; }
        public string[] Instruments { get; set; }
    }

    public class MultiHistoryRequest : PagedRequest
    {
        public string[] instruments { get; set; }
        public string step { get; set; }
        public int grouping { get; set; }
        public string sort { get; set; }
        public string[] fields { get; set; }
        public int filterByTime { get; set; }
        public DateTime dateFrom { get; set; }
        public DateTime dateTo { get; set; }
    }
}
