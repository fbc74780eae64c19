using System.Collections.Generic;

namespace DataHubAdapter
{
    /// <summary>
    /// Результат пакета запросов, выполненных каждый отдельно: полученные ответы и ошибки по запросам
    /// </summary>
    public class BatchQueryResult<TRequest, TResponse>
    {
        /// <summary>
        /// Ответы на успешные запросы
        /// </summary>
        public List<TResponse> Values { get; } = new List<TResponse>();

        /// <summary>
        /// Текст ошибки по каждому неуспешному запросу
        /// </summary>
        public Dictionary<TRequest, string> Errors { get; } = new Dictionary<TRequest, string>();

        /// <summary>
        /// Количество неуспешных запросов
        /// </summary>
        public int ErrorsCount => Errors.Count;
    }
}
