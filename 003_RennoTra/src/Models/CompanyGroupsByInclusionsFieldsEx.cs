/*
 * Group-membership row that adds the head company's fininstid and INN to the fields inherited from
 * UniversalCompanyGroupsMembersFieldsEx.
 */
using System.ComponentModel;

namespace RennoTra.Models
{    
    public class CompanyGroupsByInclusionsFieldsEx : UniversalCompanyGroupsMembersFieldsEx
    {        
        [Description("Идентификатор головной компании в БД Интерфакс")]
        public long? head_fininstid { get; set; }
        [Description("ИНН головной компании")]
        public string head_inn { get; set; }
    }
}
