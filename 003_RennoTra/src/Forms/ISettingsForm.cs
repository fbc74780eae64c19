using RennoTra.Models;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма визуальной работы с данными настроек.
    /// </summary>
    /// <typeparam name="T">Тип настроек</typeparam>
    public interface ISettingsForm<T> : IForm where T : BaseAppSettings
    {
        /// <summary>
        /// Вызов формы визуальной работы с настройками.
        /// </summary>
        /// <param name="path">Путь из которого формируются настройки</param>
        /// <returns>Сформированные настройки</returns>
        T EditSettings(string path);
    }
}
