// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Solvency
{
    public class CounterpartyFields : IFields
    {
        public string licinfo_type { get; set; }
        public string source_id { get; set; }
        public string licinfo_no { get; set; }
        public string source_type { get; set; }
        public long? fininstid { get; set; }
    }

    public class LicenseFields : IFields
    {
        public string license_type { get; set; }
        public DateTime? from_date { get; set; }
        public string source_id { get; set; }
        public string license_number { get; set; }
        public string source_type { get; set; }
    }

    public class RatingAggCompanyFields : IFields
    {
        public long FininstId { get; set; }
        public int? AggregatedRatingLevel { get; set; }
        public string RatingCode { get; set; }
        public string RatingValue { get; set; }
        public string RatingScaleId { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class RatingAggSecurityFields : IFields
    {
        public long FintoolId { get; set; }
        public int? AggregatedRatingLevel { get; set; }
        public string RatingCode { get; set; }
        public string RatingValue { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class ScaleFields : Rating.ScaleFields
    {
    }

    public class ScaleValueFields : Rating.ScaleValueFields
    {
    }
}
