using System.Collections.Generic;

namespace RennoTra.Models
{
    /// <summary>
    /// Инициализатор ListView с вкладкой Ресурсы. 
    /// </summary>
    public interface IValueTextInitializer : IControlInitializer
    {
        /// <summary>
        /// Записи для вывода
        /// </summary>
        IEnumerable<IComboRefItem> Items { get; }   

        /// <summary>
        /// Запись с абсолютным соответствием значению
        /// </summary>
        /// <param name="value"></param>
        IComboRefItem ItemByValue(string value);
    }
}
