using RennoTra;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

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

        /// <summary>
        /// Выполняет каждый запрос отдельно (параллельно, до конца пакета независимо от ошибок) и
        /// собирает ответы и ошибки. Отмена <paramref name="token"/> прекращает запуск оставшихся запросов.
        /// </summary>
        protected async Task<BatchQueryResult<TRequest, TResponse>> FetchEachAsync<TRequest, TResponse>(
            IEnumerable<TRequest> requests, Func<TRequest, Task<IQueryResult<TResponse>>> fetch, CancellationToken token)
        {
            var result = new BatchQueryResult<TRequest, TResponse>();
            await requests.ForEachAsync(async (request, t) =>
            {
                var response = await fetch(request).ConfigureAwait(false);
                lock (result)
                {
                    if (response.Success)
                        result.Values.Add(response.Value);
                    else
                        result.Errors[request] = response.Exception?.Message;
                }
                return true;
            }, token).ConfigureAwait(false);
            return result;
        }
    }
}
