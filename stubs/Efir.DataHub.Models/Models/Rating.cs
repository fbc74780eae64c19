// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Rating
{
    public class AggCompany
    {
        public string code { get; set; }
        public List<AggScale> agg_scales { get; set; }
        public string code_type { get; set; }
        public string company_name { get; set; }
    }

    public class AggInstrument
    {
        public List<AggScale> agg_scales { get; set; }
        public string code { get; set; }
    }

    public class AggReason
    {
        public long? id_rating { get; set; }
        public string last { get; set; }
        public DateTime? last_dt { get; set; }
    }

    public class AggScale
    {
        public string value_l { get; set; }
        public decimal? value_n { get; set; }
        public List<AggReason> agg_reasons { get; set; }
        public string scale { get; set; }
    }

    public class AggregationList
    {
        public long id { get; set; }
        public string list_name { get; set; }
    }

    public class AggregationListFields : IFields
    {
        public long? id_rating { get; set; }
        public long? id_scale { get; set; }
        public string code_name { get; set; }
        public string aggregation_type { get; set; }
    }

    public class AggregationScaleMappingFields : IFields
    {
        public int id { get; set; }
        public string name { get; set; }
    }

    public class AggregationScaleRatioFields : IFields
    {
        public int? ru_level { get; set; }
        public int? big3_level { get; set; }
        public int final_level { get; set; }
    }

    public class CompanyAggIdType
    {
        public string Value { get; set; }
        public string Type { get; set; }
    }

    public class CompanyId
    {
        public string id { get; set; }
        public string IdType { get; set; }
    }

    public class CompanyRatingsAggFields : IFields
    {
        public string agg_type { get; set; }
        public DateTime? dt { get; set; }
        public string company_name { get; set; }
        public long? id_rating { get; set; }
        public string last { get; set; }
        public DateTime? last_dt { get; set; }
        public string code { get; set; }
        public string code_type { get; set; }
        public string agg_l5 { get; set; }
        public decimal? agg_n5 { get; set; }
        public string agg_l10 { get; set; }
        public decimal? agg_n10 { get; set; }
        public string agg_l12 { get; set; }
        public decimal? agg_n12 { get; set; }
        public string agg_l26 { get; set; }
        public decimal? agg_n26 { get; set; }
    }

    public class CompanyRatingsAggV2Response
    {
        public DateTime? dt { get; set; }
        public string agg_type { get; set; }
        public IEnumerable<AggCompany> companies { get; set; }
    }

    public class CompanyRatingsFields : IFields
    {
        public DateTime? date_award { get; set; }
        public string code_name { get; set; }
        public int hid { get; set; }
        public string value { get; set; }
        public string forecast { get; set; }
        public string change { get; set; }
    }

    public class CompanyRatingsHistFields : IFields
    {
        public long? fininstid { get; set; }
        public long? hid { get; set; }
        public string agency { get; set; }
        public string rating { get; set; }
        public string last { get; set; }
        public string forecast { get; set; }
        public string change { get; set; }
        public DateTime? date_award { get; set; }
    }

    public class CompanyRatingsTableFields : IFields
    {
        public short? id_rating { get; set; }
        public string company_name { get; set; }
        public string code { get; set; }
        public DateTime? last_dt { get; set; }
        public DateTime? dt { get; set; }
        public string name_ra { get; set; }
        public DateTime? prev_dt { get; set; }
        public string last { get; set; }
        public string change { get; set; }
        public string forecast { get; set; }
        public string advanced { get; set; }
        public string prev { get; set; }
    }

    public class CounterpartyID
    {
        public string Value { get; set; }
        public string Type { get; set; }
    }

    public enum GuarantorFilter
    {
        None = 0,
        Solvency = 1,
        FullCoverage = 2,
        FaceValueGuarantee = 3,
        AnyGuarantee = 4,
        GetAll = None,
        All = None,
    }

    public class ListRatingsFields : IFields
    {
        public string aggregation_type { get; set; }
        public string code_name { get; set; }
        public string agency_eng { get; set; }
        public string term_type_name { get; set; }
        public string scale_type_name { get; set; }
        public long rating_id { get; set; }
        public int scale_id { get; set; }
        public int for_company { get; set; }
        public int for_instrument { get; set; }
        public long id { get; set; }
        public string currency_type_name { get; set; }
        public int? is_credit { get; set; }
        public int? is_archive { get; set; }
        public int? is_accred_br { get; set; }
        public string doc_511p { get; set; }
        public string doc_421p { get; set; }
        public string doc_180i { get; set; }
    }

    public class RatingAggCompanyFields : IFields
    {
        public string FininstId { get; set; }
        public int? AggregatedRatingLevel { get; set; }
        public string RatingCode { get; set; }
        public string RatingValue { get; set; }
        public string RatingScaleId { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class RatingAggSecurityByRoleFields : IFields
    {
        public long FintoolId { get; set; }
        public long? FininstId { get; set; }
        public int? AggregatedRatingLevel { get; set; }
        public string RatingCode { get; set; }
        public string RatingValue { get; set; }
        public RoleGroup? RoleCode { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class RatingAggSecurityFields : IFields
    {
        public string FintoolId { get; set; }
        public int? AggregatedRatingLevel { get; set; }
        public string RatingCode { get; set; }
        public string RatingValue { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class RatingCompanyByAgenciesFields : IFields
    {
        public long FininstId { get; set; }
        public long? RatingId { get; set; }
        public string RatingValue { get; set; }
        public int? RatingLevel { get; set; }
        public DateTime? RatingDate { get; set; }
        public long? RatingAgencyId { get; set; }
    }

    public class RatingSecurityByAgenciesFields : IFields
    {
        public long FintoolId { get; set; }
        public int? RatingLevel { get; set; }
        public long? RatingId { get; set; }
        public string RatingValue { get; set; }
        public long? RatingAgencyId { get; set; }
        public DateTime? RatingDate { get; set; }
    }

    public class RatingsHistoryFields : IFields
    {
        public DateTime? dt { get; set; }
        public long? fintoolid { get; set; }
        public long? fininstid { get; set; }
        public string code_name { get; set; }
        public string press_release { get; set; }
    }

    public enum RoleGroup
    {
        Emitent,
        Guarantor,
        Issuer,
        Banks,
        Debt,
    }

    public class ScaleFields : IFields
    {
        public int id { get; set; }
        public string shortname_rus { get; set; }
        public string aggregation_type { get; set; }
    }

    public class ScaleValueFields : IFields
    {
        public string description { get; set; }
        public string fullname_rus { get; set; }
        public int? rating_level { get; set; }
        public decimal? value { get; set; }
        public int scale_id { get; set; }
    }

    public class SecurityRatingTableFields : IFields
    {
    }

    public class SecurityRatingsAggFields : IFields
    {
        public string agg_type { get; set; }
        public DateTime? dt { get; set; }
        public string last { get; set; }
        public DateTime? last_dt { get; set; }
        public long code { get; set; }
        public long? id_rating { get; set; }
    }

    public class SecurityRatingsAggV2Response
    {
        public DateTime? dt { get; set; }
        public string agg_type { get; set; }
        public IEnumerable<AggInstrument> instruments { get; set; }
    }

    public class SecurityRatingsFields : IFields
    {
        public long? hid { get; set; }
        public string code_name { get; set; }
        public string okpo { get; set; }
        public string fininstid { get; set; }
        public int? role { get; set; }
        public string id_value { get; set; }
        public string forecast { get; set; }
        public string change { get; set; }
        public DateTime? date_award { get; set; }
    }

    public class SecurityRatingsHistFields : IFields
    {
        public string agency { get; set; }
        public string code_name { get; set; }
        public string id_value { get; set; }
        public string forecast { get; set; }
        public string change { get; set; }
        public DateTime? date_award { get; set; }
        public string role_name { get; set; }
    }

    public class SuretyRatingsAggFields : IFields
    {
    }
}
