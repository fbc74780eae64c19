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

    public class Graph
    {
    }

    public class MainOwnerFields : IFields
    {
        public string company_shortname { get; set; }
        public long? company_sparkid { get; set; }
        public string company_inn { get; set; }
        public string company_ogrn { get; set; }
        public IEnumerable<Owner> mainowners { get; set; }
        public IEnumerable<Graph> maingraph { get; set; }
    }

    public class NonFinancialConsolidatedIndicator
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }

    public class NonFinancialData
    {
        public string[] Lists { get; set; }
        public string[] RiskFactors { get; set; }
        public NonFinancialYearValue[] Defendant { get; set; }
        public NonFinancialYearValue[] Plaintiff { get; set; }
    }

    public class NonFinancialFailureScore
    {
        public string FailureScoreDesc { get; set; }
        public string FailureScoreValue { get; set; }
    }

    public class NonFinancialIndexOfDueDiligence
    {
        public string IndexDesc { get; set; }
        public string Index { get; set; }
    }

    public class NonFinancialIndicatorsResponse
    {
        public NonFinancialData NonFinancialData { get; set; }
        public Dictionary<string, double?> Likelihood { get; set; }
        public Dictionary<string, double> Prior { get; set; }
        public Dictionary<string, double?> Posterior { get; set; }
        public NonFinancialLikelihoodFactors LikelihoodFactors { get; set; }
        public NonFinancialIndices Indices { get; set; }
        public NonFinancialNormalizedFactors Factors { get; set; }
    }

    public class NonFinancialIndices
    {
        public NonFinancialConsolidatedIndicator ConsolidatedIndicator { get; set; }
        public NonFinancialIndexOfDueDiligence IndexOfDueDiligence { get; set; }
        public NonFinancialFailureScore FailureScore { get; set; }
        public NonFinancialPaymentIndex PaymentIndex { get; set; }
    }

    public class NonFinancialLikelihoodFactors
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

    public class NonFinancialNormalizedFactors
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

    public class NonFinancialPaymentIndex
    {
        public string PaymentIndexDesc { get; set; }
        public string PaymentIndexValue { get; set; }
    }

    public class NonFinancialYearValue
    {
        public string Year { get; set; }
        public string Value { get; set; }
    }

    public class Owner
    {
    }

    public class RatingContribution
    {
        public string company_shortname { get; set; }
        public long? company_sparkid { get; set; }
        public string company_inn { get; set; }
        public string company_ogrn { get; set; }
        public IEnumerable<object> subsections { get; set; }
    }

    public class Subsection
    {
    }
}
