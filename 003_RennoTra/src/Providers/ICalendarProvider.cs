using Common;
using Efir.DataHub.Models.Models.Bond;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Класс получения дат событий календаря по инструментам
    /// </summary>
    public interface ICalendarProvider
    {
        /// <summary>
        /// Даты событий календаря по перечню инструментов
        /// </summary>
        Task<IEnumerable<TimeTableResponse>> GetCalendarAsync(IEnumerable<long> fintoolIds, IEnumerable<string> eventTypes);

        /// <summary>
        /// Даты событий календаря по инструменту
        /// </summary>
        Task<TimeTableResponse> GetCalendarAsync(long fintoolId, IEnumerable<string> eventTypes);

        /// <summary>
        /// Очищает кэш последнего обращения к API
        /// </summary>
        void Clear();
    }
}
