namespace RennoTra.Models
{
    /// <summary>
    /// Типы календарей
    /// </summary>
    public enum CalendarType
    {
        /// <summary>
        /// График погашения
        /// </summary>
        Bond,

        /// <summary>
        /// Выплата дивидендов
        /// </summary>
        Share,

        /// <summary>
        /// График выплат по структурным продуктам
        /// </summary>
        CashFlow
    }

}
