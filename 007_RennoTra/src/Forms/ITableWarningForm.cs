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
        NewSheet = 3
    }
}
