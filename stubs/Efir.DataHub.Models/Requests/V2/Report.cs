// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Report
{
    public class CustomReportListRequest : PagedRequest
    {
    }

    public class CustomReportRequest : Request
    {
        public string ReportId { get; set; }
        public long? FininstId { get; set; }
        public DateTime? BalanceDate { get; set; }
    }

    public class CustomReportStatusRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class CustomReportUploadRequest : Request
    {
        public string Xml { get; set; }
        public int? SectorId { get; set; }
        public string Okved { get; set; }
    }
}
