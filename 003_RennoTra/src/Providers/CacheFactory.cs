/*
 * Builds typed caches for several kinds of reference data together with the updaters that refill
 * them, and keeps both in static collections shared by every instance. The constructor fills the
 * updater list first, giving each updater a lambda that fetches its cache through GetCache, and
 * then fills the cache map, giving each cache a lambda that fetches its updater through
 * GetCacheUpdater. Because these links are lambdas, neither lookup runs until both collections are
 * filled. Callers reach caches by interface type, by CacheType or by cached item type. ClearCaches
 * empties memory, drops local storage tables, or both, and resets the matching states and
 * updaters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading.Tasks;

using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Caches;
using RennoTra.LocalStorage;

using DataHubAdapter;
using DataHubAdapter.GenericAdapters;

using Efir.DataHub.Models.Models;

namespace RennoTra.Providers
{
	public class CacheFactory
	{
		/// <summary>
		/// Static, so every CacheFactory instance shares one set of caches and updaters; a new
		/// instance replaces both the caches and the updaters.
		/// </summary>
		private static readonly ConcurrentDictionary<Type, ITypedCache> _caches;
		/// <summary>
		/// Cleared by each constructor call before it adds its own updaters, so GetCacheUpdater
		/// returns the updater of the latest instance.
		/// </summary>
		private static readonly List<ICacheUpdater> _updaters;

		/// <summary>
		/// The shown code uses this only inside the API factory lambdas, so construction itself
		/// creates no API client.
		/// </summary>
		private readonly IClientAdapter _session;
		private readonly IAddInLogger _logger;
		private readonly IEfirMapper _mapper;
		private readonly ILocalStorage _localStorage;
		/// <summary>
		/// Touched here only by ClearCaches, for CacheType.All and CacheType.Memory.
		/// </summary>
		private readonly IMemoryCache _memoryCache;


		static CacheFactory()
		{
			_caches = new ConcurrentDictionary<Type, ITypedCache>();
			_updaters = new List<ICacheUpdater>();
		}

		/// <summary>
		/// The MOEX provider is not stored; only the futures and options caches receive it.
		/// </summary>
		public CacheFactory(
			IClientAdapter session,
			IAddInLogger logger,
			IEfirMapper mapper,
			ILocalStorage localStorage,
			IMemoryCache memoryCache,
			IMoexProvider moexProvider)
		{
			_session = session;
			_logger = logger;
			_mapper = mapper;
			_localStorage = localStorage;
			_memoryCache = memoryCache;


			// Without the clear, lookups by exact type would find an earlier instance's updater,
			// whose API lambdas capture that instance's session.
			_updaters.Clear();
			// The cache is passed as a lambda because the caches are created only further down,
			// after every updater exists.
			_updaters.Add(new CompanyCacheUpdater(() => GetCache<ICompaniesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<DataHubAdapter.GenericAdapters.BridaZoApi>()));

			_updaters.Add(new FintoolCacheUpdater(() => GetCache<IFinToolCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<InfoApi>(),
				() => _session.CreateApi<DataHubAdapter.GenericAdapters.BridaZoApi>()));

			_updaters.Add(new MoexSecuritiesCacheUpdater(() => GetCache<IMoexSecuritiesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<MoexApi>()));

			_updaters.Add(new CurrenciesCacheUpdater(() => GetCache<ICurrenciesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<DictionaryApi>()));

			_updaters.Add(new CountriesCacheUpdater(() => GetCache<ICountriesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<DictionaryApi>()));


			_updaters.Add(new OptionsCacheUpdater(() => GetCache<IOptionsCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<MoexApi>()));

			_updaters.Add(new FuturesCacheUpdater(() => GetCache<IFuturesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<MoexApi>()));

			_updaters.Add(new IndexesCacheUpdater(() => GetCache<IIndexesCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<IndicatorApi>()));

			_updaters.Add(new TradingInstrumentsCacheUpdater(() => GetCache<ITradingInstrumentsCache>(),
				_localStorage, 
				_logger,
				() => _session.CreateApi<InfoApi>()));

			_updaters.Add(new RuPriceSecuritiesCacheUpdater(() => GetCache<IRuPriceSecuritiesCache>(),
				_localStorage, 
				_logger,
				() => _session.CreateApi<RuPriceApi>()));

			_updaters.Add(new DfaInstrumentsCacheUpdater(() => GetCache<IDfaInstrumentsCache>(),
				_localStorage,
				_logger,
				() => _session.CreateApi<DfaApi>()));

			// Takes no cache lambda and has no entry in _caches, so GetCache(CacheType) cannot
			// return a cache for it.
			_updaters.Add(new CalendarCacheUpdater(() => _session.CreateApi<InfoApi>(),
				_localStorage, 
				_logger));

			// After this clear, each TryAdd below adds a key that is not yet present, so every
			// interface maps to the cache built by this instance.
			_caches.Clear();

			// Keys are the interfaces, not the concrete classes, so GetCache<IFinToolCache>()
			// finds this entry but GetCache<FintoolCache>() returns null.
			_caches.TryAdd(typeof(IFinToolCache),
				new FintoolCache(_localStorage.FintoolsRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<FintoolCacheUpdater>()));
			_caches.TryAdd(typeof(ICompaniesCache),
				new CompaniesCache(_localStorage.CompaniesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<CompanyCacheUpdater>()));
			_caches.TryAdd(typeof(IIndexesCache),
				new IndexesCache(_localStorage.IndexesRepository,
				mapper,
				_logger,
				() => GetCacheUpdater<IndexesCacheUpdater>()));

			_caches.TryAdd(typeof(ICurrenciesCache),
				new CurrenciesCache(_localStorage.CurrenciesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<CurrenciesCacheUpdater>()));
			_caches.TryAdd(typeof(ICountriesCache),
				new CountriesCache(_localStorage.CountriesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<CountriesCacheUpdater>()));

			_caches.TryAdd(typeof(IFuturesCache),
				new FuturesCache(_localStorage.FuturesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<FuturesCacheUpdater>(),
				moexProvider));
			_caches.TryAdd(typeof(IMoexSecuritiesCache),
				new MoexSecuritiesCache(_localStorage.MoexSecuritiesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<MoexSecuritiesCacheUpdater>()));
			_caches.TryAdd(typeof(ITradingInstrumentsCache),
				new TradingInstrumentsCache(_localStorage.TradingInstrumentsRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<TradingInstrumentsCacheUpdater>()));

			_caches.TryAdd(typeof(IOptionsCache),
				new OptionsCache(_localStorage.OptionsRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<OptionsCacheUpdater>(),
				moexProvider));
			_caches.TryAdd(typeof(IRuPriceSecuritiesCache),
				new RuPriceSecuritiesCache(_localStorage.RuPriceSecuritiesRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<RuPriceSecuritiesCacheUpdater>()));

			_caches.TryAdd(typeof(IDfaInstrumentsCache),
				new DfaInstrumentsCache(_localStorage.DfaInstrumentsRepository,
				_mapper,
				_logger,
				() => GetCacheUpdater<DfaInstrumentsCacheUpdater>()));

			// Fire-and-forget preload: the constructor returns before ids are loaded, and an
			// exception inside the task is not observed here.
			Task.Run(() => _caches.ForEach(v => v.Value.LoadPrimaryIds()));
		}

		/// <summary>
		/// Matches the exact runtime type, so a subclass of T is not returned; the result is null
		/// when no such updater is registered, as before any instance has been constructed.
		/// </summary>
		public T GetCacheUpdater<T>() where T : class
			=> _updaters.FirstOrDefault(v => v.GetType() == typeof(T)) as T;

		public T GetCache<T>() where T : class, ITypedCache
			=> _caches.GetValueOrDefault(typeof(T)) as T;

		/// <summary>
		/// Memory empties the memory cache and each cache's contents but leaves CacheState,
		/// updaters and tables alone. A single type such as Fintools skips the memory block and
		/// resets and drops only that one table. All does both steps for every cache.
		/// </summary>
		public void ClearCaches(CacheType cacheType = CacheType.All)
		{
			if (cacheType == CacheType.All || cacheType == CacheType.Memory)
			{
				_memoryCache.Clear();
				_caches.ForEach(v =>
				{
					v.Value.Clear();
					// For Memory, returning here is what keeps the loaded state and the updater
					// progress.
					if (cacheType == CacheType.Memory)
						return;
					v.Value.CacheState = CacheState.Unloaded;
					// Updaters are paired with caches by CacheType, so an updater whose CacheType
					// matches no cache is not reset here.
					_updaters.FirstOrDefault(u => u.CacheType == v.Value.CacheType)?.Reset();
				});

			}

			var repoSettings = _localStorage.RepoSettingsRepository;

			// Marks the cache and updater whose CacheType equals the requested cacheType, removes
			// the stored last-update record for the table, then drops the table. Exceptions are
			// logged and swallowed, so a failure on one table does not stop the calls that follow.
			void ClearLocalStorage(IRepository repository)
			{
				try
				{
					var typedCache = _caches.Values.FirstOrDefault(v => v.CacheType == cacheType);
					if (typedCache != null)
						typedCache.CacheState = CacheState.Unloaded;
					_updaters.FirstOrDefault(v => v.CacheType == cacheType)?.Reset();
					repoSettings.DeleteLastUpdate(repository.RepoTableName);
					repository.DropTable();
				}
				catch(Exception ex)
				{
					_logger.Error(ex.FullMessage());
				}
			};

			if (cacheType == CacheType.All || cacheType == CacheType.Fintools)
				ClearLocalStorage(_localStorage.FintoolsRepository);
			// Emitents maps to the companies repository; every other branch pairs a CacheType with
			// the repository of the same data.
			if (cacheType == CacheType.All || cacheType == CacheType.Emitents)
				ClearLocalStorage(_localStorage.CompaniesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.Indexes)
				ClearLocalStorage(_localStorage.IndexesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.Currencies)
				ClearLocalStorage(_localStorage.CurrenciesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.Countries)
				ClearLocalStorage(_localStorage.CountriesRepository);

			if (cacheType == CacheType.All || cacheType == CacheType.MoexFutures)
				ClearLocalStorage(_localStorage.FuturesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.MoexSecurities)
				ClearLocalStorage(_localStorage.MoexSecuritiesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.TradingInstruments)
				ClearLocalStorage(_localStorage.TradingInstrumentsRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.MoexOptions)
				ClearLocalStorage(_localStorage.OptionsRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.RuPriceSecurities)
				ClearLocalStorage(_localStorage.RuPriceSecuritiesRepository);
			if (cacheType == CacheType.All || cacheType == CacheType.DfaInstruments)
				ClearLocalStorage(_localStorage.DfaInstrumentsRepository);
		}


		/// <summary>
		/// Finds a cache whose class's base type has a first generic argument accepted by
		/// EqualityTypes, and returns that cache's CacheType. The result is null when nothing
		/// matches or the match is not IUpdateableCache. Every cache class must have a generic base
		/// type, or First throws. If several caches match, which one is returned is not fixed.
		/// </summary>
		public CacheType? GetCacheType<TCacheItem>() =>
			(_caches.Values.FirstOrDefault(cache => EqualityTypes<TCacheItem>(
				cache.GetType().BaseType.GenericTypeArguments.First(), typeof(TCacheItem))) as IUpdateableCache)?.CacheType;

		/// <summary>
		/// Walks up from the checked type through its base classes until one of them is assignable
		/// from the cache's item type. For example, if TCacheItem derives from the item type X,
		/// TCacheItem fails and X then succeeds. The walk stops with false at null, PagingBase,
		/// CounterBase or object.
		/// </summary>
		private static bool EqualityTypes<TCacheItem>(Type cacheItemType, Type checkItemType)
		{
			if(checkItemType == null
				|| checkItemType == typeof(PagingBase) 
				|| checkItemType == typeof(CounterBase)
				|| checkItemType == typeof(object))
				return false;
			if(checkItemType.IsAssignableFrom(cacheItemType))
				return true;
			return EqualityTypes<TCacheItem>(cacheItemType, checkItemType?.BaseType);
		}
		

		/// <summary>
		/// All, Memory and any value without a case reach the default branch and throw.
		/// </summary>
		public ITypedCache GetCache(CacheType cacheType)
		{
			switch (cacheType)
			{
				case CacheType.Fintools:
					return GetCache<IFinToolCache>();
				case CacheType.Emitents:
					return GetCache<ICompaniesCache>();
				case CacheType.Indexes:
					return GetCache<IIndexesCache>();
				case CacheType.Currencies:
					return GetCache<ICurrenciesCache>();
				case CacheType.Countries:
					return GetCache<ICountriesCache>();
				case CacheType.MoexFutures:
					return GetCache<IFuturesCache>();
				case CacheType.MoexSecurities:
					return GetCache<IMoexSecuritiesCache>();
				case CacheType.TradingInstruments:
					return GetCache<ITradingInstrumentsCache>();
				case CacheType.MoexOptions:
					return GetCache<IOptionsCache>();
				case CacheType.RuPriceSecurities:
					return GetCache<IRuPriceSecuritiesCache>();
				case CacheType.DfaInstruments:
					return GetCache<IDfaInstrumentsCache>();
				default:
					throw new ArgumentException("Указан неподдерживаемый тип кэша");
			}
		}

		/// <summary>
		/// ToArray copies the values, so a later Clear does not change what the caller enumerates.
		/// </summary>
		public IEnumerable<ITypedCache> GetAll()
			=> _caches.Values.ToArray();
	}
}
