namespace RennoTra.Models
{
    /// <summary>
    /// Тип периода через даты оферты
    /// </summary>
    public enum BondDateOffersType
    {
        /// <summary>
        ///  Период через даты оферты.
        /// </summary>
        Offer = 0,

        /// <summary>
        ///  Период фикси.
        /// </summary>
        Fix = 1,

        /// <summary>
        ///  Период с даты запроса оферт
        /// </summary>
        Begin = 2,

        /// <summary>
        ///  Период по дату окончания, определенную при запросе оферт
        /// </summary>
        End = 3,

        EndOfferDate = Offer,
        BeginOrder = Begin,
        EndOrder = End,
    }
}
