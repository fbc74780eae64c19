// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Scoring
{
    public class CompanyPDFields : IFields
    {
        public string company_shortname { get; set; }
        public long? company_sparkid { get; set; }
        public string company_inn { get; set; }
        public string company_ogrn { get; set; }
    }

    public class ConsolidatedIndicatorModel
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }

    public class FactorsModel
    {
        public double? DefendantEquity { get; set; }
        public double? PlaintiffDefendant { get; set; }
        public bool? HasContracts { get; set; }
        public double? ContractsSumLn { get; set; }
        public double? Age { get; set; }
        public bool? IsStrategic { get; set; }
        public bool? IsSystemic { get; set; }
        public bool? IsMonopoly { get; set; }
    }

    public class FailureScoreModel
    {
        public string FailureScoreDesc { get; set; }
        public string FailureScoreValue { get; set; }
    }

    public class Graph
    {
    }

    public class IndexOfDueDiligenceModel
    {
        public string IndexDesc { get; set; }
        public string Index { get; set; }
    }

    public class IndicesModel
    {
        public ConsolidatedIndicatorModel ConsolidatedIndicator { get; set; }
        public IndexOfDueDiligenceModel IndexOfDueDiligence { get; set; }
        public FailureScoreModel FailureScore { get; set; }
        public PaymentIndexModel PaymentIndex { get; set; }
    }

    public class LikelihoodFactorsModel
    {
        public double?[] Strategic { get; set; }
        public double?[] Systemic { get; set; }
        public double?[] Monopoly { get; set; }
        public double?[] HasContracts { get; set; }
        public double?[] ContractsSum { get; set; }
        public double?[] Age { get; set; }
        public double?[] DefendantEquity { get; set; }
        public double?[] PlaintiffEquity { get; set; }
    }

    public class MainOwnerFields : IFields
    {
        public string company_shortname { get; set; }
        public long? company_sparkid { get; set; }
        public string company_inn { get; set; }
        public string company_ogrn { get; set; }
        public IEnumerable<object> mainowners { get; set; }
        public IEnumerable<object> maingraph { get; set; }
    }

    public class NonFinancialDataModel
    {
        public string[] Lists { get; set; }
        public string[] RiskFactors { get; set; }
        public YearValueModel[] Defendant { get; set; }
        public YearValueModel[] Plaintiff { get; set; }
    }

    public class NonFinancialIndicatorsResponse
    {
        public NonFinancialDataModel NonFinancialData { get; set; }
        public Dictionary<string, double?> Likelihood { get; set; }
        public Dictionary<string, double> Prior { get; set; }
        public Dictionary<string, double?> Posterior { get; set; }
        public LikelihoodFactorsModel LikelihoodFactors { get; set; }
        public IndicesModel Indices { get; set; }
        public FactorsModel Factors { get; set; }
    }

    public class Owner
    {
    }

    public class PaymentIndexModel
    {
        public string PaymentIndexDesc { get; set; }
        public string PaymentIndexValue { get; set; }
    }

    public class RatingContribution
    {
        public string company_shortname { get; set; }
        public long? company_sparkid { get; set; }
        public string company_inn { get; set; }
        public string company_ogrn { get; set; }
    }

    public class Subsection
    {
    }

    public class YearValueModel
    {
        public string Year { get; set; }
        public string Value { get; set; }
    }
}
