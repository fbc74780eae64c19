/*
 * Holds either a value or an exception for one call, plus the request object and request id it
 * came from. Success and Fail depend only on whether an exception is stored, so a result built
 * with no arguments counts as a success with a default Value. ToString turns the stored exception
 * into a message for the user.
 */
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2;
using System;

namespace DataHubAdapter
{
    public class QueryResult<T> : IQueryResult<T>
    {
        private readonly Exception _exception;

        public QueryResult() { }

        /// <summary>
        /// Converts through StringToT, so the string is turned into T at run time.
        /// </summary>
        public QueryResult(string data) => Value = StringToT(data);

        public QueryResult(T data) => Value = data;

        public QueryResult(Exception exception) => _exception = exception;

        /// <summary>
        /// Get-only: the value is fixed by a constructor, unlike Request and RequestId, which
        /// callers set afterwards.
        /// </summary>
        public T Value { get; }

        public object Request { get; set; }

        public Exception Exception => _exception;

        public bool Success => _exception == null;

        public bool Fail => _exception != null;

        object IQueryResult.Value => Value;

        public string RequestId { get; set; }

        public override string ToString()
        {
            if (Exception != null)
            {
                var e = Exception;
                // Types are tested in order and the first match wins, so a type listed earlier
                // takes precedence over any later one it also matches.
                if (e is DataHubNoPermissionsException noPermissionsEx)
                {
                    return "DataHub: Отсутствуют разрешения на метод " + noPermissionsEx.ApiUri + ". Проверьте подписку или обратитесь в поддержку.";
                }

                if (e is DataHubAuthorizationException authorizationEx)
                {
                    return $"DataHub: {authorizationEx.ApiUri} Ошибка авторизации: {authorizationEx.Message}";
                }

                if (e is DataHubNetworkException networkEx)
                {
                    return $"DataHub: {networkEx.ApiUri} Ошибка получения данных сервера: {networkEx.Message}";
                }

                if (e is DataHubException dataHubEx)
                {
                    return  $"DataHub: {dataHubEx.ApiUri}: {dataHubEx.Message}";
                }

                // Exceptions that are none of the service types above are reported as coming from
                // the add-in.
                return $"Addin: {e.Message}";
            }
            return Success ? "Успех" : "Неудача";
        }

        public IQueryResult<T> ToIQueryResult()
        {
            return this;
        }

        /// <summary>
        /// The cast goes through dynamic, so T of string or object works, while a T with no runtime
        /// conversion from string throws when the result is constructed.
        /// </summary>
        private static T StringToT(string s) => (T)(dynamic) s;
    }
}
