// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Indicator
{
    public class ConstituentsRequest : PagedRequest
    {
        public long[] fintoolIds { get; set; }
        public DateTime? dateFrom { get; set; }
        public DateTime? dateTo { get; set; }
    }

    public class CurveRatesExtRequest : Request
    {
        public DateTime Date { get; set; }
        public string CurveCode { get; set; }
        public bool CurveType { get; set; }
        public double[] Terms { get; set; }
        public int NumDecimals { get; set; }
        public bool PointType { get; set; }
        public string DateType { get; set; }
    }

    public class RiskFreeRequest : Request
    {
        public DateTime Date { get; set; }
        public string CurveCode { get; set; }
        public int NumDecimals { get; set; }
        public string DateType { get; set; }
    }
}
