using System;
using System.ComponentModel;

namespace BridaZo.Common.Enums
{
    /// <summary>
    /// Типы опорных точек для позиционирования выплат по облигациям
    /// </summary>
    /// <remarks>
    /// Вычисляемые, так же, как и маловероятные типа Sell убраны из перечня выплат
    /// </remarks>
    [Flags]
    public enum ReferencePointType
    {
        /// <summary>
        /// Flags combine by bitwise OR. Example: Mty|Offer = 5. None means no point is selected.
        /// </summary>
        None = 0,

        /// <summary>
        /// Погашение
        /// </summary>
        [Description("Погашение (maturity)")]
        Mty = 1 << 0,

        /// <summary>
        /// ИКО
        /// </summary>
        [Description("Отзывная оферта")]
        Call = 1 << 1,

        /// <summary>
        /// Оферта
        /// </summary>
        [Description("Оферта")]
        Offer = 1 << 2,

        /// <summary>
        /// Ставка (купон)
        /// </summary>
        [Description("Изменение ставки")]
        Rate = 1 << 3,

        /// <summary>
        /// Продажа (погашение при дефолте\дестабилизации)
        /// </summary>
        [Description("Продажа")]
        Sell = 1 << 4
    }
}
