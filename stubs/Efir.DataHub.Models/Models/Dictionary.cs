// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Dictionary
{
    public class CategoryValue
    {
        public bool is_main { get; set; }
        public int id_type_category { get; set; }
        public int id_category { get; set; }
    }

    public class CommodityCodeFields : IFields
    {
        public string UserCode { get; set; }
        public string EfirCode { get; set; }
        public int PercentRiskType { get; set; }
        public bool HasFondRisk { get; set; }
        public bool HasCommodityRisk { get; set; }
        public string FintoolType { get; set; }
        public string FinToolShortNameRus { get; set; }
        public string NominalCurrency { get; set; }
        public string FinToolShortNameEng { get; set; }
    }

    public class CountriesFields : IFields
    {
        public string shortname_rus { get; set; }
        public long? country_id { get; set; }
        public long? code_rus { get; set; }
        public string code_eng { get; set; }
        public string code2_eng { get; set; }
        public long? gov_fininst_id { get; set; }
        public string currency_code { get; set; }
    }

    public class EmitentCategoryFields : IFields
    {
        public int id_type_category { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public int id { get; set; }
    }

    public class EmitentCategoryValueFields : IFields
    {
        public long fininstid { get; set; }
        public string inn { get; set; }
        public string ogrn { get; set; }
        public List<CategoryValue> categories { get; set; }
    }

    public class EmitentTypeCategoryFields : IFields
    {
        public int id { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
    }

    public class FintoolCategoryFields : IFields
    {
        public int id_type_category { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public int id { get; set; }
    }

    public class FintoolCategoryValueFields : IFields
    {
        public string isincode { get; set; }
        public string nrdcode { get; set; }
        public string regcode { get; set; }
        public List<CategoryValue> categories { get; set; }
        public long fintoolid { get; set; }
    }

    public class FintoolTypeCategoryFields : IFields
    {
        public int id { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
    }
}
