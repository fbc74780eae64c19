using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Тип купонов
    /// </summary>
    public enum CouponType
    {
        /// <summary>
        /// Неизвестная
        /// </summary>
        Unknoun = 0,

        /// <summary>
        /// Дисконтная
        /// </summary>
        [Description("Дисконт")]
        Discount = 1,

        /// <summary>
        /// С ипотечным покрытием
        /// </summary>
        [Description("Ипотечный")]
        Mortgage = 2,

        /// <summary>
        /// Переменная
        /// </summary>
        [Description("Переменный")]
        Variable = 3,

        /// <summary>
        /// Плавающая
        /// </summary>
        [Description("Плавающий")]
        Floating = 4,

        /// <summary>
        /// Постоянная
        /// </summary>
        [Description("Постоянный")]
        Constant = 5,

        /// <summary>
        /// С фиксированным купонным доходом
        /// </summary>
        [Description("Фиксированный")]
        Fixed = 6,

        /// <summary>
        /// Другое
        /// </summary>
        [Description("Прочий")]
        Other = 7
    }
}
