using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша эмитентов.
    /// </summary>
    public interface ICompanyCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша эмитентов
        /// </summary>
        /// <param name="req">Критерии выбора</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<EmitentsFieldsReduced>>> SelectCompaniesAsync(EmitentsCacheRequest req);
    }
}
