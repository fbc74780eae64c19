/*
 * Tests a connection to the data hub and opens client sessions. TestConnect resolves the settings,
 * logs the host and proxy mode, and checks the local model version against storage. It then pings
 * the server and compares model versions, storing the server version that ServerModelsVersion
 * exposes. CreateSession writes the current login and proxy settings to the session repository and
 * refreshes the container's StateObject. It then returns a ClientAdapter that shares the settings,
 * cache, repository and cancellation source.
 */
using Autofac;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.System;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models.Connection;

namespace RennoTra.Providers
{
    public class SessionService : ISessionService
    {
        private readonly ILocalStorage _localStorage;
        private readonly IAppSettings _appSettings;
        private readonly IMemoryCache _memoryCache;
        private readonly ICancellationSource _cancellation;
        private readonly IAddInLogger _logger;


        /// <summary>
        /// Set only by CreateSession and passed to the adapter it builds.
        /// </summary>
        private DataHubAdapter.ConnectionSettings _connectionSettings;
        /// <summary>
        /// Stays null until TestConnect has pinged the server.
        /// </summary>
        private Version _serverModelVersion = null;

        public SessionService(ILocalStorage localStorage, IAppSettings appSettings, IMemoryCache memoryCache,
            ICancellationSource cancellation, IAddInLogger logger)
        {
            _localStorage = localStorage;
            _appSettings = appSettings;
            _memoryCache = memoryCache;
            _cancellation = cancellation;
            _logger = logger;
        }

        public Version ServerModelsVersion => _serverModelVersion;

        public bool TestConnect(RennoTra.Models.Connection.ConnectionSettings connectionSettings = null)
        {
            // An explicit argument overrides the container's global settings. If conversion yields
            // null, the method returns false before any logging or network call.
            var settings = (connectionSettings ?? EfirContainer.ConnectionSettings).GetDataHubSettings();
            if(settings == null) return false;
            
            // The system proxy is reported when UseSystemProxySettings is true, or when it is
            // unset and no proxy is configured. Otherwise the proxy host is reported if one is
            // set. The result is null, which interpolates as nothing, when the flag is false and
            // no proxy exists.
            string proxyMsg = 
                (settings.UseSystemProxySettings ?? !settings.HasProxySettings()) ? " используя системные настройки прокси" : 
                settings.HasProxySettings()             ? $" через прокси {settings.ProxyHost}" : 
                                                          null;
            
            _logger.Info($"Настроено соединение с {settings.Host}{proxyMsg}");

            // The client model version is the version of the assembly that defines IFields.
            var localVer = new Version(typeof(IFields).Assembly.GetVersion());
            _localStorage.CheckModelsVersion(localVer);

            var ping = settings.GetPing();
            // The Version constructor throws on text it cannot parse, and that happens here,
            // outside the try block in GetServerVersion.
            _serverModelVersion = new Version(ping.ModelsVersion);
            var (res, serverModels) = GetServerVersion(_serverModelVersion, localVer);
            _logger.Info($"Версии моделей: {serverModels} (сервер), {localVer} (клиент)");
            return res;

        }



        public IClientAdapter CreateSession(ILoginHandler loginHandler, string appVersion, bool refreshToken)
        {
            var connectSettings = EfirContainer.ConnectionSettings.GetDataHubSettings();
            if (connectSettings == null) return null;
            _connectionSettings = connectSettings;
            
            // The timeout comes from the container's AppSettings here, while the state object
            // below uses the injected _appSettings with a fallback of 300 seconds.
            _cancellation.SetTimout(EfirContainer.AppSettings.TimeoutSeconds);
            // Reuses the stored row for this login when one exists, so fields not overwritten
            // below, such as the token, carry over unless refreshToken clears them.
            var l = _localStorage.SessionRepository.GetData("Login=@Login",
                        new Dictionary<string, object> { ["@Login"] = connectSettings.Login }).FirstOrDefault()
                    ?? new SessionRepoModel();
            
            l.Login = connectSettings.Login;
            l.Password = connectSettings.Password;
            l.Host = connectSettings.Host;
            l.ProxyHost = connectSettings.ProxyHost;
            l.ProxyLogin = connectSettings.ProxyLogin;
            l.ProxyPassword = connectSettings.ProxyPassword;
            l.ProxyType = (int) connectSettings.ProxyType;
            l.UseSystemProxySettings = connectSettings.UseSystemProxySettings;

            // The cleared token is saved before the state object is updated, and refreshToken is
            // passed on as well.
            if (refreshToken) l.Token = null;

            _localStorage.SessionRepository.TrySaveData(new[] { l });

            // StateObject is resolved from the container rather than injected, and it is updated
            // before the adapter is built, so the adapter receives it already configured.
            var stateObj = EfirContainer.Container.Resolve<StateObject>();

            stateObj.UpdateStateObject(loginHandler,
                connectSettings, _memoryCache,
                _logger, appVersion,
                TimeSpan.FromSeconds(_appSettings.TimeoutSeconds??300),
                _localStorage.SessionRepository,
                refreshToken);


            return new ClientAdapter(_connectionSettings, _memoryCache,
                _logger, appVersion,
                _appSettings,
                _localStorage.SessionRepository,
                _cancellation, loginHandler, stateObj);
        }
        

        /// <summary>
        /// Returns true with the server version text. A server older than the client logs an error
        /// but still returns true. A null version, or an exception, returns false with a
        /// placeholder text.
        /// </summary>
        private (bool, string) GetServerVersion(Version serverVersion, Version localVersion)
        {
            try
            {
                if (serverVersion == null) return (false, "<ошибка>");
                if (serverVersion < localVersion)
                    _logger.Error(
                        $"Вы используете версию моделей {localVersion}, несовместимую с сервером. Обратитесь в техподдержку.");
                return (true, serverVersion.ToString());
            }
            catch (Exception e)
            {
                _logger.Warn("Не удалось определить версию моделей сервера, надстройка может работать нестабильно. (" +
                             e.FullMessage() + ")");
                return (false, "<ошибка>");
            }
            
        }
    }
}
