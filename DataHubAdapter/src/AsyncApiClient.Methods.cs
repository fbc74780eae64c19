/*
 * Sends DataHub HTTP requests (POST, PUT, DELETE, GET) through the HttpClient held by the state
 * object and turns each outcome into a query result. Each public verb passes an HTTP delegate to
 * SendRequestAsync, wrapped in QueryDataHub. QueryDataHub checks the session, logs on when
 * required and retries authorization and network failures. SendRequestAsync merges concurrent
 * non-GET calls with the same URI and body through a static dictionary of lazy tasks shared by all
 * instances. GetResponseAsync serializes, times and logs the call, and ProcessResponse maps the
 * status to a value or a typed exception.
 */
using RennoTra;
using RennoTra.Log;
using RennoTra.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public sealed class AsyncApiClient : IDataHubAdapter
    {
        /// <summary>
        /// Наименовании команды получения токена авторизации
        /// </summary>
        public const string AccountLogin = "Account/Login";

        /// <summary>
        /// Наименовании команды получения телеметрии
        /// </summary>
        public const string SystemTelemetry = "System/telemetry";

        /// <summary>
        /// Наименовании команды получения открытой информации
        /// </summary>
        public const string BridaZoSelectFintoolCache = "BridaZo/SelectFintoolCache";

        /// <summary>
        /// Threshold in seconds: a call that took at least this long is also logged at Info level
        /// as slow, for example 5.2 s is logged and 4.9 s is not.
        /// </summary>
        private const int LongQueriesTimeoutSeconds = 5;
        /// <summary>
        /// Attempts made by QueryDataHub. With 2, an authorization or network failure on the first
        /// attempt is retried once, and the same failure on the second attempt is returned as a
        /// result.
        /// </summary>
        private const int RetryCount = 2;

        /// <summary>
        /// Used for request bodies and test files. OverrideSpecifiedNames set to false keeps names
        /// given explicitly in attributes, and camelCases the rest.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSerializerSettings;
        /// <summary>
        /// Used only for trace text of telemetry requests, so the item list is left out of the log.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSerializerSettingsIgnoreTelemery;
        /// <summary>
        /// Used only for trace text of the fintool cache command, leaving out its fields list.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSerializerSettingsIgnoreFields;


        // JSON deserialization setting
        public static readonly JsonSerializerSettings JsonDeserializerSettings;
        /// <summary>
        /// Static, so in-flight requests are merged across every client instance. Lazy makes sure
        /// only one GetResponseAsync starts per key, even if GetOrAdd runs its factory more than
        /// once.
        /// </summary>
        private static readonly ConcurrentDictionary<(string, object),
            Lazy<Task<HttpResponseMessage>>> _requests;

        private readonly IAddInLogger _logger;
        private readonly StateObject _stateObject;
        private readonly TimeSpan _timeout;
        /// <summary>
        /// When set to WriteDataHubResponse, ProcessResponse writes each relative-URI response to a
        /// file.
        /// </summary>
        private readonly TestPerfomanceMode? _testPerfomanceMode;

        static AsyncApiClient()
        {
            JsonSerializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy
                    {
                        OverrideSpecifiedNames = false
                    }
                },
                Formatting = Formatting.None
            };

            // The copy constructor takes the base settings, but the new resolver replaces the base
            // one, so the camelCase strategy has to be set on it again.
            JsonSerializerSettingsIgnoreTelemery = new JsonSerializerSettings(JsonSerializerSettings)
            {
                ContractResolver = new IgnorePropertiesResolver(new[] { nameof(Efir.DataHub.Models.Requests.V2.System.TelemetryRequest.TelemetryItems) })
                {
                    NamingStrategy = new CamelCaseNamingStrategy
                    {
                        OverrideSpecifiedNames = false
                    }
                }
            };

            JsonSerializerSettingsIgnoreFields = new JsonSerializerSettings(JsonSerializerSettings)
            {
                ContractResolver = new IgnorePropertiesResolver(new[] { nameof(FintoolsCacheRequest.fields) })
                {
                    NamingStrategy = new CamelCaseNamingStrategy
                    {
                        OverrideSpecifiedNames = false
                    }
                }
            };


            // Responses are read with default property naming. The only addition is a date
            // converter that accepts year-month-day, day.month.year with or without time, and
            // month/day/year with time.
            JsonDeserializerSettings = new JsonSerializerSettings
            {
                Converters = new System.Collections.Generic.List<Newtonsoft.Json.JsonConverter>
                {
                    new Common.MultiFormatDateConverter
                    {
                        DateTimeFormats = new System.Collections.Generic.List<string>
                        {
                            "yyyy-MM-dd",
                            "dd.MM.yyyy",
                            "dd.MM.yyyy H:mm:ss",
                            "MM/dd/yyyy HH:mm:ss"
                        }
                    }
                }
            };

            _requests = new ConcurrentDictionary<(string, object), Lazy<Task<HttpResponseMessage>>>();
        }

        /// <summary>
        /// Nothing is checked here. A null state object or client is only detected by QueryDataHub,
        /// which returns an error result.
        /// </summary>
        public AsyncApiClient(StateObject stateObject, IAddInLogger logger, TimeSpan timeout, TestPerfomanceMode? testPerfomanceMode = null)
        {
            _stateObject = stateObject;
            _logger = logger;
            _timeout = timeout;
            _testPerfomanceMode = testPerfomanceMode;
        }

        /// <summary>
        /// Нужна ли авторизация при запросах
        /// </summary>
        internal bool NeedsLogon { get; set; }

        public async Task<IQueryResult<T>> Post<T>(string apiUri, CancellationToken token, object body)
            where T : class
        {
            return await RunHttpMethod<T>(apiUri, body, Post, token).ConfigureAwait(false);
        }

        public async Task<IQueryResult<T>> Put<T>(string apiUri, CancellationToken token, object body)
            where T : class
        {
            return await RunHttpMethod<T>(apiUri, body, Put, token).ConfigureAwait(false);
        }

        public async Task<IQueryResult<T>> Delete<T>(string apiUri, CancellationToken token)
            where T : class
        {
            // DELETE has no body; the Delete delegate ignores the content argument.
            return await RunHttpMethod<T>(apiUri, null, Delete, token).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs the call with the V2 request's requestId cleared, so the id is neither sent nor
        /// logged. It then restores the id and copies both the id and the request onto the result,
        /// so callers can match the result to the request. The id stays cleared for all retries,
        /// because QueryDataHub awaits every attempt before this method continues.
        /// </summary>
        private async Task<IQueryResult<T>> RunHttpMethod<T>(
            string apiUri,
            object body,
            Func<string, StringContent, CancellationToken, Task<HttpResponseMessage>> getter,
            CancellationToken token)
            where T : class
        {
            // Bodies that are not a V2 Request, and the null DELETE body, skip the id handling.
            var request = body as Efir.DataHub.Models.Requests.V2.Request;
            var requestId = request?.requestId;
            if (request != null)
            {
                request.requestId = null;
            }

            var r = await QueryDataHub(apiUri, () => SendRequestAsync<T>(apiUri, body, token,
                (uri, content, ct) => getter(uri, content, ct))).ConfigureAwait(false);
            r.RequestId = requestId;
            r.Request = request;
            if(request!=null)
            {
                // Restores the caller's object after a completed call.
                request.requestId = requestId;
            }
            return r;
        }


        /// <summary>
        /// Post, Put and Delete share the getter signature, so RunHttpMethod can take them as
        /// method groups.
        /// </summary>
        private Task<HttpResponseMessage> Post(string uri, StringContent content, CancellationToken ct)
        {
            return _stateObject.HttpClient.PostAsync(uri, content, ct);
        }

        private Task<HttpResponseMessage> Put(string uri, StringContent content, CancellationToken ct)
        {
            return _stateObject.HttpClient.PutAsync(uri, content, ct);
        }

        private Task<HttpResponseMessage> Delete(string uri, StringContent b, CancellationToken ct)
        {
            return _stateObject.HttpClient.DeleteAsync(uri, ct);
        }

        /// <summary>
        /// Same path as Get. An absolute URL is also accepted, and ProcessResponse skips test-file
        /// writing for URIs containing "http".
        /// </summary>
        public Task<IQueryResult<T>> GetUrl<T>(string url, CancellationToken token)
            where T : class
        {
            return Get<T>(url, token);
        }

        public Task<IQueryResult<T>> Get<T>(string apiUri, CancellationToken token)
            where T : class
        {
            // The body is an empty string, which SendRequestAsync never shares between calls. Only
            // the headers are awaited here and the body is read later.
            return QueryDataHub(apiUri, () => SendRequestAsync<T>(apiUri, string.Empty, token,
                (uri, content, ct) => _stateObject.HttpClient.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, ct)));
        }

        
        /// <summary>
        /// Выполняем запрос
        /// </summary>
        private async Task<HttpResponseMessage> GetResponseAsync(string apiUri, object request,
            CancellationToken token, Func<string, StringContent, CancellationToken, Task<HttpResponseMessage>> getter)
        {

            HttpResponseMessage response = null;
            // Created before the try so the cancel handler can read the elapsed time. If the
            // getter throws, the watch is still running, and the reading covers the time up to the
            // catch.
            var sw = new Stopwatch();
            try
            {
                // A GET passes string.Empty, which serializes to a quoted empty JSON string, and
                // DELETE passes null, giving "null". The GET and DELETE getters never send this
                // content.
                var jsonData = JsonConvert.SerializeObject(request, JsonSerializerSettings);
                var content = new StringContent(jsonData, Encoding.UTF8, "application/json");
                sw.Start();

                // For GET the task completes once headers arrive, so the measured time excludes
                // the body download.
                response = await getter(apiUri, content, token).ConfigureAwait(false);

                sw.Stop();
                var traceString = GetTraceString(jsonData, apiUri, request);
                // ContentLength is empty in the log when the server sends no length header.
                _logger.Trace($"({Math.Round(sw.Elapsed.TotalMilliseconds)}ms, {response.Content?.Headers?.ContentLength} bytes): {apiUri} - {traceString}");
                if (sw.Elapsed.TotalSeconds >= LongQueriesTimeoutSeconds)
                    _logger.Info($"DataHub: Долгий запрос ({Math.Round(sw.Elapsed.TotalSeconds)} сек.): {apiUri} - {traceString}");

                return response;
            }
            catch (TaskCanceledException)
            {
                // Cancellation is logged as a timeout warning only if the elapsed time reached
                // _timeout. With a 30 s timeout, a cancel at 30 s warns and a caller cancel after
                // 2 s does not. Both cases end as DataHubCancelException.
                if (sw.ElapsedMilliseconds >= _timeout.TotalMilliseconds)
                {
                    _logger.Warn("Наблюдается увеличенное время получения данных со стороны API. Если вы часто видите это сообщение, рекомендуем увеличить тайм-аут в настройках Add-In.");
                }
                throw new DataHubCancelException(apiUri);
            }
            catch (HttpRequestException ex)
            {
                // QueryDataHub retries this exception type once before returning it.
                throw new DataHubNetworkException(apiUri, $"Ответ сервера не получен. Возможно, указан неправильный сервер: {_stateObject.ConnectionSettings.Host}. {ex.FullMessage()}");
            }
            catch (Exception ex)
            {
                // Every other failure here, including a serialization error or a failed cast in
                // GetTraceString, also becomes a DataHubNetworkException and is therefore retried.
                throw new DataHubNetworkException(apiUri, ex.FullMessage());
            }
        }

        /// <summary>
        /// Текст запроса для журнала без секретных и объёмных данных
        /// </summary>
        private static string GetTraceString(string jsonData, string apiUri, object request)
        {
            // Login bodies never reach the log. Telemetry and fintool cache bodies must be of the
            // cast type, and they are logged without their bulky list. Every other command logs
            // the JSON as sent.
            switch (apiUri)
            {
                case AccountLogin:
                    return "{secret}";
                case SystemTelemetry:
                    return JsonConvert.SerializeObject((Efir.DataHub.Models.Requests.V2.System.TelemetryRequest)request, JsonSerializerSettingsIgnoreTelemery);
                case BridaZoSelectFintoolCache:
                    return JsonConvert.SerializeObject((FintoolsCacheRequest)request, JsonSerializerSettingsIgnoreFields);
                default:
                    return jsonData;
            }
        }

        private async Task<QueryResult<T>> SendRequestAsync<T>(string apiUri, object request, CancellationToken token,
            Func<string, StringContent, CancellationToken, Task<HttpResponseMessage>> getter) where T : class
        {
            // Keyed by reference for class bodies unless they override Equals, so only the same
            // object or equal strings merge. The first caller's token and getter are used for
            // every waiter.
            // An empty string body (GET) gets its own task, since a headers-only response body can be
            // read by one caller only.
            var lazyTask = Equals(request, string.Empty)
                ? new Lazy<Task<HttpResponseMessage>>(() => GetResponseAsync(apiUri, request, token, getter))
                : _requests.GetOrAdd((apiUri, request), key => new Lazy<Task<HttpResponseMessage>>(() =>
                    GetResponseAsync(key.Item1, key.Item2, token, getter)));

            try
            {
                var response = await lazyTask.Value.ConfigureAwait(false);
                // Removes the entry as soon as a response arrives, so later identical calls send a
                // fresh request instead of getting a finished one. The finally block repeats the
                // removal for the failure path, and a second TryRemove only returns false.
                _requests.TryRemove((apiUri, request), out var _);

                // ProcessResponse throws on non-success statuses. Only DataHubServerException is
                // caught below; other exception types go up to QueryDataHub for retry or
                // conversion.
                var r = await ProcessResponse<T>(response, apiUri, request);
                if(r == null)
                    _logger.Debug($"{apiUri} StatusCode={response.StatusCode} ReasonPhrase={response.ReasonPhrase}");

                return r;
            }
            catch (DataHubServerException ex)
            {
                // Server errors are logged and returned as a result, so QueryDataHub never retries
                // them.
                _logger.Error(ex.FullMessage());
                return new QueryResult<T>(ex);
            }
            finally
            {
                _requests.TryRemove((apiUri, request), out var _);
            }
        }

        /// <summary>
        /// Обработка ответа 
        /// </summary>
        private async Task<QueryResult<T>> ProcessResponse<T>(HttpResponseMessage response, string apiUri,
            object request = null) where T : class
        {
            // Serialized again to name the test file and to go into server error messages.
            var requestJson = JsonConvert.SerializeObject(request, JsonSerializerSettings);
            // Only relative DataHub commands are recorded. The file is overwritten on each call,
            // and its path comes from the command and the request JSON.
            if (_testPerfomanceMode == TestPerfomanceMode.WriteDataHubResponse && !apiUri.Contains("http"))
            {
                var content = await response.Content.ReadAsStringAsync();
                var testData = new TestData(content, (int)response.StatusCode);
                var dataString = JsonConvert.SerializeObject(testData, JsonSerializerSettings);
                var path = TestPerfomanceClient.GetPathToFile(apiUri, requestJson);
                using (var writer = new StreamWriter(path, append: false))
                {
                    await writer.WriteAsync(dataString);
                    _logger.Info($"Сохранён результат запроса {apiUri}");
                }
            }

            // Any 2xx status counts as success.
            if (response.IsSuccessStatusCode)
            {
                return await GetSuccessfulResultAsync<T>(response, apiUri);
            }
            else
            {
                var stringContent = await response.Content.ReadAsStringAsync();

                // Any failing body that contains "Login failed" becomes an authorization
                // exception, whatever the status code. QueryDataHub responds to it by logging on
                // and trying again.
                if (stringContent.ContainsInvariant("Login failed"))
                {
                    throw new DataHubAuthorizationException(apiUri, response.StatusCode);
                }
                else
                {
                    throw ProcessErrorResponse(response.StatusCode, apiUri, requestJson, stringContent);
                }
            }
        }

        /// <summary>
        /// Обработка не успешного HTTP кода
        /// </summary>
        [SuppressMessage("ReSharper", "CyclomaticComplexity")]
        public static Exception ProcessErrorResponse(HttpStatusCode statusCode, string apiUri, string requestJson, string stringContent)
        {
            // Takes the Error field of the JSON error object when Is() holds for it. A parsed
            // object whose Error fails that check gives a fixed message. An unparsable body, or
            // one that deserializes to null, is returned as raw text.
            string TryGetError()
            {
                try
                {
                    var r = JsonConvert.DeserializeObject<DataHubError>(stringContent);
                    return r == null ? stringContent : r.Error.Is() ? r.Error : "DataHub вернул пустую ошибку";
                }
                catch
                {
                    return stringContent;
                }
            }

            // Statuses 400, 404, 408, 500, 503 and 504 give DataHubServerException and 401/403
            // give DataHubNoPermissionsException. Any other status, for example 409 or 502, gives
            // DataHubBusinessException, which the adapter cache keeps as a final result.
            switch (statusCode)
            {
                case HttpStatusCode.BadRequest:
                    return new DataHubServerException(apiUri, TryGetError(), requestJson, statusCode);
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return new DataHubNoPermissionsException(apiUri, TryGetError());
                case HttpStatusCode.NotFound:
                    return new DataHubServerException(apiUri, TryGetError(), requestJson, statusCode);
                case HttpStatusCode.RequestTimeout:
                    return new DataHubServerException(apiUri, TryGetError(), requestJson, statusCode);
                case HttpStatusCode.InternalServerError:
                case HttpStatusCode.ServiceUnavailable:
                case HttpStatusCode.GatewayTimeout:
                    return new DataHubServerException(apiUri, TryGetError(), requestJson, statusCode);
                default:
                    return new DataHubBusinessException(apiUri, TryGetError(), statusCode);
            }
        }

        /// <summary>
        /// Получение результата при успешном выполнении запроса
        /// </summary>
        private async Task<QueryResult<T>> GetSuccessfulResultAsync<T>(HttpResponseMessage response, string apiUri)
            where T : class
        {
            try
            {
                // The content stream is handed out unread, so the caller reads the body and the
                // response is not disposed here.
                if (typeof(T) == typeof(Stream))
                {
                    return new QueryResult<T>(await response.Content.ReadAsStreamAsync() as T);
                }

                var stringContent = await response.Content.ReadAsStringAsync();
                if (typeof(T) == typeof(string))
                {
                    return new QueryResult<T>(stringContent);
                }

                // A body of "null" yields a result whose value is null.
                return new QueryResult<T>(JsonConvert.DeserializeObject<T>(stringContent, JsonDeserializerSettings));
            }
            catch (Exception ex)
            {
                // A read or parse failure becomes a business exception with the successful status
                // code. It is returned rather than thrown, so it is never retried.
                return new QueryResult<T>(new DataHubBusinessException(apiUri, ex.FullMessage(), response.StatusCode));
            }
        }

        /// <summary>
        /// Выполнение запроса в DataHub
        /// </summary>
        private async Task<IQueryResult<T>> QueryDataHub<T>(string apiUri, Func<Task<QueryResult<T>>> query)
        {
            // A missing session gives an error result without any network call.
            if (_stateObject?.HttpClient == null)
                return new QueryResult<T>(new DataHubException(apiUri, "Объект сессии не инициализирован"));

            // Logs on once up front only when NeedsLogon is set and the session is not authorized.
            // The login command itself never triggers this.
            if (apiUri != AccountLogin && ! _stateObject.Authorized && NeedsLogon) 
                await _stateObject.LogonAsync();

            // Trace with 2 attempts: an authorization failure on attempt 1 logs on and loops, and
            // one on attempt 2 is returned. A network failure on attempt 1 loops silently. Any
            // other DataHubException returns at once, and non-DataHub exceptions propagate to the
            // caller.
            for (var s = 1; s <= RetryCount; s++)
            {
                try
                {
                    return await query();
                }
                catch (DataHubAuthorizationException ex)
                {
                    if (apiUri != AccountLogin)
                        await _stateObject.LogonAsync();

                    if (s == RetryCount)
                        return new QueryResult<T>(ex);
                }
                catch (DataHubNetworkException exceptionAccessBroken)
                {
                    if (s == RetryCount)
                        return new QueryResult<T>(exceptionAccessBroken);
                }
                catch (DataHubException ex)
                {
                    return new QueryResult<T>(ex);
                }
            }

            // Reached only when RetryCount is below 1, since the last attempt always returns.
            return new QueryResult<T>();
        }
    }
}
