using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша рыночных инструментов (Securities)
    /// </summary>
    public interface IMoexSecuritiesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша справочника ценных бумаг с рынков МБ (Securities)
        /// </summary>
        /// <param name="req">Критерии выбора</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<SecuritiesFields>>> SelectSecuritiesAsync(MoexSecuritiesCacheRequest req);
    }
}
