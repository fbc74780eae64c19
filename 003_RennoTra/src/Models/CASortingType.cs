using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Поля сортировки событий
    /// </summary>
    public enum CASortingType
    {
        /// <summary>
        /// Оставить как есть
        /// </summary>
        [Description("")]
        None = -1,

        /// <summary>
        /// Сортировка по дате
        /// </summary>
        [Description("Дата")]
        Date = 0,

        /// <summary>
        /// Сортировка по виду события
        /// </summary>
        [Description("Вид КД")]
        CAType = 1,

        /// <summary>
        /// Сортировка по организациям
        /// </summary>
        [Description("Организация")]
        Organization = 2,

        /// <summary>
        /// Сортировка по идентификатору события
        /// </summary>
        [Description("Идентификатор КД")]
        ActId = 3
    }
}
