using RennoTra.Models;
using System;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.System;

using System.IO;

namespace DataHubAdapter
{
    /// <summary>
    /// Contract for service calls outside the data sections: usage statistics, raw downloads and
    /// telemetry.
    /// </summary>
    public interface ISystemApi
    {
        /// <summary>
        /// Posts environment statistics for the given login.
        /// </summary>
        Task<IQueryResult<string>> PostExcelStatistics(
            EnvironmentInfo statistics,
            string login);

        /// <summary>
        /// Returns the response body as a stream wrapped in IQueryResult; the caller owns the
        /// stream and must dispose it.
        /// </summary>
        Task<IQueryResult<Stream>> DownloadAsync(Uri uri);
        /// <summary>Возвращает Json извлечённый из ответа при запросе на Uri, или сообщение об ошибке</summary>
        /// <remarks>
        /// Применяется для извлеения данных из uri, адреса которых не вполне вписываются в парадигму
        /// Datahub. Например, если api возвращает json без обрамления его в служебные поля Datahub
        /// </remarks>
        Task<IQueryResult<string>> DownloadJsonAsync(Uri uri);
        /// <summary>
        /// Sends a batch of telemetry items in one call.
        /// </summary>
        Task<IQueryResult<object>> TelemeryAsync(TelemetryItem[] telemetryItems);
        
    }
}
