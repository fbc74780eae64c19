/*
 * Feeds the indexes cache from the indicator API. It asks for the whole list when no previous
 * update time is given, and otherwise only for entries whose fintoolid is above the largest id
 * already stored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Indicator;

namespace RennoTra.Caches
{
    internal class IndexesCacheUpdater : BaseCacheUpdater<ListFields>, IIndexesCacheUpdater
    {
        private readonly Func<IIndicatorApi> _indicatorApi;
        private readonly ILocalStorage _storage;

        public IndexesCacheUpdater(
            Func<ITypedCache> cache, 
            ILocalStorage storage, 
            IAddInLogger logger,
            Func<IIndicatorApi> indicatorApi) 
            : base(cache, storage, logger)
        {
            _indicatorApi = indicatorApi;
            _storage = storage;
        }

        /// <summary>
        /// Only the request's filter reaches ListAsync. Its result is returned unchanged, with no
        /// sorting or cast.
        /// </summary>
        public Task<IQueryResult<IEnumerable<ListFields>>> SelectIndexesAsync(IndexesCacheRequest request) 
            => _indicatorApi.Invoke().ListAsync(request.filter);

        protected override Task<IQueryResult<IEnumerable<ListFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            if (!lastUpdate.HasValue)
            {
                return SelectIndexesAsync(new IndexesCacheRequest());
            }

            // If GetMaxId returns 120, the filter is "fintoolid > 120", so lastUpdate itself is
            // never sent.
            var maxIndexId = _storage.IndexesRepository.GetMaxId();
            return SelectIndexesAsync(new IndexesCacheRequest { filter = $"fintoolid > {maxIndexId}" });

        }
    }
}
