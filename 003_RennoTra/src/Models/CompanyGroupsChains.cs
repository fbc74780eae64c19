/*
 * One link of a company group chain. It extends CompanyGroupChainLinkBase with the requested
 * member company's INN, fininstid and short name, and with the group's id, short name and update
 * date. Every added field is a string or nullable, so a link can be built without group details.
 */
using Efir.DataHub.Models.Models.Emitent;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
    public class CompanyGroupsChains : CompanyGroupChainLinkBase
    {
        [Description("ИНН запрошенной компании")]
        public string member_inn { get; set; }
        [Description("ID запрошенной компании")]
        public long? member_fininstid { get; set; }
        [Description("Наименование запрошенной компании")]
        public string member_short_name { get; set; }
        [Description("Id группы")]
        public int? group_id { get; set; }

        [Description("Название группы")]
        public string group_shortname { get; set; }

        [Description("Дата обновления группы")]
        public DateTime? group_update_date { get; set; }
    }
}
