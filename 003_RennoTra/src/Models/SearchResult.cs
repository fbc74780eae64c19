using Efir.DataHub.Models.Models;

namespace RennoTra.Models
{
    /// <summary>
    /// Результат поиска
    /// </summary>
    public class SearchResult : IFields
    {
        /// <summary>
        /// Тип записи (правило или функция)
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Имя функции\правила
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Тип возвращаемого значения
        /// </summary>
        public string ReturnType { get; set; }

        /// <summary>
        /// Описание задачи
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Имя параметра
        /// </summary>
        public string Parameter { get; set; }

        /// <summary>
        /// Тип параметра
        /// </summary>
        public string ParamType { get; set; }

        /// <summary>
        /// Является ли параметр обязательным
        /// </summary>
        public string Required { get; set; }

        /// <summary>
        /// Значение по умолчанию
        /// </summary>
        public string DefaultValue { get; set; }

        /// <summary>
        /// Описание параметра
        /// </summary>
        public string ParamDescr { get; set; }
    }
}
