// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Risk
{
    public class AmortisationsRequest : Request
    {
        public string isin { get; set; }
        public bool currentOnly { get; set; }
        public DateTime date { get; set; }
        public bool offerEnable { get; set; }
        public string edition { get; set; }
        public bool IsActual { get; set; }
    }

    public class BankBaselClassRequest : PagedRequest
    {
        public long[] FininstIds { get; set; }
        public DateTime DateFrom { get; set; }
        public DateTime DateTo { get; set; }
        public string Filter { get; set; }
    }

    public class CapitalAdequacyFinalizedRequest : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime Date { get; set; }
        public DateTime? PositionOpenDate { get; set; }
        public bool UseFrozenDates { get; set; }
        public bool CoveredBy646P { get; set; }
        public bool ReorgPart { get; set; }
        public bool HasMarketRisk511P { get; set; }
        public bool HasRisk647P { get; set; }
        public bool Non2732uDepos { get; set; }
        public bool NotDerecognizedSecurities { get; set; }
        public bool Funding { get; set; }
        public bool HasDefault { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsSecuredDebt { get; set; }
        public int CreditQuality { get; set; }
        public bool IsExceededInvestLimit { get; set; }
    }

    public class CapitalAdequacyParamsRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public DateTime? positionOpenDate { get; set; }
        public bool? useFrozenDates { get; set; }
        public IEnumerable<NameValuePair> cbrInstructions { get; set; }
    }

    public class CorpInvestClassRequest : PagedRequest
    {
        public long[] FininstIds { get; set; }
        public DateTime Date { get; set; }
        public DateTime? ActualDate { get; set; }
        public int CreditQuality { get; set; }
        public bool IsConsider214FZ { get; set; }
    }

    public class CouponYieldRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public string edition { get; set; }
    }

    public class EquityRiskRateRequest : Request
    {
        public string isin { get; set; }
        public string edition { get; set; }
    }

    public class FairValueRequest : Request
    {
        public string symbol { get; set; }
        public string priceType { get; set; }
        public DateTime date { get; set; }
        public bool ignoreAccruedInt { get; set; }
        public int depth { get; set; }
        public bool isPercent { get; set; }
        public bool isCloseRegister { get; set; }
    }

    public class FiduciaryBoundariesRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
    }

    public class FrozenRiskGroupParamRequest : Request
    {
        public string isin { get; set; }
    }

    public class InstrumentHasRiskRequest : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public string riskType { get; set; }
        public string edition { get; set; }
    }

    public class LiquidityAdjustment2Request : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
    }

    public class LiquidityParamsRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public int operation { get; set; }
    }

    public class LiquidityRatingRequest : Request
    {
        public DateTime date { get; set; }
        public string[] ids { get; set; }
    }

    public class MarketRiskDataRequest : Request
    {
        public string[] ids { get; set; }
        public DateTime calcDate { get; set; }
        public bool offerEnable { get; set; }
        public bool useFrozenDates { get; set; }
        public string edition { get; set; }
        public IEnumerable<NameValuePair> cbrInstructions { get; set; }
    }

    public class NominalCurrencyRequest : Request
    {
        public string isin { get; set; }
        public DateTime? date { get; set; }
        public string edition { get; set; }
    }

    public class OptionValuesRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
    }

    public class PfiParamsRequest : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public string moexPriceType { get; set; }
    }

    public class RepoDiscount139Request : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public bool useFrozenDates { get; set; }
    }

    public class RiskDateRequest : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public bool? offerEnable { get; set; }
        public string edition { get; set; }
    }

    public class RiskGroupParamsListRequest : Request
    {
    }

    public class RiskGroupRequest : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public int funding { get; set; }
        public bool offerEnable { get; set; }
        public bool useFrozenDates { get; set; }
        public string edition { get; set; }
        public IEnumerable<NameValuePair> cbrInstructions { get; set; }
        public DateTime? positionOpenDate { get; set; }
    }

    public class RiskGroupRuleRequest : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public int funding { get; set; }
        public bool offerEnable { get; set; }
        public bool useFrozenDates { get; set; }
        public string edition { get; set; }
        public IEnumerable<NameValuePair> cbrInstructions { get; set; }
        public DateTime? positionOpenDate { get; set; }
    }

    public class Rule421Request : Request
    {
        public string isin { get; set; }
        public DateTime date { get; set; }
        public bool? useFrozenDates { get; set; }
        public string vla_edition { get; set; }
        public string bBCountry { get; set; }
        public int? ir_pd_level { get; set; }
        public bool? useFrozenMax30dLoss { get; set; }
        public string max30dLossSourceName { get; set; }
        public bool? force_ifrs_lvl1 { get; set; }
    }

    public class RuleHlaRequest : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime? Date { get; set; }
        public string SourceName { get; set; }
    }

    public class VarDataRequest : Request
    {
        public string id { get; set; }
        public DateTime date { get; set; }
        public string[] fields { get; set; }
        public decimal alpha { get; set; }
        public int curRisk { get; set; }
        public int t_var { get; set; }
        public bool LastKnownData { get; set; }
        public int? modelId { get; set; }
    }

    public class VarMatrixRequest : Request
    {
        public DateTime date { get; set; }
        public long? modelId { get; set; }
    }
}
