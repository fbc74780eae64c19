using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма настроек справочника полей РСБУ.
    /// </summary>
    public interface IRsbuFieldsSettingsForm : IModalForm<RsbuFieldsSettings>
    {
    }
}
