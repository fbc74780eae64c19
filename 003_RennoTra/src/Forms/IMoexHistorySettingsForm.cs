using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек истории торгов Московской биржи.
    /// </summary>
    public interface IMoexHistorySettingsForm : INonModalForm<MoexHistorySettings>
    {
    }
}
