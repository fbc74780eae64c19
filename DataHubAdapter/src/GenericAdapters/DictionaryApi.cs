/*
 * Reads reference lists from the "Dictionary" controller: commodity codes, countries, currencies,
 * liter lists and emitent and fintool categories. Whole small lists go through the base
 * AddAllToCache helper, and paged lists go through AllPagesFetcher.FetchAllPages. LiterListAsync
 * keeps its own entries in the shared IMemoryCache, keyed by filter. GetCommodityCode is a
 * synchronous lookup built on GetCommodityCodesAsync and serialized by a private lock.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Dictionary;
using Efir.DataHub.Models.Requests.V2.Info;
using EmitentCategoryFields = Efir.DataHub.Models.Models.Dictionary.EmitentCategoryFields;
using FintoolCategoryFields = Efir.DataHub.Models.Models.Dictionary.FintoolCategoryFields;

namespace DataHubAdapter.GenericAdapters
{
	public class DictionaryApi : BaseAdapter, IDictionaryApi
	{
		/// <summary>
		/// This is kept here because LiterListAsync reads and writes the cache directly rather than
		/// through the base helpers.
		/// </summary>
		private readonly IMemoryCache _cache;

		internal override string Controller => "Dictionary";

		/// <summary>
		/// Only GetCommodityCode uses this lock, so concurrent callers of that method on one
		/// instance wait for one another.
		/// </summary>
		private object _commoditiesLock = new object();

		public DictionaryApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
		{
			_cache = cache;
		}

		#region Commodities

		public CommodityCodeFields GetCommodityCode(string userCode)
		{
			// The alias is rewritten before the lookup, so "CNG" returns the entry whose UserCode
			// matches "GAS".
			if (userCode.EqualsInvariant("CNG")) userCode = "GAS";
			lock (_commoditiesLock)
			{
				// Blocks inside the lock until the code list is returned. The thread-pool hop
				// keeps the caller's synchronization context out of the await.
				var codesResult = Task.Run(async () => await this.GetCommodityCodesAsync()).Result;
				// Returns null when the fetch fails and also when no UserCode matches. If several
				// entries match, FirstOrDefault returns the first.
				return codesResult.Fail
					? null
					: (codesResult.Value).FirstOrDefault(v => v.UserCode.EqualsInvariant(userCode));
			}
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CommodityCodeFields>>> GetCommodityCodesAsync()
		{
			// Uses the AddAllToCache overload that takes no request, paired with Client.Get
			// instead of Post.
			return AddAllToCache("CommodityCodes", DefaultToken, Client.Get<System.Collections.Generic.IEnumerable<CommodityCodeFields>>, nameof(GetCommodityCodesAsync));
		}

		#endregion

		#region api/Countries

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CountriesFields>>> CountriesAsync()
		{
			// The filter is fixed, so only rows with a country_id are requested.
			return AddAllToCache("Countries", DefaultToken, new CountriesRequest { Filter = "country_id is not null" }, Client.Post<System.Collections.Generic.IEnumerable<CountriesFields>>, nameof(CountriesAsync));
		}

		public Task<IQueryResult<System.Collections.Generic.IEnumerable<CurrenciesWithKkvFields>>> CurrenciesAsync(CurrenciesRequest request)
		{
			// Paged like the report lists, with no cache lookup, so every call goes through the
			// fetcher again.
			return AllPagesFetcher.FetchAllPages<CurrenciesRequest, CurrenciesWithKkvFields>(request, async (page) =>
			{
				return await Client.Post<System.Collections.Generic.IEnumerable<CurrenciesWithKkvFields>>("Currencies", DefaultToken, page);
			});
		}

		/// <summary>
		/// The cache key includes the filter, so each filter's successful result is cached
		/// separately until the entry is evicted.
		/// </summary>
		public async Task<IQueryResult<System.Collections.Generic.IEnumerable<LiterListFields>>> LiterListAsync(string filter = null)
		{
			// For example, a null filter gives "DictionaryApi.LiterListAsync" and "RU" gives
			// "DictionaryApi.LiterListAsync:RU". An empty filter gives a key ending in ":", which
			// is distinct from the null key.
			string key = filter == null ? "DictionaryApi.LiterListAsync" : "DictionaryApi.LiterListAsync:" + filter;
			// The as-cast yields null both for a missing entry and for an entry of another type,
			// and either case falls through to a fresh fetch.
			var result = _cache.GetItem(key) as IQueryResult<System.Collections.Generic.IEnumerable<LiterListFields>>;
			if (result != null)
			{
				return result;
			}
			result = await AllPagesFetcher.FetchAllPages<LiterListRequest, LiterListFields>(new LiterListRequest
			{
				Filter = filter
			}, async (page) =>
			{
				return await Client.Post<System.Collections.Generic.IEnumerable<LiterListFields>>("LiterList", DefaultToken, page);
			});
			// Only successful results are stored, so a failed fetch is retried on the next call
			// instead of being served from the cache.
			if (result.Success)
			{
				_cache.Add(key, result);
			}
			return result;
		}

		[Cacheable]
		public Task<IQueryResult<System.Collections.Generic.IEnumerable<EmitentCategoryFields>>> EmitentCategoryAsync()
		{
			return AllPagesFetcher.FetchAllPages<EmitentCategoryRequest, EmitentCategoryFields>(new EmitentCategoryRequest(), async (page) =>
			{
				// AddToCache is applied to each page request inside the fetcher, not to the
				// combined result. The three category methods below follow the same pattern, each
				// with its own name and path.
				return await AddToCache("emitent-category", DefaultToken, page, Client.Post<System.Collections.Generic.IEnumerable<EmitentCategoryFields>>, nameof(EmitentCategoryAsync));
			});
		}

		[Cacheable]
		public Task<IQueryResult<System.Collections.Generic.IEnumerable<FintoolCategoryFields>>> FintoolCategoryAsync()
		{
			return AllPagesFetcher.FetchAllPages<FintoolCategoryRequest, FintoolCategoryFields>(new FintoolCategoryRequest(), async (page) =>
			{
				return await AddToCache("fintool-category", DefaultToken, page, Client.Post<System.Collections.Generic.IEnumerable<FintoolCategoryFields>>, nameof(FintoolCategoryAsync));
			});
		}

		[Cacheable]
		public Task<IQueryResult<System.Collections.Generic.IEnumerable<EmitentTypeCategoryFields>>> EmitentTypeCategoryAsync()
		{
			return AllPagesFetcher.FetchAllPages<EmitentTypeCategoryRequest, EmitentTypeCategoryFields>(new EmitentTypeCategoryRequest(), async (page) =>
			{
				return await AddToCache("emitent-type-category", DefaultToken, page, Client.Post<System.Collections.Generic.IEnumerable<EmitentTypeCategoryFields>>, nameof(EmitentTypeCategoryAsync));
			});
		}

		[Cacheable]
		public Task<IQueryResult<System.Collections.Generic.IEnumerable<FintoolTypeCategoryFields>>> FintoolTypeCategoryAsync()
		{
			return AllPagesFetcher.FetchAllPages<FintoolTypeCategoryRequest, FintoolTypeCategoryFields>(new FintoolTypeCategoryRequest(), async (page) =>
			{
				return await AddToCache("fintool-type-category", DefaultToken, page, Client.Post<System.Collections.Generic.IEnumerable<FintoolTypeCategoryFields>>, nameof(FintoolTypeCategoryAsync));
			});
		}
		#endregion
	}
}
