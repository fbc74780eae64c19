using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Курс валют
    /// </summary>
    public interface ICurrencyRateProvider
    {
        /// <summary>
        /// Получить курс валют на дату
        /// </summary>
        /// <param name="currencyFrom">Код валюты в которой считается курс</param>
        /// <param name="currencyTo">Код валюты котировки при котором считается курс</param>
        /// <param name="date">Дата</param>
        /// <returns>Курс</returns>
        Task<double?> GetCurrencyRateAsync(string currencyFrom, string currencyTo, DateTime date);

        /// <summary>
        /// Получить историю курса валюты
        /// </summary>
        /// <param name="currencyFrom">Код валюты в которой считается курс</param>
        /// <param name="currencyTo">Код валюты котировки при котором считается курс</param>
        /// <param name="dateFrom">Дата начала периода</param>
        /// <param name="dateTo">Дата окончания периода</param>
        /// <returns>История курса</returns>
        Task<IEnumerable<(DateTime date, double rate)>> GetCurrencyRatesHistoryAsync(string currencyFrom, string currencyTo, DateTime dateFrom, DateTime dateTo);
    }
}
