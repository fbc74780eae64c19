using System.ComponentModel;

namespace RennoTra.Models
{
    /// <summary>
    /// Кривые доходности
    /// </summary>
    public enum CurveType
    {
        /// <summary>
        /// Кривая бескупонной доходности Мосбиржи (номинированные в рублях)
        /// </summary>
        [Description("MOEX.RUB.ZCYC")]
        MOEX_RUB_ZCYC = 0,

        /// <summary>
        /// Кривая бескупонной доходности кривой US-Treasury (долларовые US-Treasury)
        /// </summary>
        [Description("UST.USD.DYCR")]
        UST_USD_DYCR = 1
    }
}
