namespace CalriLin.DataProvider
{
    /// <summary>
    /// Inputs to the instrument classification; null members simply fail their matching conditions.
    /// </summary>
    public class InstrumentParams
    {
        /// <summary>
        /// Type name as sent by the service, compared as exact text.
        /// </summary>
        public string FintoolType { get; set; }
        /// <summary>
        /// Является ли эмитент МФО
        /// </summary>
        public bool? IsIfo { get; set; }
        /// <summary>
        /// Типа ипотеки
        /// </summary>
        public string Securitization { get; set; }
        /// <summary>
        /// Сектор эмитента по СНС 2008
        /// </summary>
        public Sna2008? Sna2008 { get; set; }
        /// <summary>
        /// Является ли эмитент ФГУП
        /// </summary>
        public bool? IsFgup { get; set; }
        /// <summary>
        /// Тип долговой ценной бумаги
        /// </summary>
        public string SecurityType { get; set; }
        /// <summary>
        /// Страна эмитента
        /// </summary>
        public string CountryCode { get; set; }
        /// <summary>
        /// Эмитент - субъект федерации
        /// </summary>
        public bool? IsRegion { get; set; }
        /// <summary>
        /// Сектор заемщика
        /// </summary>
        public string BorrowerSector { get; set; }
        /// <summary>
        /// Валюта
        /// </summary>
        public string FaceFtName { get; set; }
    }
}
