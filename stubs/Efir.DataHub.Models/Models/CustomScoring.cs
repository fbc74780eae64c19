// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.CustomScoring
{
    public class CompanyCode
    {
        public string value { get; set; }
        public string kind { get; set; }
    }

    public class CustomScoringCalculateResponse
    {
        public string calculationId { get; set; }
    }

    public class CustomScoringExtFields : IFields
    {
        public string calculationId { get; set; }
        public long? fininstid { get; set; }
    }

    public class CustomScoringFields : IFields
    {
        public long? fininstid { get; set; }
        public List<GradeProbability> grade_probabilities { get; set; }
        public List<GradeProbability> grade_probabilities_ru { get; set; }
    }

    public class GradeProbability
    {
        public long fininstId { get; set; }
        public string grade { get; set; }
        public decimal? probability { get; set; }
    }
}
