// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Mifid
{
    public class TradeFiltersRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime TradeDateStart { get; set; }
        public DateTime? TradeDateEnd { get; set; }
        public DateTime? ActualOnDate { get; set; }
    }

    public class TradeStatStartDatesRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
    }

    public class TradeStatsAggregatedRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime TradeDateStart { get; set; }
        public DateTime? TradeDateEnd { get; set; }
        public DateTime? ActualOnDate { get; set; }
        public int? TradeGroupCode { get; set; }
        public bool? UseFilters { get; set; }
        public bool? UseRestoredVolumes { get; set; }
    }

    public class TradeStatsByDaysRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime TradeDateStart { get; set; }
        public DateTime? TradeDateEnd { get; set; }
        public DateTime? ActualOnDate { get; set; }
        public int? TradeGroupCode { get; set; }
        public bool? UseFilters { get; set; }
        public bool? UseRestoredVolumes { get; set; }
    }
}
