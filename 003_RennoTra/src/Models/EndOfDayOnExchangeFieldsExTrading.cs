using BondCalculator.AccruedInterest.Models;

namespace RennoTra.Models
{
    /// <summary>
    /// Поля для обращения к сервису
    /// </summary>
    public class EndOfDayOnExchangeFieldsExTrading : EndOfDayOnExchangeFieldsEx
    {
        /// <summary>
        /// Получить вторичный ключ
        /// </summary>
        /// <returns>Вторичный ключ</returns>
        public override long GetSecondaryId()
        {
            // A null id yields 0, so every record without an id gets the same secondary key 0 and
            // those records cannot be told apart by it.
            return this.id ?? 0;
        }
    }
}
