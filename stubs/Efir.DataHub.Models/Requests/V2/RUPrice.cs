// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models.RUPrice;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.RUPrice
{
    public class GetHistoryRequest : PagedRequest
    {
        public DateTime? dateFrom { get; set; }
        public DateTime? dateTo { get; set; }
        public RuPriceHistoryMethodVersion version { get; set; }
        public string[] fields { get; set; }
        public string[] ids { get; set; }
    }

    public class HistoryColumnsRequest : Request
    {
        public string filter { get; set; }
    }

    public class SecuritiesRequest : PagedRequest
    {
        public bool isFullList { get; set; }
        public DateTime? actual_date { get; set; }
    }
}
