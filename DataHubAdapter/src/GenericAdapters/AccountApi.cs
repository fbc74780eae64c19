using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Account;
using RennoTra.Models;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// Account API
    /// </summary>
    public class AccountApi : BaseAdapter, IAccountApi
    {

        #region Override

        /// <summary>
        /// Requests from this adapter go to the "Account" controller; renaming the value changes
        /// the route used for every call here.
        /// </summary>
        internal override string Controller => "Account";

        #endregion

        #region .ctor

        /// <summary> .ctor </summary>
        /// <param name="adapter">Адаптер</param>
        /// <param name="cache">Кэш данных</param>
        /// <param name="cancellation">Источник сигнала отмены операций</param>
        public AccountApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
        {
        }
        #endregion

        #region Public Methods

        /// <summary>Отобразить данные о подписке</summary>
        /// <returns>Данные о подписке</returns>
        public Task<IQueryResult<SubscriptionResponse>> SubscriptionAsync() => Client.Post<SubscriptionResponse>("Subscription", DefaultToken, null);

        #endregion
    }
}
