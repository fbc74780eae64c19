using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша срочного рынка (FORTS)
    /// </summary>
    public interface IFuturesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша срочного рынка (FORTS)
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<FuturesFields>>> SelectFuturesAsync(FuturesCacheRequest request);
    }
}
