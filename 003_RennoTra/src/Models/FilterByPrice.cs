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
        ExcludeNullPricesInOneInstrument,

        [Description("Без фильтрации")]
        None = NoFilter,
        [Description("Без фильтрации")]
        TakeAll = NoFilter,
        [Description("Исключить периоды с нулевыми ценами у всех инструментов")]
        NotNull = ExcludeNullPricesInAllInstruments,
        [Description("Исключить периоды с нулевыми ценами у всех инструментов")]
        TakeOnlyWithPrice = ExcludeNullPricesInAllInstruments,
        [Description("Исключить периоды с нулевыми ценами хотя бы у одного инструмента")]
        TakeOnlyAllWithPrice = ExcludeNullPricesInOneInstrument,
        [Description("Исключить периоды с нулевыми ценами хотя бы у одного инструмента")]
        EachInstrument = ExcludeNullPricesInOneInstrument,
    }
}
