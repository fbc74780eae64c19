using DataHubAdapter;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша ЦФА.
    /// </summary>
    public interface IDfaInstrumentsCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения обновлений из кэша ЦФА (common_data) 
        /// </summary>
        /// <param name="lastUpdate">Дата последнего обновления</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> SelectCommonDataAsync(DateTime? lastUpdate = null);
    }
}
