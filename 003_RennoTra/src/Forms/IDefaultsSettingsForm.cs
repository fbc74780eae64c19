using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек дефолтов по облигациям.
    /// </summary>
    public interface IDefaultsSettingsForm : INonModalForm<DefaultsSettings>
    {
    }
}
