/*
 * Supplies active currencies with KKV to the base updater, fetching the full list only when the
 * repository lacks data or a recorded last update.
 */
using System;
using System.Linq;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Info;

namespace RennoTra.Caches
{
    class CurrenciesCacheUpdater : BaseCacheUpdater<CurrenciesWithKkvFields>, ICurrenciesCacheUpdater
    {
        private readonly Func<IDictionaryApi> _dictionaryApi;

        public CurrenciesCacheUpdater(Func<ITypedCache> cache, ILocalStorage storage, IAddInLogger logger, Func<IDictionaryApi> dictionaryApi) 
            : base(cache, storage, logger)
        {
            _dictionaryApi = dictionaryApi;
        }

        public async Task<IQueryResult<IEnumerable<CurrenciesWithKkvFields>>> SelectCurrenciesAsync()
        {
            // The result, failed or not, is kept in SavingData, so repeat calls reuse it until
            // Reset or the base SaveData clears it.
            SavingData ??= await _dictionaryApi().CurrenciesAsync(new CurrenciesRequest()
            {
                withKKV = true,
                filter = "Code is not null and activity = 1"
            });
            return SavingData; 
        }

        protected override async Task<IQueryResult<IEnumerable<CurrenciesWithKkvFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            // An empty success makes the base SaveData skip writing and mark the cache Cached, so
            // a filled repository is not refreshed.
            if (lastUpdate.HasValue && HasDataInRepo())
            {
                return QueryResult.FromResult<CurrenciesWithKkvFields>(Enumerable.Empty<CurrenciesWithKkvFields>(), null);
            }
            return SavingData ?? await SelectCurrenciesAsync();
        }
    }
}
