using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Настройки выбранных полей вместе с видом заголовков.
    /// </summary>
    [Description("Поля")]
    public interface IFullHeader : IFieldsSettings, IDefaultHeaderSettings
    {
    }
}
