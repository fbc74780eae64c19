using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша финнструментов
    /// </summary>
    public interface IFintoolCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша финнструментов
        /// </summary>
        /// <param name="req">Критерии выбора</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<FintoolFieldsReduced>>> SelectFintoolsAsync(FintoolsCacheRequest req);
    }
}
