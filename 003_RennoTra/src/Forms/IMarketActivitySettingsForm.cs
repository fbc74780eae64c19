using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек отчета о рыночной активности.
    /// </summary>
    public interface IMarketActivitySettingsForm : INonModalForm<MarketActivitySettings>
    {
    }
}
