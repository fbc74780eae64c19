namespace RennoTra.Models
{
    /// <summary>
    /// Тип Категории базового актива
    /// </summary>
    public enum BaseAssetCategory
    {
        /// <summary>
        /// Нет Категории
        /// </summary>
        None,

        /// <summary>
        /// Срочный инструмент
        /// </summary>
        futures,

        /// <summary>
        /// Не срочный инструмент
        /// </summary>
        non_futures,

        ALL = None,
        All = None,
        FUTURES = futures,
        SHARES = non_futures,
    }
}
