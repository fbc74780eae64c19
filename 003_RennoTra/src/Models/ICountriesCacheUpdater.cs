using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Dictionary;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша стран.
    /// </summary>
    public interface ICountriesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша стран
        /// </summary>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<CountriesFields>>> SelectCountriesAsync();
    }
}
