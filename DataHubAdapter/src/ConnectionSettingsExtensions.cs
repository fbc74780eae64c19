/*
 * Converts stored application settings into adapter ConnectionSettings and builds HttpClient
 * instances from them. GetHttpClient chooses between the system proxy and an explicit one.
 * GetUnauthorizedHttpClient adds the /v2/ base address, common headers and a 300-second timeout.
 * The token overload adds a Bearer header on top of that, and GetPing calls the server
 * synchronously without a token.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.System;
using RennoTra.Models.Connection;

namespace DataHubAdapter
{
	/// <summary>
	/// Расширениния для преобразования настроек приложения в настройки адаптера дата-хаба и прочих расширений
	/// </summary>
	public static class ConnectionSettingsExtensions
	{
		/// <summary>
		/// Конвертирует настройки приложения в настройки запросов
		/// </summary>
		public static ConnectionSettings GetDataHubSettings(this RennoTra.Models.Connection.ConnectionSettings storageSettings) => new ConnectionSettings
		{
			Host					 = storageSettings?.DataHubConnectionSettings?.Host,
			Login					 = storageSettings?.UserSettings?.Name,
			Password				 = storageSettings?.UserSettings?.Password,
			ProxyHost				 = storageSettings?.HttpProxySettings?.Host,
			ProxyLogin				 = storageSettings?.HttpProxySettings?.Username,
			ProxyPassword			 = storageSettings?.HttpProxySettings?.Password,
			ProxyType				 = storageSettings?.HttpProxySettings?.GateType ?? default,
			UseSystemProxySettings	 = storageSettings?.HttpProxySettings?.UseSystemProxySettings,
		};

		/// <summary>
		/// Возвращает объект настроенного клиента Http-запросов
		/// </summary>
		/// <param name="cs">Настройки подключения</param>
		/// <returns></returns>
		public static HttpClient GetHttpClient(this ConnectionSettings cs)
		{
			// There is no explicit proxy when the settings are null or lack a proxy host or type;
			// credentials are attached only when both the proxy login and password are set.
			var proxy = cs == null || !cs.HasProxySettings() ? null : new WebProxy(cs.ProxyHost)
			{
				Credentials = !cs.HasProxyAuthorization() ? null : new NetworkCredential(cs.ProxyLogin, cs.ProxyPassword),
			};
			var systemProxy = UseSystemProxySettings(cs);
			// When the system proxy applies, UseProxy is on with a null Proxy, so the handler uses
			// the default system proxy. Example: flag null, ProxyHost set and GateType set gives
			// systemProxy false, so the WebProxy is used.
			var result = new HttpClient(new HttpClientHandler
			{
				UseProxy = systemProxy || proxy != null,
				Proxy = systemProxy ? null : proxy,               
				PreAuthenticate = !cs?.HasProxyAuthorization() ?? true
			});
			return result;
		}

		internal static async Task<HttpClient> GetHttpClient(this ConnectionSettings settings, Token token)
		{
			var httpClient = settings.GetUnauthorizedHttpClient();
			// The token check gets local time and a callback that fetches server time via ping; if
			// it reports invalid, the client is returned without an Authorization header.
			if (await token.IsValidOnAnyAsync(DateTime.Now, () => httpClient.GetUtcNowAsync()))
				httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token.ToString());
			return httpClient;
		}

		/// <summary>
		/// Выполняет запрос ping к серверу из настроек без авторизации (с ожиданием ответа)
		/// </summary>
		public static PingResponse GetPing(this ConnectionSettings settings)
		{
			using (var client = settings.GetUnauthorizedHttpClient())
			{
				// Blocks on the thread-pool ping, so failures surface wrapped in
				// AggregateException; the client is disposed afterwards.
				return Task.Run(() => client.GetPingAsync()).Result;
			}
		}

		internal static HttpClient GetUnauthorizedHttpClient(this ConnectionSettings settings)
		{
			var result = settings.GetHttpClient();
			if (settings?.Host is not null)
				result.BaseAddress = new Uri(new Uri(settings.Host), "/v2/");
			
			result.DefaultRequestHeaders
				.Add("Accept", "application/json, application/x-zip-compressed, text/plain");
			result.DefaultRequestHeaders.Add("BridazoAppString", "Bridazo.ExcelAddin");
			result.Timeout = TimeSpan.FromSeconds(300);

			return result;
		}

		/// <summary>
		/// An explicit flag wins; if the flag is unset, the system proxy is used when the proxy
		/// host is empty or no gate type is given.
		/// </summary>
		private static bool UseSystemProxySettings(this ConnectionSettings cs) =>
				cs?.UseSystemProxySettings ?? (string.IsNullOrEmpty(cs?.ProxyHost) || cs.ProxyType == default);
	}
}
