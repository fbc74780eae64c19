/*
 * Fetches event calendars for instrument ids from the BridaZo API and caches them per id and
 * event-type set through BaseParallelCache. GetCalendarAsync normalises the event types into a
 * shared field while holding a one-permit semaphore. It then asks the base cache for the ids. The
 * base cache calls CreateKey and, for misses, GetDataAsync, and both read that field, so it must
 * be set before the lookup starts.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.SystemEx;

namespace RennoTra.Providers
{
    public class CalendarProvider : BaseParallelCache<string, TimeTableResponse>, ICalendarProvider
    {
        private readonly IBridaZoApi _bridaZoApi;
        private readonly IAddInLogger _logger;
        /// <summary>
        /// Set on each request and read by CreateKey and GetDataAsync; calls are serialized so
        /// overlapping calls with different event types do not share this field.
        /// </summary>
        private string[] _eventTypes;
        /// <summary>
        /// One permit serialises GetCalendarAsync, so _eventTypes cannot change while a lookup is
        /// in progress.
        /// </summary>
        private readonly SemaphoreSlim _eventTypesLock = new SemaphoreSlim(1, 1);

        public CalendarProvider(IBridaZoApi bridaZoApi, IAddInLogger logger)
        {
            _bridaZoApi = bridaZoApi;
            _logger = logger;
        }

        public async Task<IEnumerable<TimeTableResponse>> GetCalendarAsync(IEnumerable<long> fintoolIds, IEnumerable<string> eventTypes)
        {
            await _eventTypesLock.WaitAsync();
            try
            {
                // Types are deduplicated ignoring case, blanks are dropped, and the rest are
                // sorted, so the same set given in a different order produces the same cache key.
                _eventTypes = eventTypes?.Distinct(e => e?.ToUpper()).Where(e => e.Is()).OrderBy(e => e).ToArray();

                // Ids become string cache codes, and Item3 of each base-cache tuple is the
                // response.
                return (await FindItemsAsync(fintoolIds.Distinct(v => v.ToString())))
                    .Select(v => v.Item3)
                    .ToList();
            }
            finally
            {
                _eventTypesLock.Release();
            }
        }

        public async Task<TimeTableResponse> GetCalendarAsync(long fintoolId, IEnumerable<string> eventTypes)
        {
            return (await GetCalendarAsync(new[] { fintoolId }, eventTypes))?.FirstOrDefault();
        }

        protected override (string, string) CreateKey(string code)
        {
            // The joined event types are part of the key, so one id is cached separately for each
            // event-type set.
            return (code, _eventTypes.Join(","));
        }

        protected override async Task<IEnumerable<(string, TimeTableResponse)>> GetDataAsync(IEnumerable<string> notQueued)
        {
            // Codes are parsed back to ids; unparseable codes become 0 and are dropped by the id >
            // 0 filter, and the remaining ids are sent in batches of up to 20.
            var res = await notQueued
                .Distinct(code => long.TryParse(code, out var id) ? id : 0L)
                .Where(id => id > 0)
                .PrepareBatch(20, batch => new CalendarRequest { FintoolIds = batch, EventTypes = _eventTypes })
                .FetchAsync(_bridaZoApi.CalendarV2Async)
                .ValueOrFail();

            // A failed fetch is logged and returns nothing. Otherwise rows are grouped by
            // FinToolID into one response per id, keyed by the same string form as the cache
            // codes, and ids with no rows produce no entry.
            return res.Unsuccessful(_logger, nameof(GetDataAsync))
                ? Enumerable.Empty<(string, TimeTableResponse)>()
                : res.Value.GroupBy(ttf => ttf.FinToolID,
                    (key, items) => (key.Value.ToString(), new TimeTableResponse { TimeTableFields = items.ToList() }));
        }
    }
}
