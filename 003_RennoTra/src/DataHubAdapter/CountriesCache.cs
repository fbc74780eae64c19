/*
 * Serves country records through the BaseSqliteCache base. GetDataFromRepo reads rows from the
 * local repository by a condition string, and GetDataFromDhAsync fetches the country list from the
 * updater that the injected factory returns. Both paths map their rows to CountriesFieldsEx with
 * the base's Mapper. IdFields hands the base a fixed set of country columns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Dictionary;
using RennoTra;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;

namespace DataHubAdapter
{
	public class CountriesCache : BaseSqliteCache<CountriesFieldsEx>, ICountriesCache
	{
		private readonly ICountriesRepository _repository;
		/// <summary>
		/// Held as the general ICacheUpdater factory, so GetDataFromDhAsync must cast each result
		/// back to ICountriesCacheUpdater.
		/// </summary>
		private readonly System.Func<ICacheUpdater> _cacheUpdater;

		public CountriesCache(ICountriesRepository repository, IEfirMapper mapper, IAddInLogger logger, System.Func<ICountriesCacheUpdater> cacheUpdater) : base(cacheUpdater, mapper, logger)
		{
			_repository = repository;
			_cacheUpdater = cacheUpdater;
		}

		public CacheType CacheType { get; } = CacheType.CountriesCache;

		public override IEnumerable<CacheIdField> IdFields => _idFields;

		protected override IEnumerable<CountriesFieldsEx> GetDataFromRepo(string condition)
		{
			return _repository.GetData(condition).MapTo<CountriesFieldsEx>(Mapper);
		}

		protected override async Task<IEnumerable<CountriesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
		{
			// With no connection the remote call is skipped and an empty array is returned.
			if (CacheState == CacheState.NoConnection)
				return new CountriesFieldsEx[] { };

			// The requested codes are ignored, and the full country list is requested.
			var result = await ((ICountriesCacheUpdater)_cacheUpdater()).SelectCountriesAsync().ValueOrThrow();
			return result.MapTo<CountriesFieldsEx>(Mapper);
		}

		private static readonly CacheIdField[] _idFields =
{
				new CacheIdField("country_id", true, false),
				new CacheIdField("code_rus", true, false),
				new CacheIdField("code_eng"),
				new CacheIdField("code2_eng"),
				new CacheIdField("gov_fininst_id", true, false),
				new CacheIdField("currency_code"),
				new CacheIdField("shortname_rus")
		};
	}
}
