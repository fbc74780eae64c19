namespace RennoTra.Models
{
    /// <summary>
    /// Варианты вывода полей Бондориум
    /// </summary>
    public enum BondYieldsMode
    {
        /// <summary>
        /// Все дефолтные поля
        /// </summary>
        All,

        /// <summary>
        /// Все дефолтные поля кроме consolidated_
        /// </summary>
        Maturity,

        /// <summary>
        /// Только consolidated_ без некоторых идентификаторов
        /// </summary>
        Offer,

        /// <summary>
        /// Только consolidated_
        /// </summary>
        Consolidated,

        Calculated = All,
        Mixed = Consolidated,
    }
}
