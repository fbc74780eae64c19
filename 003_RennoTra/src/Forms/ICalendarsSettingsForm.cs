using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек календаря событий по облигациям и акциям.
    /// </summary>
    public interface ICalendarsSettingsForm : INonModalForm<CalendarsSettings>
    {
    }
}
