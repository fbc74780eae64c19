// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Report
{
    public class CustomMsfoReportFields : IFields
    {
        public string shortname_rus { get; set; }
        public DateTime? period_begin { get; set; }
        public DateTime? period_end { get; set; }
        public string report_id { get; set; }
        public string period_name { get; set; }
        public long? fininstId { get; set; }
    }

    public class CustomReportDeleteResponse
    {
        public string report_id { get; set; }
        public int? status { get; set; }
    }

    public class CustomReportListFields : IFields
    {
        public string report_id { get; set; }
        public DateTime? period_date { get; set; }
        public long? fininstId { get; set; }
    }

    public enum CustomReportSourceType
    {
        Efir = 0,
        Ifrs = 1,
    }

    public class CustomReportStatusFields : IFields
    {
        public string calculationId { get; set; }
        public int? status { get; set; }
        public DateTime? update_date { get; set; }
    }

    public class CustomReportUploadResponse
    {
        public string report_id { get; set; }
        public long? fininstId { get; set; }
        public DateTime? period_date { get; set; }
        public int? status { get; set; }
    }

    public class CustomRsbuReportFields : IFields
    {
        public string report_id { get; set; }
        public string period_name { get; set; }
        public long? fininstId { get; set; }
    }

    public class CustomRsbuReportRow
    {
    }

    public class ReportRow
    {
        public string Code { get; set; }
        public decimal? Value { get; set; }
    }
}
