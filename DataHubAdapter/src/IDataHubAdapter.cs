using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    /// <summary>
    /// Интерфейс к обращению к DataHub
    /// </summary>
    public interface IDataHubAdapter
    {
        /// <summary>
        /// Запрос POST к DataHub с получением типизированных данных
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="action">Имя запрашиваемого действия</param>
        /// <param name="token">Токен отмены запроса</param>
        /// <param name="request">Объект запроса</param>
        /// <returns>Task с ответом запрошенного значения</returns>
        Task<IQueryResult<T>> Post<T>(string action, CancellationToken token, object request) where T : class;

        /// <summary>
        /// Запрос PUT к DataHub с получением типизированных данных
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="action">Имя запрашиваемого действия</param>
        /// <param name="token">Токен отмены запроса</param>
        /// <param name="request">Объект запроса</param>
        /// <returns>Task с ответом запрошенного значения</returns>
        Task<IQueryResult<T>> Put<T>(string action, CancellationToken token, object request) where T : class;

        /// <summary>
        /// Запрос DELETE к DataHub с получением типизированных данных
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="action">Имя запрашиваемого действия</param>
        /// <param name="token">Токен отмены запроса</param>
        /// <returns>Task с ответом запрошенного значения</returns>
        Task<IQueryResult<T>> Delete<T>(string action, CancellationToken token) where T : class;

        /// <summary>
        /// Запрос GET к DataHub с получением типизированных данных
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="url">url</param>
        /// <param name="token">Токен отмены запроса</param>
        /// <returns>Task с ответом запрошенного значения</returns>
        Task<IQueryResult<T>> GetUrl<T>(string url, CancellationToken token) where T : class;

        /// <summary>
        /// Запрос GET к DataHub с получением типизированных данных
        /// </summary>
        /// <typeparam name="T">Тип возвращаемого значения</typeparam>
        /// <param name="action">Имя запрашиваемого действия</param>
        /// <param name="token">Токен отмены запроса</param>
        /// <returns>Task с ответом запрошенного значения</returns>
        Task<IQueryResult<T>> Get<T>(string action, CancellationToken token) where T : class;
    }
}
