using Efir.DataHub.Models.Requests.V2;

namespace DataHubAdapter
{
    public class RsbuReportListRequest : PagedRequest
    {
        public long FininstId { get; set; }
    }
}
