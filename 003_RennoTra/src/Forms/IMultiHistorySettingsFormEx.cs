using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек мультиистории торгов.
    /// </summary>
    public interface IMultiHistorySettingsFormEx : INonModalForm<MultiHistorySettings>
    {
    }
}
