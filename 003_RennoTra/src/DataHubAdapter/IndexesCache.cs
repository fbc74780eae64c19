/*
 * Serves index records through the BaseSqliteCache base. The requested codes, checked against
 * IdFields, become a list of filtered IndexesCacheRequest objects. AllPagesFetcher then runs each
 * request through the updater's SelectIndexesAsync and collects every page. Local reads go through
 * the repository by a condition string. GetCacheItemsAsync does not touch the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;

namespace DataHubAdapter
{
	public class IndexesCache : BaseSqliteCache<IndexesFieldsEx>, IIndexesCache
	{
		private readonly IIndexesRepository _repository;
		private readonly IEfirMapper _mapper;
		private readonly System.Func<ICacheUpdater> _cacheUpdater;

		public IndexesCache(IIndexesRepository repository, IEfirMapper mapper, IAddInLogger logger, System.Func<IIndexesCacheUpdater> cacheUpdater)
			: base(cacheUpdater, mapper, logger)
		{
			_repository = repository;
			_mapper = mapper;
			_cacheUpdater = cacheUpdater;
		}

		/// <summary>
		/// Each access calls the factory again and casts its result.
		/// </summary>
		private IIndexesCacheUpdater CacheUpdater => (IIndexesCacheUpdater)_cacheUpdater();

		public CacheType CacheType { get; } = CacheType.IndexesCache;

		public override IEnumerable<CacheIdField> IdFields => _idFields;

		/// <summary>
		/// Returns a finished, empty result without reading the cache or the updater.
		/// </summary>
		public Task<IQueryResult<IEnumerable<IndexesFieldsEx>>> GetCacheItemsAsync(ICacheRequest request)
		{
			return Task.FromResult<IQueryResult<IEnumerable<IndexesFieldsEx>>>(QueryResult.FromResult<IndexesFieldsEx>(Enumerable.Empty<IndexesFieldsEx>()));
		}

		protected override async Task<IEnumerable<IndexesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
		{
			// Every filter set built from IdFields and codes, with 25000 as the size argument,
			// becomes one request.
			var indexesCacheRequests = CacheFilterExt.GetFilterSetAjusted(IdFields, codes, 25000)
													.Select(f => new IndexesCacheRequest { filter = f })
													.ToList();
			// When no filters result, no remote call is made.
			if (!indexesCacheRequests.Any())
				return Enumerable.Empty<IndexesFieldsEx>();
			
			// The combined pages are unwrapped by ValueOrThrow, with this method's name passed
			// along.
			var allResults = await AllPagesFetcher.FetchAsync(indexesCacheRequests, CacheUpdater.SelectIndexesAsync)
												.ValueOrThrow(nameof(GetDataFromDhAsync)); 
			
			return allResults.MapTo<IndexesFieldsEx>(_mapper);
		}

		protected override IEnumerable<IndexesFieldsEx> GetDataFromRepo(string condition)
		{
			return _repository.GetData(condition).MapTo<IndexesFieldsEx>(_mapper);
		}

		private static readonly CacheIdField[] _idFields =
		{
				new ("fintoolid", true, false),
				new ("id_iss", true, false),
				new ("isincode", false, false),
				new ("enickname", false, false),
		};
	}
}
