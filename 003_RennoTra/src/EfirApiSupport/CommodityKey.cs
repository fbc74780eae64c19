namespace RennoTra.ElrolorApiSupport
{
    /// <summary>
    /// Ключ сырьевого инструмента
    /// </summary>
    internal class CommodityKey
    {
        /// <summary>
        /// Код
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Название эмитента
        /// </summary>
        public string CompanyName { get; set; }

        /// <summary>
        /// Банк
        /// </summary>
        public string Bank { get; set; }
    }
}
