namespace RennoTra.Models
{
    /// <summary>
    /// Настройки выбранных полей вместе с видом заголовков.
    /// </summary>
    public interface IFullHeader : IFieldsSettings, IDefaultHeaderSettings
    {
    }
}
