/*
 * Data hub error reporting that a request was cancelled.
 */
namespace DataHubAdapter
{
	public class DataHubCancelException : DataHubException
	{
		public DataHubCancelException(string apiUri) :
			base(apiUri, "Запрос был отменен") { }
	}
}
