/*
 * Plain request holding a single FininstId, not derived from a paged base.
 */
namespace DataHubAdapter
{
    public class MsfoReportListRequest
    {
        public long FininstId { get; set; }
    }
}
