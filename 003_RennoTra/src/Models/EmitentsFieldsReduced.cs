/*
 * Flat issuer record holding Russian and English names, registration and classifier codes such as
 * inn, ogrn, okpo, kpp, okved and okato, addresses and contacts, country and region data, capital
 * and market figures, and many status flags, all named in snake_case. It inherits PagingBase and
 * implements IFields, and fininstid carries the [Key] attribute. EmitentsCacheFieldsEx builds on
 * it to turn an issuer into a cache item.
 */
using Efir.DataHub.Models.Models;
using System;
using System.ComponentModel.DataAnnotations;

namespace RennoTra.Models
{
    public class EmitentsFieldsReduced : PagingBase, IFields
    {
        /// <summary>
        /// fininstid is nullable even though it is the key; EmitentsCacheFieldsEx reads a null here
        /// as id 0.
        /// </summary>
        [Key]
        public long? fininstid { get; set; }
        public string shortname_rus { get; set; }
        public string shortname_eng { get; set; }
        public string inn { get; set; }
        public string okpo { get; set; }
        public string ogrn { get; set; }
        public string code { get; set; }
        /// <summary>
        /// The *_matching fields are nullable shorts, so a missing value stays distinct from 0.
        /// </summary>
        public short? fcsm_code_matching { get; set; }
        public short? inn_matching { get; set; }
        public short? kpp_matching { get; set; }
        public short? okpo_matching { get; set; }
        public short? okved_matching { get; set; }
        public short? reg_code_matching { get; set; }
        public string sector { get; set; }
        public string legal_address { get; set; }
        public string phone { get; set; }
        public string www { get; set; }
        /// <summary>
        /// Every date property is DateTime?, so unknown dates stay null instead of
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? update_date { get; set; }
        public string fullname_rus_nrd { get; set; }
        public string fullname_eng_nrd { get; set; }
        public string shortname_rus_nrd { get; set; }
        public string shortname_eng_nrd { get; set; }
        public string company_type_short_name { get; set; }
        public string state_reg_num { get; set; }
        public DateTime? state_reg_date { get; set; }
        public string state_reg_name { get; set; }
        public DateTime? egrul_date { get; set; }
        public string egrul_organ_name { get; set; }
        public string country { get; set; }
        public string lei_code { get; set; }
        public string bik { get; set; }
        public string fax { get; set; }
        public string e_mail { get; set; }
        /// <summary>
        /// credit_cmp and is_bank_4_non_resident are strings, not the short flags used below, so
        /// they are not compared with 0 or 1 the way is_finorg is.
        /// </summary>
        public string credit_cmp { get; set; }
        public string is_bank_4_non_resident { get; set; }
        public string swift { get; set; }
        public short? country_oksm { get; set; }
        public string country_name_rus { get; set; }
        public string country_name_eng { get; set; }
        public string region_inn { get; set; }
        public string region_soato { get; set; }
        public string region_name { get; set; }
        public string fullname_rus { get; set; }
        public long? sparkid { get; set; }
        public string br_fcsm_reg_code { get; set; }
        public string reg_num_br { get; set; }
        /// <summary>
        /// capital and mcap are nullable decimals; capital_unit holds the unit of capital as free
        /// text.
        /// </summary>
        public decimal? capital { get; set; }
        public string capital_unit { get; set; }
        public string okved { get; set; }
        public string oecd_lvl { get; set; }
        public string oktmo { get; set; }
        public string okato { get; set; }
        public string post_address { get; set; }
        public string okopf { get; set; }
        public string okogu { get; set; }
        /// <summary>
        /// The flags from have_rating to is_cis_reg, plus is_monopoly, is_strategic and isregion,
        /// are nullable shorts; for is_finorg, EmitentsCacheFieldsEx treats null as unknown, 1 as
        /// financial and any other value as non-financial.
        /// </summary>
        public short? have_rating { get; set; }
        public short? have_risk { get; set; }
        public short? is_finorg { get; set; }
        public short? is_control_by_finorg { get; set; }
        public short? is_gov_or_cb { get; set; }
        public short? on_behalf_of_state { get; set; }
        public short? is_subjectrf { get; set; }
        public short? is_cis_reg { get; set; }
        public string issuer_nrd { get; set; }
        public string tin { get; set; }
        public string kpp { get; set; }
        public string state_reg_number { get; set; }
        public long? market_id_nrd { get; set; }
        public string market_name_rus_nrd { get; set; }
        public string market_name_eng_nrd { get; set; }
        public string sp_rx_entity_id { get; set; }
        public string sp_shortname { get; set; }
        public string mds_shortname { get; set; }
        public string mds_org_id { get; set; }
        public string fch_id { get; set; }
        public string fch_shortname { get; set; }
        public short? is_monopoly { get; set; }
        public short? is_strategic { get; set; }
        public string ifo_list { get; set; }
        public short? isregion { get; set; }
        public string sic { get; set; }
        public string sector4212u { get; set; }
        public string sna2008 { get; set; }
        public string reg_code { get; set; }
        public DateTime? reg_date { get; set; }
        public string reg_org { get; set; }
        public string note { get; set; }
        public decimal? mcap { get; set; }
        public string bank_class { get; set; }
        /// <summary>
        /// moex_growthsector, moex_iir and msp_support are non-nullable bools, so they default to
        /// false and, unlike the short flags, cannot express an unknown value.
        /// </summary>
        public bool moex_growthsector { get; set; }
        public bool moex_iir { get; set; }
        public string moex_code { get; set; }
        public string msp_type { get; set; }
        public string license_number { get; set; }
        /// <summary>
        /// id_type_license is a non-nullable int and defaults to 0 when never set.
        /// </summary>
        public int id_type_license { get; set; }
        public bool msp_support { get; set; }
        public string okfs_id { get; set; }
        public string okfs_name { get; set; }
    }
}
