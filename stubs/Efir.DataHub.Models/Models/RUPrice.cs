// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.RUPrice
{
    public class HistoryColumnGroupsFields : IFields
    {
        public string codename { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public int? sort_order { get; set; }
        public int id { get; set; }
    }

    public class HistoryColumnsFields : IFields
    {
        public int id { get; set; }
        public int id_group { get; set; }
        public string codename { get; set; }
        public string shortname_rus { get; set; }
        public string fullname_rus { get; set; }
        public string shortname_nrd { get; set; }
        public int sort_order { get; set; }
        public string shortname_eng { get; set; }
        public string fullname_eng { get; set; }
        public string field_remark { get; set; }
    }

    public class HistoryFields : IFields
    {
        public long? fintoolid { get; set; }
        public DateTime? calcdate { get; set; }
    }

    public enum RuPriceHistoryMethodVersion
    {
        last,
        GcHistoryProc,
        Default,
        V0,
    }

    public class SecuritiesFields : IFields
    {
        public long? id_iss { get; set; }
        public int? counter { get; set; }
        public string shortname_rus { get; set; }
        public string isin { get; set; }
        public string nrd_code { get; set; }
        public string regcode { get; set; }
        public long? fintoolid { get; set; }
        public int? version { get; set; }
    }
}
