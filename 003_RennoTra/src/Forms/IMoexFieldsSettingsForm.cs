using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Модальная форма выбора рынка Московской биржи для справочника полей.
    /// </summary>
    public interface IMoexFieldsSettingsForm : IModalForm<MoexFieldsSettings>
    {
    }
}
