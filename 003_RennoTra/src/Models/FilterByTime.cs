using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Вариант локального фильтра по периодам времени
    /// </summary>
    public enum FilterByTime
    {
        /// <summary>
        /// без локального фильтра по времени.
        /// </summary>
        [Description("Без фильтрации")]
        None,

        /// <summary>
        /// исключить пред-торговый период МБ.
        /// </summary>
        [Description("Предторговый период МБ")]
        PreTrade,

        /// <summary>
        /// исключить пред- и пост-торговые периоды МБ.
        /// </summary>
        [Description("Пред- и пост-торговые периоды МБ")]
        PreAndPostTrade,

        [Description("Без фильтрации")]
        EachInstrument = None,
    }
}
