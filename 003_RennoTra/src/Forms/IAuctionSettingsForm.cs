using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек первичных размещений облигаций.
    /// </summary>
    public interface IAuctionSettingsForm : INonModalForm<AuctionSettings>
    {
    }
}
