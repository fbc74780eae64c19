/*
 * Base for connection errors; prefixes every message with a connection-failure notice.
 */
namespace DataHubAdapter
{
	internal class DataHubNetworkException : DataHubException
	{
		public DataHubNetworkException(string apiUri, string message) : base(apiUri, $"Ошибка соединения с сервером. {message}") { }
	}
}
