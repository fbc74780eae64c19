using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Вывод'
    /// </summary>
    [Description("Вывод")]
    public interface IOutput : ICommandSettings
    {
        /// <summary>
        /// Адрес левого верхнего угла таблицы.
        /// </summary>
        [Description("Адрес левого верхнего угла таблицы")]
        string FirstCellAddress { get; set; }

        /// <summary>
        /// Новый лист.
        /// </summary>
        [Description("Выводить результаты на новый лист")]
        bool? NewSheet { get; set; }
    }
}
