using System.Drawing;

namespace RennoTra.Models
{
    /// <summary>
    /// Кастомный стиль вывода узла
    /// </summary>
    public interface ITreeNodeStyle
    {
        /// <summary>
        /// Возвращает цвет стиля
        /// или null, если стиль не требуется.
        /// </summary>
        Color? GetForeColor();
    }
}
