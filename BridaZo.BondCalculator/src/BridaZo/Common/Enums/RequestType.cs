using System.ComponentModel;

namespace BridaZo.Common.Enums
{
    /// <summary>
    /// Типы запрашиваемых расчетных дат для выплат
    /// </summary>
    [Description("Тип требуемого для расчета события")]
    public enum RequestType
    {
        /// <summary>
        /// Все выплаты соответствующего типа
        /// </summary>
        [Description("Все события указанного типа")]
        All,

        /// <summary>
        /// Ближайшее событие
        /// </summary>
        [Description("Ближайшее событие среди указанных типов событий")]
        Nearest,

        /// <summary>
        /// Самое дальнее событие
        /// </summary>
        [Description("Самое дальнее событие среди указанных типов событий")]
        Farthest,

        /// <summary>
        /// Прогнозируемое событие
        /// </summary>
        [Description("Прогноз события")]
        Estimated,

        /// <summary>
        /// Ближайшая оферта (бессрочные облигации)
        /// </summary>
        [Description("Ближайшее событие среди указанных типов событий")]
        Offer = Nearest,

        /// <summary>
        /// Прогнозируемый колл-опцион (бессрочные облигации без оферты)
        /// </summary>
        [Description("Прогноз события")]
        Call = Estimated
    }
}
