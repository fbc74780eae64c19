using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша валют.
    /// </summary>
    public interface ICurrenciesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша валют
        /// </summary>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<CurrenciesWithKkvFields>>> SelectCurrenciesAsync();
    }
}
