using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Классификационные коды
    /// </summary>
    public class ClassificationCodesSettings : BaseSettings
    {
        /// <summary>
        /// Вид типизации
        /// </summary>
        [Description("Вид типизации")]
        public ClassificationKind ClassificationKind { get; set; }

        /// <summary>
        /// Тип классификатора
        /// </summary>
        [Description("Тип классификатора")]
        public ClassificationType? ClassificationType { get; set; }

        /// <summary>
        /// Вывести только группы
        /// </summary>
        [Description("Вывести только группы")]
        public bool GroupsOnly { get; set; }
    }
}
