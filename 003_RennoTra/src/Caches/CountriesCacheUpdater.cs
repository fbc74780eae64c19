/*
 * Supplies the country dictionary to the base updater, loading it in full only while the
 * repository is empty or has no recorded last update.
 */
using System;
using System.Linq;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using System.Collections.Generic;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Dictionary;

namespace RennoTra.Caches
{
    class CountriesCacheUpdater : BaseCacheUpdater<CountriesFields>, ICountriesCacheUpdater
    {
        private readonly Func<IDictionaryApi> _dictionaryApi;

        public CountriesCacheUpdater(Func<ITypedCache> cache, ILocalStorage storage, IAddInLogger logger, Func<IDictionaryApi> dictionaryApi) 
            : base(cache, storage, logger)
        {
            _dictionaryApi = dictionaryApi;
        }

        public Task<IQueryResult<IEnumerable<CountriesFields>>> SelectCountriesAsync() => _dictionaryApi().CountriesAsync();

        protected override async Task<IQueryResult<IEnumerable<CountriesFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            // With data and a last update already stored, an empty success is returned, which the
            // base SaveData treats as nothing to write and only marks the cache Cached.
            if(lastUpdate.HasValue && HasDataInRepo())
            {
                return QueryResult.FromResult<CountriesFields>(Enumerable.Empty<CountriesFields>(), null);
            }
            return SavingData ?? await SelectCountriesAsync();
        }
    }
}
