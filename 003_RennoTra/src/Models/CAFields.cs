using Efir.DataHub.Models.Models.CorporateAction;
using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Поле корпоративных действий с его группой, типом и списком допустимых значений.
    /// </summary>
    public class CAFields : BaseGroupedColumns
    {
        public string GroupNameRus { get; set; }

        public string GroupNameEng { get; set; }

        public string FieldType { get; set; }

        public string FieldUsage { get; set; }

        public IEnumerable<ActionFieldValue> Values { get; set; }
    }
}
