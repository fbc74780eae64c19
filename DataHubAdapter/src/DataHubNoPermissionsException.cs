// ReSharper disable once CheckNamespace
namespace DataHubAdapter
{
	internal class DataHubNoPermissionsException : DataHubException
	{
		/// <summary>
		/// The URI appears twice: once in this text and again in the suffix that
		/// DataHubException.Message appends.
		/// </summary>
		public DataHubNoPermissionsException(string apiUri, string message) : base(apiUri, $"Отсутствуют разрешения на метод {apiUri}. Проверьте подписку или обратитесь в поддержку. {message}")
		{
		}
	}
}
