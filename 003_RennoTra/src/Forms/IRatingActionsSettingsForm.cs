using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек рейтинговых действий.
    /// </summary>
    public interface IRatingActionsSettingsForm : INonModalForm<RatingActionsSettings>
    {
    }
}
