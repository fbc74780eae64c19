/*
 * Keeps one connection's state: its settings, the current HttpClient, the authorization flag and a
 * token mirrored to the session repository under the current login. UpdateStateObject has to run
 * first, because the Token property and the logon read the settings, repository, cache and logger
 * that it stores. LogonAsync reuses a token that is still valid or logs in again under a one-slot
 * semaphore. Success swaps in an authorized HttpClient, clears the cache and notifies the login
 * handler; failure marks the token invalid.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.LocalStorage;

namespace DataHubAdapter
{
    public class StateObject
    {
        #region Поля

        /// <summary>
        /// Allows one login at a time per instance.
        /// </summary>
        private SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

        private ILoginHandler _loginHandler;

        private string _appVersion;

        private IMemoryCache _cache;

        private TimeSpan _timeout;

        private IAddInLogger _logger;

        #endregion

        #region Свойства

        public ConnectionSettings ConnectionSettings { get; private set; }

        public HttpClient HttpClient { get; private set; }

        public bool Authorized { get; private set; }

        private ISessionRepository _sessionRepository;

        /// <summary>
        /// In-memory copy of the token; while it is null, the next read of Token loads it from the
        /// repository again.
        /// </summary>
        private Token _token;

        public virtual Token Token
        {
            get
            {
                if (_token == null)
                {
                    // Single quotes in the login are doubled so the login can sit inside the
                    // quoted filter. With no stored row, the token is built from null.
                    var data = _sessionRepository.GetData($"Login='{ConnectionSettings.Login?.Replace("'", "''")}'").FirstOrDefault();
                    _token = new Token(data?.Token);
                }

                return _token;
            }
            set
            {
                _token = value;
                // The setter writes the token only into an existing repository row for this login;
                // with no row, the token lives in memory alone.
                var model = _sessionRepository.GetData($"Login='{ConnectionSettings.Login?.Replace("'", "''")}'").FirstOrDefault();
                if (model != null)
                {
                    // Null stores null and Token.Invalid stores an empty string, because ToString
                    // returns the raw string.
                    model.Token = value?.ToString();
                    _sessionRepository.TrySaveData(new[] { model });
                }
            }
        }
        #endregion
        public void UpdateStateObject(ILoginHandler loginHandler,
            ConnectionSettings settings,
            IMemoryCache cache,
            IAddInLogger logger,
            string appVersion,
            TimeSpan timeout,
            ISessionRepository sessionRepository,
            bool refreshToken)
        {
            _timeout = timeout;
            _loginHandler = loginHandler;
            _cache = cache;
            _logger = logger;
            _appVersion = appVersion;
            _sessionRepository = sessionRepository;


            ConnectionSettings = settings;

            if (refreshToken)
            {
                // Goes through the setter, so the stored row is cleared as well and the next read
                // rebuilds the token from that null.
                Token = null;
            }
            // Starts unauthorized; only OnSuccess replaces this with a client built from the
            // token.
            HttpClient = settings.GetUnauthorizedHttpClient();
        }

        public async Task<bool> Reconnect()
        {
            // Without host settings, no login is attempted and the result is false.
            if (!ConnectionSettings.HasHostSettings())
            {
                return false;
            }

            return await LogonAsync().ConfigureAwait(false);
        }

        public Task<bool> IsValidAsync()
        {
            // Checks the local clock first and falls back to the time returned by GetUtcNowAsync.
            return Token.IsValidOnAnyAsync(DateTime.Now, GetUtcNowAsync);
        }

        public async Task<bool> LogonAsync()
        {
            // This fast path runs outside the semaphore and outside the try block, so an exception
            // from OnSuccess here reaches the caller instead of invalidating the token.
            if (await IsValidAsync().ConfigureAwait(false))
            {
                return await OnSuccess();
            }
            await _semaphore.WaitAsync().ConfigureAwait(false);
            try
            {
                // Re-checked after waiting, because another caller may have logged in while this
                // one was blocked.
                if (await IsValidAsync().ConfigureAwait(false))
                {
                    return await OnSuccess();
                }

                // The login call uses a client built over this state object with the stored
                // timeout.
                var apiClient = new AsyncApiClient(this, _logger, _timeout);

                var loginResult = await apiClient.Post<Efir.DataHub.Models.Models.Account.LoginResponse>("Account/Login",
                    CancellationToken.None,
                    new LoginRequestExtended
                    {
                        login = ConnectionSettings.Login,
                        password = ConnectionSettings.Password,
                        app = _appVersion
                    }).ConfigureAwait(false);

                if (loginResult.Fail)
                {
                    // Marks the token invalid in memory and in the stored row, so later reads see
                    // an empty token instead of the old one.
                    Token = Token.Invalid;

                    _logger.ErrorException(string.Empty, loginResult.Exception);

                    return false;
                }

                Token = new Token(loginResult.Value.Token);

                // A token returned by the login can still fail the time-window check or fail to
                // parse as a JWT. In that case OnSuccess is skipped and Authorized is cleared.
                if (await IsValidAsync().ConfigureAwait(false))
                {
                    return await OnSuccess();
                }

                Authorized = false;

                return false;
            }
            catch (Exception)
            {
                // Any exception inside the try, whether from the login post or from OnSuccess,
                // ends as an invalid token and false.
                Token = Token.Invalid;

                return false;
            }
            finally
            {
                // Released on every path, so a failed or throwing login does not block later ones.
                _semaphore.Release();
            }
        }

        public async Task<DateTime> GetUtcNowAsync()
        {
            // Builds a client through GetUnauthorizedHttpClient, independent of the current
            // HttpClient, to read the time.
            return await ConnectionSettings.GetUnauthorizedHttpClient().GetUtcNowAsync().ConfigureAwait(false);
        }

        private async Task<bool> OnSuccess()
        {
            Authorized = true;

            // The client is rebuilt from the current token on every success, including the fast
            // path when the token was already valid.
            HttpClient = await ConnectionSettings.GetHttpClient(Token).ConfigureAwait(false);

            // Clears the whole cache on every successful logon, including repeated logons with an
            // unchanged token.
            _cache.Clear();
            // The handler is optional; a null handler is skipped.
            _loginHandler?.OnLogin(ConnectionSettings.Login);
            return true;
        }
    }
}
