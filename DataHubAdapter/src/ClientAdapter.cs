/*
 * Creates data hub API adapters that share one StateObject, which holds the session token and
 * connection state. CreateApi checks the connection first, except for SystemApi, and reconnects
 * synchronously when the state is invalid. It then builds the adapter by reflection, wrapping a
 * new client that is made for each adapter. The authorization members forward to the same
 * StateObject.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.Models;
using Newtonsoft.Json;

namespace DataHubAdapter
{
	public sealed class ClientAdapter: IClientAdapter
	{
		public ClientAdapter(
			 ConnectionSettings settings,
			 IMemoryCache cache,
			 IAddInLogger logger,
			 string appVersion,
			 IAppSettings appSettings,
			 RennoTra.LocalStorage.ISessionRepository sessionRepository,
			 ICancellationSource cancellation,
			 ILoginHandler loginHandler,
			 StateObject stateObject)
		{
			_cache = cache;
			_logger = logger;
			_cancellation = cancellation;
			// A null TimeoutSeconds falls back to 300 seconds; the value is handed to each
			// AsyncApiClient.
			_timeout = TimeSpan.FromSeconds(appSettings.TimeoutSeconds ?? 300);
			_stateObject = stateObject;
			_appSettings = appSettings;
		}

		public T CreateApi<T>() where T: BaseAdapter => (T)CreateApi(typeof(T));
		public object CreateApi(Type type)
		{
			// SystemApi skips the connection check. For other types, an invalid state triggers a
			// blocking Reconnect whose boolean result is ignored, and the adapter is created
			// either way.
			if (type == typeof(SystemApi) || IsConnectionAvailable())
				return CreateBaseAdapter();
			else
				Task.Run(Reconnect).Wait();
			return CreateBaseAdapter();

			//-----------------------------------------
			BaseAdapter CreateBaseAdapter()
			{
				// In performance-test mode adapters get a TestPerfomanceClient instead of a
				// session client.
				if (_appSettings.TestPerfomance is RennoTra.Models.TestPerfomanceMode.PerformanceTest)
					return Activator.CreateInstance(type, new TestPerfomanceClient(_logger), _cache, _cancellation) as BaseAdapter;

				var sessionClient = new AsyncApiClient(_stateObject, _logger, _timeout, _appSettings.TestPerfomance);
				// The adapter type needs a constructor taking (client, cache, cancellation) in
				// this order, or Activator throws.
				var adapter = Activator.CreateInstance(type, sessionClient, _cache, _cancellation) as BaseAdapter;
				// The client takes its logon requirement from the adapter, so this must run after
				// the adapter is created.
				sessionClient.NeedsLogon = adapter.NeedsLogon;
				return adapter;
			}
		}

		#region Authorization

		/// <summary>
		/// Runs IsValidAsync on the thread pool and blocks the caller until it completes.
		/// </summary>
		public bool IsConnectionAvailable() => Task.Run(_stateObject.IsValidAsync).Result;

		/// <summary>Проверяет заполненность настроек сервера (http, https, а не прокси)</summary>
		public bool IsConnectionSettingsAvailable() => _stateObject.ConnectionSettings.HasHostSettings();

		/// <summary>Получает действующий токен, если нужно - выполняет запрос аутентификации.</summary>
		public async Task<string> GetValidTokenAsync()
		{
			await _stateObject.LogonAsync().ConfigureAwait(false);
			return _stateObject.Token.ToString();
		}

		public Task<bool> Reconnect() => _stateObject.Reconnect();

		#endregion

		#region Fields
		private readonly StateObject _stateObject;
		private readonly IMemoryCache _cache;
		private readonly IAddInLogger _logger;
		private readonly TimeSpan _timeout;
		private readonly ICancellationSource _cancellation;
		private readonly IAppSettings _appSettings;
		#endregion
	}
}
