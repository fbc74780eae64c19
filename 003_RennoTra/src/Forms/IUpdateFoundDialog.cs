using static RennoTra.Models.UpdatesSettings;
using System;

namespace RennoTra.Forms
{
    /// <summary>
    /// Форма диалогового окна, отображаемого при поиске обновления.
    /// </summary>
    public interface IUpdateFoundDialog : IForm
    {
        /// <summary>
        /// Диалоговое окно вызвано из надстройки Excel Add-In
        /// </summary>
        bool ForAddin { get; set; }

        /// <summary>
        /// Ссылка на историю обновлений
        /// </summary>
        string ChangeHistoryUrl { get; set; }

        /// <summary>
        /// Запросить у пользователя вариант действия (загрузить, пропустить)
        /// </summary>
        /// <param name="updateSettings">Настройки обновлений</param>
        /// <param name="downloadedVersion">Версия скачанного файла</param>
        /// <param name="localVersion">Локальная версия</param>
        /// <param name="previousLatestVersion">Предыдущая версия</param>
        /// <param name="excelHwnd">Идентификатор контекста окна Excel</param>
        /// <returns>Пользовательский выбор</returns>
        UpdateChoice AskDownloadUpdate(UpdateSettings updateSettings, Version downloadedVersion,
            Version localVersion, Version previousLatestVersion, int excelHwnd);
    }

    /// <summary>
    /// Диалог обновления надстройки: варианты выбора пользователя.
    /// </summary>
    public enum UpdateChoice
    {
        /// <summary>Отмена</summary>
        Cancel,
        /// <summary>Отмена (диалог закрыт без выбора)</summary>
        None = Cancel,
        /// <summary>Загрузить обновление</summary>
        Update,
        /// <summary>Загрузить обновление (ответ "Да")</summary>
        Yes = Update,
        /// <summary>Пропустить обновление</summary>
        Skip
    }
}
