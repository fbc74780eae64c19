// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Models.Report;

namespace Efir.DataHub.Models.Models.Emitent
{
    public class BankruptListFields : IFields
    {
        public long? fininstid { get; set; }
    }

    public class CompaniesFields : IFields
    {
        // EmitentCompanies writes every member as a column; no caller names one, so these are the company keys the other models use.
        public long? fininstid { get; set; }
        public string inn { get; set; }
        public string shortname_rus { get; set; }
    }

    public class CompanyGroupChainLinkBase
    {
        public string parent_inn { get; set; }
        public string child_inn { get; set; }
        public long? child_counterpartyid { get; set; }
        public long parent_sparkid { get; set; }
        public long parent_fininstid { get; set; }
        public bool parent_ishead { get; set; }
        public long child_sparkid { get; set; }
        public long child_fininstid { get; set; }
        public bool child_ismanaged { get; set; }
        public long chainlink_num { get; set; }
    }

    public class CompanyGroupMembersRequest
    {
        public CompanyGroupsResultTypeAffilates? ResultTypeId { get; set; }
        public string[] MemberInns { get; set; }
        public DateTime? ActualDate { get; set; }
        public int[] GroupIds { get; set; }
    }

    public class CompanyGroupsChainsFieldsBase
    {
        public string member_inn { get; set; }
        public int group_id { get; set; }
        public IEnumerable<CompanyGroupChainLinkBase> chain_links { get; set; }
        public string group_shortname { get; set; }
        public DateTime? group_update_date { get; set; }
    }

    public class CompanyGroupsMembersFields : IFields
    {
        public string member_inn { get; set; }
        public long? member_fininstid { get; set; }
        public string member_short_name { get; set; }
        public int? group_id { get; set; }
    }

    public class EmitentClassificationFields : IFields
    {
        // The issuer fields of the add-in's classification rows (EmitentClassFields); the period is the request's DateFrom/DateTo.
        public long? fininstid { get; set; }
        public string inn { get; set; }
        public string okpo { get; set; }
        public long? sparkid { get; set; }
        public long? id_code { get; set; }
        public string code { get; set; }
        public DateTime? from_date { get; set; }
        public DateTime? up_to_date { get; set; }
    }

    public class EmitentShortInfoFields : IFields
    {
        public long fininstId { get; set; }
    }

    public class EmitentsExtFields : EmitentsFields
    {
    }

    public class EmitentsFields : IFields
    {
        // The company columns of the add-in's resource (CompanyColumnGroup), typed as its company rows (EmitentsFieldsReduced).
        public string shortname_rus { get; set; }
        public string shortname_eng { get; set; }
        public string fullname_rus { get; set; }
        public string company_type_short_name { get; set; }
        public string shortname_rus_nrd { get; set; }
        public string shortname_eng_nrd { get; set; }
        public string fullname_rus_nrd { get; set; }
        public string fullname_eng_nrd { get; set; }
        public long? fininstid { get; set; }
        public string inn { get; set; }
        public string ogrn { get; set; }
        public string kpp { get; set; }
        public string okpo { get; set; }
        public string tin { get; set; }
        public string lei_code { get; set; }
        public string bik { get; set; }
        public string swift { get; set; }
        public long? sparkid { get; set; }
        public string okved { get; set; }
        public string okopf { get; set; }
        public string okogu { get; set; }
        public string okato { get; set; }
        public string oktmo { get; set; }
        public string state_reg_num { get; set; }
        public DateTime? state_reg_date { get; set; }
        public string state_reg_name { get; set; }
        public DateTime? egrul_date { get; set; }
        public string egrul_organ_name { get; set; }
        public string reg_num_br { get; set; }
        public string country { get; set; }
        public short? country_oksm { get; set; }
        public string country_name_rus { get; set; }
        public string country_name_eng { get; set; }
        public string region_name { get; set; }
        public string legal_address { get; set; }
        public string post_address { get; set; }
        public string phone { get; set; }
        public string fax { get; set; }
        public string e_mail { get; set; }
        public string www { get; set; }
        public string sector { get; set; }
        public decimal? capital { get; set; }
        public string capital_unit { get; set; }
        public short? is_finorg { get; set; }
        public short? is_gov_or_cb { get; set; }
        public short? is_subjectrf { get; set; }
        public short? is_monopoly { get; set; }
        public short? is_strategic { get; set; }
        public short? have_rating { get; set; }
        public short? have_risk { get; set; }
        public DateTime? update_date { get; set; }
    }

    public class KmvEmitentDatesFields : IFields
    {
        public long? fininstid { get; set; }
        public DateTime? date { get; set; }
    }

    public class KmvPdFields : IFields
    {
        public long? fininstid { get; set; }
        public DateTime? date { get; set; }
    }

    public class MsfoBankReportFields : IFields
    {
        public string shortname_rus { get; set; }
        public DateTime? period_begin { get; set; }
        public DateTime? period_end { get; set; }
        public long fininstid { get; set; }
    }

    public class MsfoBankReportListFields : IFields
    {
        public long fininstId { get; set; }
        public DateTime period_date { get; set; }
        public string period_name { get; set; }
    }

    public class MsfoExtendedReportFields : IFields
    {
        public string shortname_rus { get; set; }
        public DateTime? period_begin { get; set; }
        public DateTime? period_end { get; set; }
        public long fininstid { get; set; }
    }

    public class MsfoExtendedReportListFields : IFields
    {
        public long fininstId { get; set; }
        public DateTime period_date { get; set; }
        public string period_name { get; set; }
    }

    public class MsfoReportFields : IFields
    {
        public string shortname_rus { get; set; }
        public DateTime? period_begin { get; set; }
        public DateTime? period_end { get; set; }
        public string source_link { get; set; }
        public long fininstId { get; set; }
        public string period_name { get; set; }
    }

    public class MsfoReportListFields : IFields
    {
        public string inn { get; set; }
        public int fininstId { get; set; }
        public DateTime period_date { get; set; }
        public string period_name { get; set; }
        public int? counterpartyid { get; set; }
    }

    public class MultipliersFields : IFields
    {
        public DateTime? dt { get; set; }
        public long fininstId { get; set; }
    }

    public class MultipliersListFields : IFields
    {
        public string code { get; set; }
        public long? id { get; set; }
        public string groupname { get; set; }
        public string note { get; set; }
        public string shortname { get; set; }
        public string fullname { get; set; }
        public string calcPeriod { get; set; }
        public string unit { get; set; }
        public bool? ismcapbased { get; set; }
        public bool? ismsfobased { get; set; }
    }

    public class MultipliersTradeStatisticsFields : IFields
    {
        public DateTime? dt { get; set; }
        public long fininstId { get; set; }
        public long? fintoolId { get; set; }
    }

    public class PDMultipliersFields : IFields
    {
        public int? horizon { get; set; }
    }

    public class PitCoefficientResponse
    {
        public decimal? pit_coefficient { get; set; }
    }

    public class ProfileFields : IFields
    {
        public long? fininstid { get; set; }
    }

    public class RsbuReportFields : IFields
    {
        public string inn { get; set; }
        public string source_link { get; set; }
        public List<ReportRow> Rows { get; set; }
        public DateTime? period_begin { get; set; }
        public DateTime? period_end { get; set; }
        public long fininstId { get; set; }
        public string period_name { get; set; }
    }

    public class RsbuReportListFields : IFields
    {
        public DateTime period_date { get; set; }
        public string period_name { get; set; }
        public int? counterpartyid { get; set; }
        public long fininstId { get; set; }
    }

    public class ScoringCoeffWeightsFields : IFields
    {
        public string coefNameEng { get; set; }
        public string source { get; set; }
    }

    public class ScoringExtFields : ScoringResult, IFields
    {
        public string code { get; set; }
        public long fininstid { get; set; }
    }

    public class ScoringExtFieldsFields : IFields
    {
        public string name { get; set; }
        public string description { get; set; }
    }

    public class ScoringExtForecast
    {
        public int? horizon { get; set; }
    }

    public class ScoringExtForecastBase
    {
    }

    public class ScoringExtHistoryFields : IFields
    {
        public ScoringExtForecastBase values { get; set; }
        public long fininstId { get; set; }
        public string inn { get; set; }
        public string ogrn { get; set; }
        public string sector { get; set; }
        public string source { get; set; }
        public DateTime? last_reported_date { get; set; }
        public DateTime? update_date { get; set; }
        public int is_filtered { get; set; }
    }

    public class ScoringExtStatsFields : IFields
    {
        public int? horizon { get; set; }
        public string sector { get; set; }
        public string source { get; set; }
    }

    public class ScoringExtTransformed
    {
        public int? horizon { get; set; }
    }

    public class ScoringFields : IFields
    {
        public string code { get; set; }
        public long? fininstId { get; set; }
    }

    public class ScoringHistoryFields : IFields
    {
        public string code { get; set; }
        public DateTime? last_reported_date { get; set; }
        public long? fininstId { get; set; }
    }

    public enum ScoringModel
    {
        CorporatesIfrs = 0,
    }

    public class ScoringResult
    {
        public IEnumerable<ScoringExtTransformed> Transformed { get; set; }
        public IEnumerable<ScoringExtForecast> Forecasts { get; set; }
    }

    public class ScoringScaleFields : IFields
    {
        public string scaleType { get; set; }
    }

    public class ScoringSectorWeightsFields : IFields
    {
        public string sector { get; set; }
        public string source { get; set; }
    }

    public class ScoringSlopesResponse
    {
        public decimal? slope { get; set; }
    }

    public enum ScoringSource
    {
        Efir = 0,
        Ifrs = 1,
    }

    public class ScoringStatsFields : IFields
    {
        public string sector { get; set; }
        public string source { get; set; }
    }

    public class ScoringTransformant
    {
        public string coefNameEng { get; set; }
        public string source { get; set; }
    }

    public class ScoringTransformantsResponse
    {
        public IEnumerable<ScoringTransformant> transformants { get; set; }
    }
}
