namespace RennoTra.Models
{
    /// <summary>
    /// Значения по умолчанию для истории котировок фонда денежного рынка.
    /// </summary>
    public static class FondMarketRatesDefaults
    {
        /// <summary>
        /// Управляющая компания по умолчанию.
        /// </summary>
        public const string DefaultKO = "НКЦ";

        /// <summary>
        /// Глубина расчета по умолчанию.
        /// </summary>
        public const int DefaultDepth = 90;
    }
}
