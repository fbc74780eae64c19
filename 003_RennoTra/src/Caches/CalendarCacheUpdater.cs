/*
 * Loads timetable records into the local repository through the base update cycle. The base class
 * gets a factory that always returns the static _fakeCache, so every instance shares one
 * CacheState. The base's LoadPrimaryIds call does nothing, and its IdFields lookup yields no
 * fields. GetDataAsync narrows incremental requests to instruments taken from the user
 * configuration.
 */
using System;
using RennoTra.Log;
using RennoTra.LocalStorage;
using DataHubAdapter;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using Efir.DataHub.Models;
using RennoTra.Models;

namespace RennoTra.Caches
{
    class CalendarCacheUpdater : BaseCacheUpdater<TimeTableV2Fields>
    {
        private readonly Func<IInfoApi> _infoApi;
        /// <summary>
        /// Kept here because the base class holds its own storage reference privately.
        /// </summary>
        private readonly ILocalStorage _storage;

        public CalendarCacheUpdater(Func<IInfoApi> infoApi, ILocalStorage storage, IAddInLogger logger) 
            : base(() => _fakeCache, storage, logger)
        {
            _infoApi = infoApi;
            _storage = storage;
        }

        private static readonly CalendarCache _fakeCache = new();

        class CalendarCache : IUpdateableCache
        {
            public IEnumerable<CacheIdField> IdFields => Enumerable.Empty<CacheIdField>();

            public CacheState CacheState { get; set; }

            public CacheType CacheType => (CacheType)(-1);

            public void LoadPrimaryIds() { }
        }

        protected override async Task<IQueryResult<IEnumerable<TimeTableV2Fields>>> GetDataAsync(DateTime? lastUpdate)
        {
            // One FinToolId per SecId, ignoring case: entries "ABC"→5 and "abc"→7 keep whichever
            // comes first from All().
            HashSet<long> finToolIds = _storage.UserConfigurationRepository.All().GroupBy(v => v.SecId.ToLower()).Select(v => v.First().FinToolId).ToHashSet();
            // Ids go out only with a last-update date; after an empty repository (IncrementalCache
            // stays false) null is passed instead.
            IEnumerable<TimeTableV2FieldsEx> timeTable = await _infoApi().TimeTableCacheAsync(lastUpdate.HasValue ? finToolIds : null, null, lastUpdate);

            return QueryResult.FromResult<IEnumerable<TimeTableV2Fields>>(timeTable);
        }
    }
}
