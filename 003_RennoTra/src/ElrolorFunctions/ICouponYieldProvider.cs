using System;

namespace RennoTra.ElrolorFunctions
{
    /// <summary>
    /// Класс получения купонной доходности
    /// </summary>
    public interface ICouponYieldProvider
    {
        /// <summary>
        /// Get coupon yield for given instrument
        /// </summary>
        /// <param name="isin">ISIN</param>
        /// <param name="calculationDate">calculation date</param>
        /// <param name="edition">Edition (Elrolor, Ru)</param>
        /// <returns>Coupon yield</returns>
        decimal? GetCouponYield(string isin, DateTime calculationDate, string edition);
    }
}
