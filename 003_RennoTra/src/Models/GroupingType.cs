using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип группировки расписаний
    /// </summary>
    public enum GroupingType
    {
        /// <summary>
        /// Каждый инструмент
        /// </summary>
        [Description("По инструменту")]
        ByInstrument = 0,

        /// <summary>
        /// Одно время (общее)
        /// </summary>
        [Description("По времени")]
        ByFieldOrTime = 1,

        [Description("По инструменту")]
        Isin = ByInstrument,
        [Description("По инструменту")]
        VerticalParallel = ByInstrument,
        [Description("По времени")]
        Day = ByFieldOrTime,
        [Description("По времени")]
        HorizontalParallel = ByFieldOrTime,
    }

}
