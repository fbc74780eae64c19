/*
 * Answers every request from JSON files on disk instead of the network. Post, Put, Delete, Get and
 * GetUrl all go to GetDataFromFile, which serializes the body and derives a file name from the URI
 * plus a hash of that body. It then replays the status and text stored in that file. Today's
 * timestamps are blanked before hashing, so the same request made at another time of day maps to
 * the same file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using DataHubAdapter.Models;
using Efir.DataHub.Models.Models;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class TestPerfomanceClient : IDataHubAdapter
    {
        private readonly IAddInLogger _logger;

        public TestPerfomanceClient(IAddInLogger logger)
        {
            _logger = logger;
        }

        public async Task<IQueryResult<T>> Post<T>(string apiUri, CancellationToken token, object body) where T : class
        {
            return await GetDataFromFile<T>(apiUri, body).ConfigureAwait(false);
        }

        public async Task<IQueryResult<T>> Put<T>(string apiUri, CancellationToken token, object body) where T : class
        {
            return await GetDataFromFile<T>(apiUri, body).ConfigureAwait(false);
        }

        public async Task<IQueryResult<T>> Delete<T>(string apiUri, CancellationToken token) where T : class
        {
            return await GetDataFromFile<T>(apiUri, null).ConfigureAwait(false);
        }

        public Task<IQueryResult<T>> GetUrl<T>(string url, CancellationToken token) where T : class
        {
            // Full URLs go through Get, where any URI containing "http" returns an empty result.
            return Get<T>(url, token);
        }

        public async Task<IQueryResult<T>> Get<T>(string apiUri, CancellationToken token) where T : class
        {
            return await GetDataFromFile<T>(apiUri, null).ConfigureAwait(false);
        }

        private async Task<IQueryResult<T>> GetDataFromFile<T>(string apiUri, object bodyRequest) where T : class
        {
            // URIs containing "http" get a result with neither value nor exception, which callers
            // see as Success with a null Value.
            if (apiUri.Contains("http"))
            {
                return new QueryResult<T>();
            }

            // A null body, as from Get and Delete, serializes to "null", which GetPathToFile
            // treats as having no body.
            var requestJson = JsonConvert.SerializeObject(bodyRequest, AsyncApiClient.JsonSerializerSettings);
            var filePath= GetPathToFile(apiUri, requestJson);
            if (!File.Exists(filePath))
            {
                // A missing recording fails the call instead of reaching the network.
                return new QueryResult<T>(new Exception("Ошибка при тестировании производительности. Результат запроса " + apiUri + " не найден"));
            }

            string fileText;

            using (var reader = new StreamReader(filePath))
            {
                fileText = await reader.ReadToEndAsync();
            }

            // The file holds a TestData object: the status code and the raw response text to
            // replay.
            var response = JsonConvert.DeserializeObject<TestData>(fileText, AsyncApiClient.JsonDeserializerSettings);

            // The response text is deserialized into T before the status code is checked.
            var data = JsonConvert.DeserializeObject<T>(response.ResponseText, AsyncApiClient.JsonDeserializerSettings);
            _logger.Info("Результат запроса " + apiUri + " получен из файла");

            if (response.HttpCode == (int)HttpStatusCode.OK)
            {
                return new QueryResult<T>(data);
            }

            // Non-OK codes become the exception that AsyncApiClient.ProcessErrorResponse builds
            // from the same status, URI, request JSON and response text.
            return new QueryResult<T>(AsyncApiClient.ProcessErrorResponse((HttpStatusCode)response.HttpCode, apiUri, requestJson, response.ResponseText));
        }

        /// <summary>
        /// Matches date-times that have a fractional seconds part; times written without fractions
        /// are left unchanged.
        /// </summary>
        private static readonly Regex requestDateRegex = new Regex(@"\d{4}-\d{2}-\d{2}T\d{2}:\d{2}:\d{2}\.\d+");

        private static string BlankOutTodayDates(string text)
            => requestDateRegex.Replace(text, match =>
                DateTime.TryParse(match.Value, out var value) && value.Date == DateTime.Today
                    ? string.Empty
                    : match.Value);

        public static string GetPathToFile(string apiUri, string requestJson)
        {
            var pathTestPerfomance = Path.Combine(PathHelper.GetRootDir(), "TestPerfomanceData");
            // CreateDirectory creates the folder when it is absent and does nothing when it
            // already exists.
            Directory.CreateDirectory(pathTestPerfomance);
            // For example, "v2/Info/Currencies" becomes "Info.Currencies", and the file is named
            // "Info.Currencies_<hash>.json", or "Info.Currencies.json" when there is no body.
            var fileName = apiUri.Replace("v2/", string.Empty).Replace('/', '.') ?? "";
            // An empty or "null" body adds no suffix, so every body-less call to one URI shares a
            // single file.
            if (requestJson.Any() && requestJson != "null")
            {
                fileName += "_" + GetOrdinalHash(requestJson);
            }

            return Path.Combine(pathTestPerfomance, fileName + ".json");
        }
        
        public static string GetOrdinalHash(string str)
        {
            // Вычищаем сегодняшние даты запроса, т.к. минута изменения делает бесполезным кэш.
            var withReplacedDates = BlankOutTodayDates(str);
            using (var sha256 = SHA256.Create())
            {
                // Lowercase hex of the SHA-256 of the UTF-8 text with the hyphens removed, which
                // gives 64 characters.
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(withReplacedDates))).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
