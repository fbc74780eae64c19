using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Провайдер для работы со справочником стран
    /// </summary>
    public interface ICountryComProvider
    {
        /// <summary>
        /// Получить список стран
        /// </summary>
        /// <param name="codes">Код страны</param>
        /// <returns></returns>
        Task<IEnumerable<CountriesFields>> GetCountriesAsync(TypedId[] codes = null);

        /// <summary>
        /// Получить список валют
        /// </summary>
        /// <param name="codes">Код валюты</param>
        Task<IEnumerable<CurrenciesWithKkvFields>> GetCurrenciesAsync(TypedId[] codes = null, DateTime? date = null, bool addKKV = true);
    }
}
