/*
 * Fetches liquidity rating fields for a set of instruments on a date, going through the shared
 * parallel cache. Each typed id is turned into a primary fintool id via the fintool cache.
 * FindItemsAsync serves cached entries and sends the rest to GetDataAsync, which queries the risk
 * API. Cache keys pair the id with the current date, so the same instrument on two dates is stored
 * twice.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Requests.V2.Risk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Порядок ликвидности
    /// </summary>
    public class LiqRatingParamsProvider : BaseParallelCache<DateTime, LiquidityRatingFields>, ILiqRatingParamsProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly IFinToolCache _fintoolCache;
        private readonly IAddInLogger _logger;
        private DateTime _date;
        private readonly SemaphoreSlim _dateLock = new SemaphoreSlim(1, 1);

        public LiqRatingParamsProvider(IRiskApi riskApi, IFinToolCache fintoolCache, IAddInLogger logger)
        {
            _riskApi = riskApi;
            _fintoolCache = fintoolCache;
            _logger = logger;
        }

        public async Task<IEnumerable<LiquidityRatingFields>> GetLiqRatingParamsAsync(TypedId[] typedIds, DateTime date)
        {
            // An empty input returns at once without taking the lock or touching the cache.
            if (typedIds.HasNothing())
            {
                return Enumerable.Empty<LiquidityRatingFields>();
            }

            // The date is held in a field because CreateKey and GetDataAsync read it; calls are
            // serialized so overlapping calls with different dates do not share this field.
            await _dateLock.WaitAsync();
            try
            {
                _date = date;

                var fintoolids = _fintoolCache.GetPrimaryIds(typedIds).Select(v => v.ToString());

                var items = await FindItemsAsync(fintoolids);

                // FindItemsAsync yields tuples whose third item is the fields, and only those
                // fields are returned. The ids they came from are dropped.
                return items.Select(v => v.Item3)
                    .ToList();
            }
            finally
            {
                _dateLock.Release();
            }
        }

        protected override async Task<IEnumerable<(string, LiquidityRatingFields)>> GetDataAsync(IEnumerable<string> notQueued)
        {
            // Ids that fail to parse become 0 and are filtered out along with negatives. For
            // example, "abc" and "-5" are never sent, while "123" is.
            var ids = notQueued
                .Select(v => long.TryParse(v, out var id) ? id : 0)
                .Where(v => v > 0);

            // ValueOrNull logs a failed call and gives null, which ends as an empty result instead
            // of an exception. Rows without a fintoolid are discarded because they cannot be
            // matched to a cache key.
            var fintools = (await _riskApi.LiquidityRatingAsync(ids, _date).ValueOrNull(_logger, nameof(GetDataAsync)))
                ?.Select(v => (v.fintoolid.HasValue ? v.fintoolid.ToString() : null, v))
                .Where(v => v.Item1.Is())
                .ToArray();

            return fintools ?? Enumerable.Empty<(string, LiquidityRatingFields)>();
        }

        protected override (string, DateTime) CreateKey(string code) => (code, _date);
    }
}
