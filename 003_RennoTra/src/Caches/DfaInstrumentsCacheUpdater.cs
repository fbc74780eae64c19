/*
 * Loads Dfa common data into the local repository through the base update cycle. GetDataAsync
 * forwards the base's last-update date unchanged, so a repository with data asks only for newer
 * records. An empty repository gets null and a full load, because IncrementalCache stays false.
 */
using System;
using System.Collections.Generic;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System.Threading.Tasks;
using DataHubAdapter;

namespace RennoTra.Caches
{
    class DfaInstrumentsCacheUpdater : BaseCacheUpdater<DfaCommonDataFields>, IDfaInstrumentsCacheUpdater
    {
        private readonly Func<IDfaApi> _dfaApi;

        public DfaInstrumentsCacheUpdater(Func<ITypedCache> cache, ILocalStorage storage, IAddInLogger logger, Func<IDfaApi> dfaApi) 
            : base(cache, storage, logger)
        {
            _dfaApi = dfaApi;
        }
        public override string UpdateTimeField
        {
            // The base SaveData reads this property on each saved item and uses the newest value
            // minus one second as the save date.
            get { return nameof(DfaCommonDataFields.UpdateDate); }
        }
        /// <summary>
        /// Загружает инструменты, изменённые после указанной даты, или все инструменты, если дата не задана.
        /// </summary>
        /// <returns>Тип данных <see cref="IQueryResult{T}"/> — результат запроса.</returns>
        public Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> SelectCommonDataAsync(DateTime? lastUpdate = null) => _dfaApi().CommonDataCacheAsync(lastUpdate);

        protected override Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            return SelectCommonDataAsync(lastUpdate);
        }
    }
}
