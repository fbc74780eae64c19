using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Площадки'
    /// </summary>
    [Description("Площадки")]
    public interface IBoardsTreeSettings : ICommandSettings
    {
        /// <summary>
        /// Список выбранных полей
        /// </summary>
        GenericAddressSettings Boards { get; set; }
    }
}
