using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма настроек календаря выходных дней.
    /// </summary>
    public interface IHolidaySettingsForm : INonModalForm<HolidaysSettings>
    {
    }
}
