/*
 * Serves instrument records of type DfaCommonDataFieldsEx through the BaseSqliteCache base. Reads
 * from the local repository are filtered by a condition string. Refreshes ask the injected updater
 * for its common data as a whole. Both sources are mapped with the stored mapper. IdFields exposes
 * four instrument columns to the base.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RennoTra;
using RennoTra.Caches;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;

namespace DataHubAdapter
{
	public class DfaInstrumentsCache : BaseSqliteCache<DfaCommonDataFieldsEx>, IDfaInstrumentsCache
	{
		private readonly IDfaInstrumentsRepository _repository;
		private readonly IEfirMapper _mapper;
		/// <summary>
		/// Unlike the country and currency caches, the factory keeps its specific updater type, so
		/// no cast is needed.
		/// </summary>
		private readonly System.Func<IDfaInstrumentsCacheUpdater> _cacheUpdater;

		public DfaInstrumentsCache(IDfaInstrumentsRepository repository, IEfirMapper mapper, IAddInLogger logger,
			System.Func<IDfaInstrumentsCacheUpdater> cacheUpdater) : base(cacheUpdater, mapper, logger)
		{
			_repository = repository;
			_mapper = mapper;
			_cacheUpdater = cacheUpdater;
		}

		public CacheType CacheType { get; } = CacheType.DfaInstruments;

		public override IEnumerable<CacheIdField> IdFields => _idFields;

		protected override IEnumerable<DfaCommonDataFieldsEx> GetDataFromRepo(string condition)
		{
			return _repository.GetData(condition).MapTo<DfaCommonDataFieldsEx>(_mapper);
		}

		 protected override async Task<IEnumerable<DfaCommonDataFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
		 {
			 // With no connection the remote call is skipped and an empty array is returned.
			 if (CacheState == CacheState.NoConnection)
				 return new DfaCommonDataFieldsEx[] { };

			 // The requested codes are ignored; SelectCommonDataAsync gets null and its whole
			 // result is mapped.
			 var result = await _cacheUpdater().SelectCommonDataAsync(null).ValueOrThrow();
			 return result.MapTo<DfaCommonDataFieldsEx>(_mapper);
		 }

		private static readonly CacheIdField[] _idFields =
		{
			new ("Fintoolid", true, false),
			new ("IsinCode", false, false, null, null, false, false, "Isin"),
			new ("RegCode", false, false, null, null, false, false),
			new ("ShortNameRus", false, true, null, null, false, false, null),
		};
	}
}
