namespace RennoTra.Models
{
    /// <summary>
    /// Варианты автоматической очистки листа до вывода таблицы
    /// </summary>
    public enum AutoClean 
    { 
        /// <summary>
        /// Очистка не требуется
        /// </summary>
        None, 

        /// <summary>
        /// Очистить текущую таблицу (по адресу)
        /// </summary>
        Table, 

        /// <summary>
        /// Очистить текущий лист, очищает две колонки слева
        /// </summary>
        UsedRange,

        /// <summary>
        /// Полная очистка
        /// </summary>
        Full,

        NoClear = None,
        Disabled = None,
        AroundCell = UsedRange,
        Worksheet = Full,
    }
}
