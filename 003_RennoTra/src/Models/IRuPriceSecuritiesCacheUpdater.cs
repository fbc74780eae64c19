using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша КУ (Кредитные меморандумы)
    /// </summary>
    public interface IRuPriceSecuritiesCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша справочника Securities
        /// </summary>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<Efir.DataHub.Models.Models.RUPrice.SecuritiesFields>>> SelectSecuritiesAsync();
    }
}
