using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Вариант локального фильтра по ценам при загрузке
    /// </summary>
    public enum FilterByPrice
    {
        /// <summary>
        /// без фильтра цен
        /// </summary>
        [Description("Без фильтрации")]
        NoFilter,

        /// <summary>
        /// исключить периоды с нулевыми ценами у ВСЕХ инструментов.
        /// </summary>
        [Description("Исключить периоды с нулевыми ценами у всех инструментов")]
        ExcludeNullPricesInAllInstruments,

        /// <summary>
        /// исключить периоды с нулевыми ценами хотя бы у ОДНОГО инструмента.
        /// </summary>
        [Description("Исключить периоды с нулевыми ценами хотя бы у одного инструмента")]
        ExcludeNullPricesInOneInstrument
    }
}
