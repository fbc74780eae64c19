/*
 * Wraps the marking API. Codes arrive grouped and are flattened so that each classifier becomes
 * one row carrying its group's id and names. Rules pass straight through with an optional filter.
 * Values first check the date range, then resolve the requested instrument ids through the shared
 * instrument cache, query by primary ids and attach the requested-code details to the returned
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Marking;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers.ComProviders
{
    public class MarkingProvider : IMarkingProvider
    {
        private readonly IMarkingApi _markingApi;
        private readonly IFinToolCache _finToolCache;

        public MarkingProvider(IMarkingApi markingApi, IFinToolCache finToolCache) =>
            (_markingApi, _finToolCache) = (markingApi, finToolCache);

        /// <summary>
        /// SelectMany produces one row per entry in classificatiors for each group, so a group with
        /// an empty list adds no rows.
        /// </summary>
        public async Task<IEnumerable<MarkingCodesClassificators>> GetCodesAsync(DateTime? date = null) =>
            (await _markingApi.CodesAsync(date).ValueOrThrow()).SelectMany(g => g.classificatiors.Select(
                c => new MarkingCodesClassificators
                {
                    id_group = g.id_group,
                    group_shortname_rus = g.shortname_rus,
                    group_fullname_rus = g.fullname_rus,
                    id_code = c.id_code,
                    from_date = c.from_date,
                    up_to_date = c.up_to_date,
                    shortname_rus = c.shortname_rus,
                    fullname_rus = c.fullname_rus
                }));

        public Task<IEnumerable<RulesFields>> GetRulesAsync(string filter = null) =>
            _markingApi.RulesAsync(filter).ValueOrThrow();

        public async Task<IEnumerable<ValuesFieldsEx>> GetValuesAsync(TypedId[] instrumentTypedIds,
            DateTime? dateFrom = null, DateTime? dateTo = null, string filter = null)
        {
            (dateFrom, dateTo).EnsureValidPeriod();
            // When TryFindItems returns false, result already holds the rows to return and the
            // marking API is not called.
            if (!_finToolCache.TryFindItems<ValuesFieldsEx>(instrumentTypedIds, out var findResult, out var result))
                return result;
            // The rows are matched back to the caller's typed ids through the same findResult that
            // supplied the primary ids.
            return (await _markingApi.ValuesAsync(findResult.GetPrimaryIds(), dateFrom, dateTo, filter)
                    .ValueOrThrow())
                .UpdateRequestedCodesDistinct(_finToolCache, instrumentTypedIds, findResult);
        }
    }
}
