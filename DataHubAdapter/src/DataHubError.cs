using System.Net;

namespace DataHubAdapter
{
    public class DataHubError
    {
        /// <summary>
        /// Ошибка
        /// </summary>
        public string Error { get; set; }

        /// <summary>
        /// Код ошибки
        /// </summary>
        public HttpStatusCode Status { get; set; }
    }
}
