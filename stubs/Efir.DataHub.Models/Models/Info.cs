// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Info
{
    public class BaseFuturesListFields : IFields
    {
        public string SecId { get; set; }
        public string PrimaryIsin { get; set; }
        public long? StatParamFuturesId { get; set; }
        public string Type { get; set; }
        public DateTime StatParamsStartDate { get; set; }
        public string short_name { get; set; }
        public long bcontract_fintool { get; set; }
    }

    public class ClassificationCodesClassificator
    {
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
        public string ForUseIn { get; set; }
    }

    public class ClassificationCodesGroup
    {
        public long Id { get; set; }
        public string ShortNameRus { get; set; }
        public string FullNameRus { get; set; }
        public List<ClassificationCodesClassificator> Classificators { get; set; }
    }

    public class ClassificationCodesResponse
    {
        public List<ClassificationCodesGroup> Groups { get; set; }
    }

    public class ClassificationFields : IFields
    {
        public string fintooltype { get; set; }
        public string securitytype { get; set; }
        public string securitykind { get; set; }
        public string fullname_rus { get; set; }
        public int? count { get; set; }
    }

    public class CountryClassificationFields : IFields
    {
        public long? country_id { get; set; }
        public long? id_code { get; set; }
    }

    public class CurrenciesWithKkvFields : IFields
    {
        public string status { get; set; }
        public DateTime? beg_date { get; set; }
        public string name_rus { get; set; }
        public string full_name_rus { get; set; }
        public int? iso_number { get; set; }
        public int? counter { get; set; }
        public long id { get; set; }
        public long? fintoolid { get; set; }
        public string name_eng { get; set; }
        public string full_name_eng { get; set; }
        public short? not_okv { get; set; }
        public DateTime? end_date { get; set; }
        public string code { get; set; }
        public long? countryid { get; set; }
    }

    public class EmitentsCacheFields : IFields
    {
        public string country { get; set; }
        public string fullname_rus { get; set; }
        public string code { get; set; }
        public string okpo { get; set; }
        public string ogrn { get; set; }
        public string inn { get; set; }
        public long? fininstid { get; set; }
        public string sector { get; set; }
        public short? country_oksm { get; set; }
        public string country_name_rus { get; set; }
        public string country_name_eng { get; set; }
        public string region_name { get; set; }
        public string lei_code { get; set; }
        public string swift { get; set; }
        public string company_type_short_name { get; set; }
    }

    public class EnumValuesFields : IFields
    {
        public long? id { get; set; }
        public string val { get; set; }
        public string fullname_rus { get; set; }
    }

    public class EnumsFields : IFields
    {
        public string field_name { get; set; }
        public string dictionary_name { get; set; }
    }

    public class ExchangeTreeFields : IFields
    {
        public int id { get; set; }
        public int? sort_order { get; set; }
        public int id_parent { get; set; }
        public string fullname_rus { get; set; }
    }

    public class FieldsFields : IFields
    {
        public long? id { get; set; }
        public string name { get; set; }
        public string full_name_rus { get; set; }
        public string comment_rus { get; set; }
        public int? id_fields_group { get; set; }
        public string fields_group_name { get; set; }
        public string comment_eng { get; set; }
        public string full_name_eng { get; set; }
    }

    public class FintoolConvertationFields : IFields
    {
        public DateTime? beg_conv_date { get; set; }
        public long? id_fintool_alter { get; set; }
        public long? fintoolid { get; set; }
    }

    public class FintoolListingFields : IFields
    {
        public string boardid { get; set; }
        public long? fintoolid { get; set; }
        public decimal? volume_90 { get; set; }
        public int? numtrades_90 { get; set; }
        public int? listing_level { get; set; }
        public long? id_iss { get; set; }
        public int id_exchange_tree { get; set; }
        public bool? if_main { get; set; }
    }

    public class FintoolsMetadataV2Fields : IFields
    {
        public string regcode { get; set; }
        public string regcode_norm { get; set; }
        public string issuerinn { get; set; }
        public string borrowerinn { get; set; }
        public string regcode_nrd { get; set; }
        public string borrowerokpo { get; set; }
        public string issuerokpo { get; set; }
        public string yield_agg { get; set; }
        public string facialacc_nrd { get; set; }
        public string issuenumber { get; set; }
    }

    public class GroupedFieldDescription
    {
        public string description_rus { get; set; }
        public string field_group { get; set; }
        public string codename { get; set; }
        public string description_eng { get; set; }
        public string field_subgroup { get; set; }
    }

    public class GroupedFieldDescription<T> : GroupedFieldDescription
    {
    }

    public class HolidaysFields : IFields
    {
        public DateTime? event_date { get; set; }
        public string fullname_rus { get; set; }
    }

    public interface IFXFintoolRefDataFields
    {
    }

    public class InstrumentsFields : IFields
    {
        public string name { get; set; }
        public long id { get; set; }
        public string isin { get; set; }
        public long? Id_iss { get; set; }
        public string seccode { get; set; }
        public string board { get; set; }
        public string shortname_rus { get; set; }
        public long? lotsize { get; set; }
        public string tool_name { get; set; }
        public bool is_main { get; set; }
        public string trade_site { get; set; }
        public static readonly string Expression = "Instruments";
        public static readonly string[] List = typeof(InstrumentsFields).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name).ToArray();
        public string cfi_name { get; set; }
        public string reg_code { get; set; }
        public string nrd_code { get; set; }
        public long? fintoolId { get; set; }
        public int? exch { get; set; }
        public string visible { get; set; }
    }

    public class IssueAndMarketInfoField
    {
        public decimal? summarketval { get; set; }
        public decimal? sumissueval { get; set; }
        public decimal? facevalue { get; set; }
        public decimal? facevalue_nrd { get; set; }
        public decimal? summarketvol { get; set; }
        public decimal? summarketvol_nrd { get; set; }
        public decimal? sumissuevol { get; set; }
        public decimal? sumissuevol_nrd { get; set; }
    }

    public class ListOrgRolesFields : IFields
    {
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public string shortname_eng { get; set; }
        public string fullname_eng { get; set; }
        public int? sort_order { get; set; }
        public int bond { get; set; }
        public int shar { get; set; }
        public int depo { get; set; }
        public int fund { get; set; }
        public long id { get; set; }
        public string code { get; set; }
    }

    public class LiterListFields : IFields
    {
        public string shortname_rus { get; set; }
        public int? id { get; set; }
        public int? id_litertype { get; set; }
        public string litera { get; set; }
        public string act_code { get; set; }
    }

    public class MoneyFlowResponse
    {
        public decimal? MoneyFlow { get; set; }
        public string Error { get; set; }
    }

    public class OrganizersByFininstIdFields : OrganizersFields
    {
        public string fintooltype { get; set; }
        public string status { get; set; }
        public DateTime? begdistdate { get; set; }
    }

    public class OrganizersFields : IFields
    {
        public long? fininstid { get; set; }
        public string note { get; set; }
        public long? fintoolid { get; set; }
        public long? id_org_role { get; set; }
    }

    public class ProfParticipantsFields : IFields
    {
        public long? companyid { get; set; }
        public long? fininstid { get; set; }
        public DateTime? sampletime { get; set; }
        public int? typecompanyid { get; set; }
        public string license { get; set; }
    }

    public class ResidualFaceValueResponse
    {
        public string Error { get; set; }
        public decimal? FaceValue { get; set; }
    }

    public class SecuritiesFields : IFields
    {
        public long? fintoolid { get; set; }
    }

    public class SelectFintoolCacheFields : IFields
    {
    }

    public class ShareDividendFields : IFields
    {
        public long? fintoolid { get; set; }
        public bool is_main { get; set; }
        public DateTime? period_date { get; set; }
        public DateTime? registry_cutoff_date { get; set; }
        public DateTime? last_purchasing_date { get; set; }
    }

    public class TypeTreeFields : IFields
    {
        public int? sort_order { get; set; }
        public string iss_mask { get; set; }
        public long id { get; set; }
        public string fullname_rus { get; set; }
        public int id_parent { get; set; }
    }
}
