using System.Collections.Generic;
using System.Threading.Tasks;
using DataHubAdapter;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша опционов
    /// </summary>
    public interface IOptionsCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша опционов
        /// </summary>
        /// <param name="req">Критерии выбора</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<OptionsFieldsEx>>> SelectOptionsAsync(OptionsCacheRequest req);
    }
}
