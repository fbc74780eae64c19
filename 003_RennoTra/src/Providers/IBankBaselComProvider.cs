using Efir.DataHub.Models;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для получения базельских классов активов банка
    /// </summary>
    public interface IBankBaselComProvider
    {
        /// <summary>
        /// Базельские классы активов
        /// </summary>
        /// <param name="codes">коды значений биржевых инструментов</param>
        /// <param name="dateFrom">Дата начала периода</param>
        /// <param name="dateTo">Дата окончания периода</param>
        /// <param name="filter">фильтр</param>
        /// <returns>Данные реального времени по Базельским классам активов банка</returns>
        Task<IEnumerable<BankBaselClassFieldsEx>> GetBankBaselClassByIdsAsync(TypedId[] codes, DateTime dateFrom, DateTime dateTo, string filter = null);

        /// <summary>
        /// Базельские классы активов
        /// </summary>
        /// <param name="codes">коды значений биржевых инструментов</param>
        /// <param name="dateFrom">Дата начала периода</param>
        /// <param name="dateTo">Дата окончания периода</param>
        /// <param name="filter">фильтр</param>
        /// <returns>Данные реального времени по Базельским классам активов банка</returns>
        Task<IEnumerable<BankBaselClassFieldsEx>> GetBankBaselClassByCodesAsync(TypedId[] codes, DateTime dateFrom, DateTime dateTo, string filter = null);
    }
}
