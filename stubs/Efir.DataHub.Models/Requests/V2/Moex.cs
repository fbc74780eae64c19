// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Moex
{
    public class DerivativesUderlyingAssetRequest : PagedRequest
    {
    }

    public class DividendYieldRequest : Request
    {
        public long[] FintoolIds { get; set; }
    }

    public class HistoryRequest : PagedRequest
    {
        public string engine { get; set; }
        public string market { get; set; }
        public string[] boardid { get; set; }
        public DateTime? dateFrom { get; set; }
        public DateTime? dateTo { get; set; }
        public string[] instruments { get; set; }
    }

    public class NccStatParamsFuturesFilterRequest : Request
    {
        public long[] StatFuturesParamsIds { get; set; }
    }

    public class NccStatParamsFuturesRequest : PagedRequest
    {
        public long FintoolId { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }

    public class StockBoardsRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class StocksRequest : PagedRequest
    {
        public string Filter { get; set; }
    }
}
