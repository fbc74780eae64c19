/*
 * Error for a failed HTTP request that keeps the request text and status for callers; the message
 * combines the URI, the status text and the server message.
 */
using System.Net;

// ReSharper disable once CheckNamespace
namespace DataHubAdapter
{
	internal class DataHubServerException : DataHubException
	{
		public DataHubServerException(string apiUri, string message, string request, HttpStatusCode status) :
			base(apiUri, $"Ошибка HTTP-запроса {apiUri} {status.GetHttpCodeText()}. {message}") 
		{
			Request = request;
			Status = status;
		}

		// ReSharper disable once UnusedAutoPropertyAccessor.Global
		public HttpStatusCode? Status { get; }

		public string Request { get; }
	}
}
