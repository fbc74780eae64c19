// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models.CustomScoring;
using Efir.DataHub.Models.Models.Report;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Scoring
{
    public class CustomScoringCalculateRequest : Request
    {
        public string[] Codes { get; set; }
        public bool Extended { get; set; }
        public CustomReportSourceType Source { get; set; }
    }

    public class CustomScoringRequest : Request
    {
        public string CalculationId { get; set; }
        public DateTime? ActualOnDate { get; set; }
        public string[] Codes { get; set; }
        public CustomReportSourceType Source { get; set; }
    }

    public class MainOwnersRequest : Request
    {
        public CompanyCode[] ids { get; set; }
        public decimal cutoff_sharepart { get; set; }
        public decimal cutoff_rating { get; set; }
        public decimal cutoff_scoring { get; set; }
    }

    public class NonFinancialIndicatorsRequest : Request
    {
        public long FininstId { get; set; }
    }

    public class RatingTypeRequest : Request
    {
        public CompanyCode[] ids { get; set; }
        public string rating_type { get; set; }
    }
}
