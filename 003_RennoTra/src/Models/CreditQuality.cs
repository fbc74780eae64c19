using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Уровни кредитного качества для справочника по агрегированным шкалам рейтингов компаний
    /// </summary>
    public enum CreditQuality
    {
        /// <summary>
        ///  Высокое кредитное качество
        /// </summary>
        [Description("1")]
        Level1 = 1,

        /// <summary>
        ///  Очень хорошее кредитное качество
        /// </summary>
        [Description("2")]
        Level2 = 2,

        /// <summary>
        ///  Хорошее кредитное качество
        /// </summary>
        [Description("3")]
        Level3 = 3,

        /// <summary>
        ///  Под наблюдением
        /// </summary>
        [Description("4")]
        Level4 = 4,

        /// <summary>
        ///  В процедуре банкротства
        /// </summary>
        [Description("5")]
        Level5 = 5,

        [Description("1")]
        Primary = Level1,
        [Description("1")]
        Investment = Level1,
        [Description("1")]
        withoutFunding = Level1,
    }
}
