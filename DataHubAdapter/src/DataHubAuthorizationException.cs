/*
 * Network error for failed authorization; the message suggests a wrong login or password and gives
 * the numeric status.
 */
using System.Net;
using Newtonsoft.Json;

// ReSharper disable once CheckNamespace
namespace DataHubAdapter
{
	internal class DataHubAuthorizationException : DataHubNetworkException
	{
		public DataHubAuthorizationException(string apiUri, HttpStatusCode status)
			: base(apiUri, $"Ошибка авторизации. Возможно, указан неверный логин или пароль. Код ошибки: {(int)status}") { }
	}
}
