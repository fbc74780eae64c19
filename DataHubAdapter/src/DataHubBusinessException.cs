/*
 * Data hub error whose message starts with the status, e.g. "(400 BadRequest)", followed by the
 * server text.
 */
using System.Net;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace DataHubAdapter
{
	public class DataHubBusinessException : DataHubException
	{
		public DataHubBusinessException(string apiUri, string message, HttpStatusCode status) :
			base(apiUri, $"{status.GetHttpCodeText()} {message}")
		{
		}
	}
}
