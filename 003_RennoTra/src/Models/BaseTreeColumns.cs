using Newtonsoft.Json;
using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Колонка в дереве колонок: листья - поля данных, узлы - группы. Ссылка на родителя не
    /// сохраняется в JSON, чтобы не зациклить его.
    /// </summary>
    public class BaseTreeColumns : BaseGroupedColumns
    {
        [JsonIgnore]
        public BaseTreeColumns Parent { get; set; }

        public List<BaseTreeColumns> Children { get; set; } = new List<BaseTreeColumns>();

        public bool IsLeaf { get; set; }

        /// <summary>
        /// Полный код родительского узла, а без него - код группы; null для корня.
        /// </summary>
        public string GetParentId() => Parent?.GetFullCode() ?? GroupCode;
    }
}
