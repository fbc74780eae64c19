using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Группировка новых настроек заголовка, по умолчанию и при запуске команд.
    /// </summary>
    public interface IDefaultHeaderSettings
    {
        /// <summary>
        /// Добавлять комментарии в ячейки заголовков
        /// </summary>
        [Description("Выводить комментарии к заголовкам")]
        bool? WithTooltips { get; set; }

        /// <summary>
        /// Представление заголовков.
        /// </summary>
        [Description("Вид заголовков")]
        HeaderTypes? HeaderType { get; set; }

        /// <summary>
        /// Регистр в заголовках.
        /// </summary>
        [Description("Регистр заголовков")]
        HeaderCaseEnum? HeaderCase { get; set; }
    }
}
