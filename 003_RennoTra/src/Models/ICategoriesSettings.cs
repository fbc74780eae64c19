using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки команды 'Категории'
    /// </summary>
    [Description("Категории")]
    public interface ICategoriesSettings : ICommandSettings
    {
        /// <summary>Идентификаторы категорий</summary>
        [Description("Идентификаторы категорий")]
        ValueAddress<string[]> CategoriesValueAddress { get; set; }
    }
}
