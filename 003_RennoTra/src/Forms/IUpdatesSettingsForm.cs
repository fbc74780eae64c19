using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек обновлений надстройки и шаблонов.
    /// </summary>
    public interface IUpdatesSettingsForm : ISettingsForm<UpdatesSettings>
    {
    }
}
