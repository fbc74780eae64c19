using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Настройка: добавлять комментарии в ячейки заголовков.
    /// </summary>
    public interface IWithTooltips
    {
        bool? WithTooltips { get; set; }
    }

    /// <summary>
    /// Настройка: представление заголовков.
    /// </summary>
    public interface IHeaderType
    {
        HeaderTypes? HeaderType { get; set; }
    }

    /// <summary>
    /// Настройка: регистр в заголовках.
    /// </summary>
    public interface IHeaderCase
    {
        HeaderCaseEnum? HeaderCase { get; set; }
    }
}
