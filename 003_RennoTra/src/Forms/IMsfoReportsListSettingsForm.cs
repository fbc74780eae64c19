using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек списка отчетов МСФО.
    /// </summary>
    public interface IMsfoReportsListSettingsForm : INonModalForm<MsfoReportsListSettings>
    {
    }
}
