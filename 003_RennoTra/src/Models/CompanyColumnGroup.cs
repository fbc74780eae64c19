using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Группа полей справочных данных по организациям (читается из ресурсов).
    /// </summary>
    public class CompanyColumnGroup : BaseColumns
    {
        public List<CompanyColumn> Columns { get; set; } = new List<CompanyColumn>();
    }
}
