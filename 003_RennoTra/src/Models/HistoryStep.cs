using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Шаг истории
    /// </summary>
    public enum HistoryStep
    {
        /// <summary>
        /// 1 день
        /// </summary>
        [Description("1 день")]
        Step_1D = 1440,

        /// <summary>
        /// 1 час
        /// </summary>
        [Description("1 час")]
        Step_1H = 60,

        /// <summary>
        /// 30 минут
        /// </summary>
        [Description("30 минут")]
        Step_30MIN = 30,

        /// <summary>
        /// 5 минут
        /// </summary>
        [Description("5 минут")]
        Step_5MIN = 5,

        /// <summary>
        /// 1 минута
        /// </summary>
        [Description("1 минута")]
        Step_1MIN = 1
    }
}
