using DataHubAdapter;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Models
{
    /// <summary>
    /// Интерфейс обновлятора кэша кэша торговых инструментов.
    /// </summary>
    public interface ITradingInstrumentsCacheUpdater : ICacheUpdater
    {
        /// <summary>
        /// Метод получения значений из кэша торговых инструментов (по <see cref="TradingInstrumentsRequest"/>)
        /// </summary>
        /// <param name="request">Параметры запроса</param>
        /// <returns>Набор результирующих записей</returns>
        Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> SelectTradingInstrumentsAsync(TradingInstrumentsRequest request);
    }
}
