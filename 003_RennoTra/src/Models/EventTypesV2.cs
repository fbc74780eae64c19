namespace RennoTra.Models
{
    /// <summary>
    /// Тип события.
    /// </summary>
    public enum EventTypesV2
    {
        /// <summary>
        /// Конвертация
        /// </summary>
        CONV = 0,

        /// <summary>
        /// Отзыв
        /// </summary>
        CALL = 1,

        /// <summary>
        /// Купонный период
        /// </summary>
        CPN = 2,

        /// <summary>
        /// Погашение
        /// </summary>
        MTY = 3,

        /// <summary>
        /// Выплата дивидендов
        /// </summary>
        DIV = 4,

        /// <summary>
        /// Дефолт
        /// </summary>
        DFLT = 5,
    }
}
