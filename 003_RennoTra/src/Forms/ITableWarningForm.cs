namespace RennoTra.Forms
{
    /// <summary>
    /// Диалоговое окно выбора действия при выводе данных на лист.
    /// </summary>
    public interface ITableWarningForm : IForm
    {
        /// <summary>
        /// Выбор действия
        /// </summary>
        /// <returns></returns>
        TableAction SelectAction();
    }

    /// <summary>
    /// Возмлжные действия с листом при выводе небольшого объема данных
    /// </summary>
    public enum TableAction
    {
        /// <summary>По умолчанию</summary>
        Default = 0,
        /// <summary>Отмена</summary>
        Cancel = 1,
        /// <summary>Перезаписать</summary>
        Overwrite = 2,
        /// <summary>Вывести на новый лист</summary>
        NewSheet = 3,
        /// <summary>Не задано: действие определяется при запуске команды</summary>
        None = Default,
        /// <summary>Ничего не делать (отмена)</summary>
        DoNothing = Cancel,
        /// <summary>Очистить таблицу и вставить данные</summary>
        ClearAndInsert = Overwrite,
        /// <summary>Добавить новый лист перед выводом</summary>
        AddNewSheet = NewSheet,
        /// <summary>Очистить таблицу</summary>
        Clear = 4,
        /// <summary>Очистить таблицу и расширить её под данные</summary>
        ClearAndExpand = 5,
        /// <summary>Всегда выводить на свежий лист (справочники полей)</summary>
        ReplaceSheet = 6,
        /// <summary>Создать новый лист до сохранения настроек</summary>
        MakeNewWorksheet = 7,
        /// <summary>Обновление существующей таблицы</summary>
        Refresh = 8
    }
}
