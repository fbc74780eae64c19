using RennoTra;
using RennoTra.Models;
using System.Net.Http;
using System.Threading;

namespace DataHubAdapter
{
    public abstract partial class BaseAdapter
    {
        private readonly IMemoryCache _cache;
        private readonly ICancellationSource _cancellation;

        internal abstract string Controller { get; }

        /// <summary>
        /// Способ выполнения METHOD-запросов DataHub
        /// </summary>
        internal IDataHubAdapter Client { get; }

        internal BaseAdapter(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation)
        {
            // Controller is abstract and is read inside the base constructor, so the override must
            // not depend on fields of the derived class.
            Client = new ControllerBoundClient(client, Controller);
            _cache = cache;
            _cancellation = cancellation;
        }

        /// <summary>
        /// Нужен ли вход перед каждым запросом
        /// </summary>
        internal virtual bool NeedsLogon => true;

        /// <summary>
        /// A new token is fetched on each read, so every call follows the current cancellation
        /// source.
        /// </summary>
        protected CancellationToken DefaultToken => _cancellation.GetToken();
    }
}
