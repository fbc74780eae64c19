using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек надстройки (файл appsettings).
    /// </summary>
    public interface IAppSettingsForm : ISettingsForm<AddinSettings>
    {
    }
}
