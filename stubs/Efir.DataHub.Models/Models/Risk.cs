// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Risk
{
    public class AmortisationsResponse
    {
        public DateTime[] Dates { get; set; }
        public string Error { get; set; }
        public decimal[] Parts { get; set; }
    }

    public class BankBaselClassFields : IFields
    {
        public long fininstid { get; set; }
        public int? counter { get; set; }
    }

    public class CARule
    {
        public int RuleType { get; set; }
        public string RuleTypeName { get; set; }
        public string Rule { get; set; }
        public decimal? CreditRiskRatio { get; set; }
        public string RiskGroup { get; set; }
        public string Reason { get; set; }
        public string Code { get; set; }
    }

    public class CancellationController
    {
    }

    public class CapitalAdequacyFinalizedFields : IFields
    {
        public long FintoolId { get; set; }
    }

    public class CapitalAdequacyResponse
    {
        public long? IdDoc { get; set; }
        public string DocShortName { get; set; }
        public decimal? RepoDiscount { get; set; }
        public string Error { get; set; }
        public List<CARule> Rules { get; set; }
    }

    public class CorpInvestClassFields : IFields
    {
        public long fininstid { get; set; }
        public int? counter { get; set; }
    }

    public class CouponYieldResponse
    {
        public string Error { get; set; }
        public decimal? Value { get; set; }
    }

    public class EquityRiskRateResponse
    {
        public string Error { get; set; }
        public decimal? RiskRate { get; set; }
    }

    public class FairValueResponse
    {
        public decimal? Value { get; set; }
        public string Warning { get; set; }
        public string Error { get; set; }
    }

    public class FiduciaryBoundariesFields : IFields
    {
        public long? FintoolId { get; set; }
    }

    public class FiduciaryBoundariesResponse
    {
        public IEnumerable<FiduciaryBoundariesFields> FiduciaryBoundaries { get; set; }
    }

    public class FintoolsRiskGroupParams
    {
        public string Error { get; set; }
        public long FintoolId { get; set; }
        public IEnumerable<FintoolsRiskGroupParamsFields> Params { get; set; }
    }

    public class FintoolsRiskGroupParamsFields : IFields
    {
        public string param_name { get; set; }
        public object param { get; set; }
    }

    public class FrozenRiskParam
    {
    }

    public class HasRiskResponse
    {
        public bool HasRisk { get; set; }
        public int? HasRiskValue { get; set; }
        public string Error { get; set; }
    }

    public class LiquidityAdjustmentResponse
    {
        public string ID { get; set; }
        public int Formula_ID { get; set; }
        public decimal? Face_value { get; set; }
        public decimal? Mean_Omega { get; set; }
    }

    public class LiquidityParamsFields : IFields
    {
        public decimal? omega { get; set; }
        public decimal? ro { get; set; }
        public decimal? gamma { get; set; }
        public decimal? volmax { get; set; }
    }

    public class LiquidityRatingFields : IFields
    {
        public string currency { get; set; }
        public string id { get; set; }
        public DateTime? dt { get; set; }
        public string isincode { get; set; }
        public string regcode { get; set; }
        public decimal? duration { get; set; }
        public string nrdcode { get; set; }
        public string nickname { get; set; }
        public string fullname { get; set; }
        public decimal? summarketvol { get; set; }
        public long? fintoolid { get; set; }
        public decimal? activ_m3 { get; set; }
        public decimal? mdepthcoef { get; set; }
    }

    public class MarketRiskDataFields : IFields
    {
        public decimal? couponyield { get; set; }
        public decimal? daysafterbreakingrules421 { get; set; }
        public bool? ismatched { get; set; }
        public DateTime? expirationdate { get; set; }
        public string fintooltype { get; set; }
        public string error { get; set; }
        public string id { get; set; }
        public string qualifier421 { get; set; }
        public string qualifier421_30 { get; set; }
        public short hascommodityrisk { get; set; }
        public string nominalcurrency { get; set; }
        public decimal? equityriskrate { get; set; }
        public string riskgrouprule_f0 { get; set; }
        public string riskgrouprule_f1 { get; set; }
        public int? riskgroup_f0 { get; set; }
        public int? riskgroup_f1 { get; set; }
        public int hasamortisations { get; set; }
        public long? ca_doc_id { get; set; }
        public string ca_doc_shortname { get; set; }
        public string ca_qualifier_f1g1 { get; set; }
        public string ca_risk_group_f1g1 { get; set; }
        public string ca_reason_f1g1 { get; set; }
        public string ca_code_f1g1 { get; set; }
        public string ca_qualifier_f1g0 { get; set; }
        public string ca_risk_group_f1g0 { get; set; }
        public string ca_reason_f1g0 { get; set; }
        public string ca_code_f1g0 { get; set; }
        public string ca_qualifier_f0g1 { get; set; }
        public string ca_risk_group_f0g1 { get; set; }
        public string ca_reason_f0g1 { get; set; }
        public string ca_code_f0g1 { get; set; }
        public string ca_qualifier_f0g0 { get; set; }
        public string ca_risk_group_f0g0 { get; set; }
        public string ca_reason_f0g0 { get; set; }
        public string ca_code_f0g0 { get; set; }
        public string fintoolshortnamerus { get; set; }
        public string fintoolfullnamerus { get; set; }
        public short? haspercentrisk { get; set; }
        public short? hasfondrisk { get; set; }
        public double? repodiscount139 { get; set; }
        public double? ca_credit_risk_f1g1 { get; set; }
        public double? ca_credit_risk_f1g0 { get; set; }
        public double? ca_credit_risk_f0g1 { get; set; }
        public double? ca_credit_risk_f0g0 { get; set; }
    }

    public class NominalCurrencyResponse
    {
        public string Error { get; set; }
        public string Currency { get; set; }
    }

    public class OptionValuesFields : IFields
    {
        public decimal? sigma { get; set; }
        public decimal f { get; set; }
        public decimal? gamma { get; set; }
        public decimal? vega { get; set; }
        public decimal? delta { get; set; }
        public decimal? d1 { get; set; }
        public decimal? strike { get; set; }
    }

    public class PfiParamsResponse
    {
        public string Error { get; set; }
        public string IsinBase { get; set; }
        public string ExpirationDate { get; set; }
        public int? Nominal { get; set; }
        public string RatePeriod { get; set; }
        public string CurrencyCode { get; set; }
        public double LotSize { get; set; }
        public decimal Price { get; set; }
        public decimal Point { get; set; }
        public decimal CurrencyRate { get; set; }
        public int InstrumentType { get; set; }
        public decimal MarketPrice { get; set; }
        public decimal AccruedInterest { get; set; }
        public decimal? ConversionFactor { get; set; }
        public decimal? DeliveryAi { get; set; }
        public decimal? IsinBaseRate { get; set; }
    }

    public class RepoDiscount139Response
    {
        public decimal? Discount { get; set; }
        public string Error { get; set; }
    }

    public class RiskDateResponse
    {
        public string Rule { get; set; }
        public DateTime? Date { get; set; }
        public bool HasAmortisations { get; set; }
        public string TimingGroupName { get; set; }
        public int? TimingGroupId { get; set; }
        public string Error { get; set; }
    }

    public class RiskGroupParamsFields : IFields
    {
        public string Error { get; set; }
        public string param { get; set; }
        public string param_name { get; set; }
    }

    public class RiskGroupParamsListFields : IFields
    {
        public string param_name { get; set; }
        public string description { get; set; }
    }

    public class RiskGroupResponse
    {
        public string Error { get; set; }
        public int Group { get; set; }
    }

    public class RiskGroupRuleResponse
    {
        public string Error { get; set; }
        public string Rule { get; set; }
    }

    public class Rule421Response
    {
        public string Error { get; set; }
        public int? DaysAfterBreakingRule { get; set; }
        public string Rule { get; set; }
    }

    public class RuleHlaFields : IFields
    {
        public long fintoolId { get; set; }
    }

    public class VarDataResponse
    {
        public string RO_ISIN { get; set; }
        public string Error { get; set; }
        public string CUR { get; set; }
        public long? RF { get; set; }
        public int TypeRF { get; set; }
    }

    public class VarMatrixElement
    {
        public int FirstType { get; set; }
        public int SecondType { get; set; }
        public string First { get; set; }
        public string Second { get; set; }
        public decimal? Cor { get; set; }
        public decimal? EMAcov { get; set; }
    }

    public class VarMatrixResponse
    {
        public IEnumerable<VarMatrixElement> Elements { get; set; }
        public string Error { get; set; }
    }
}
