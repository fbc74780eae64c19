using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша кэша индекса.
    /// </summary>
    public interface IIndexesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша индекса
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<ListFields>>> SelectIndexesAsync(IndexesCacheRequest request);
    }
}
