/*
 * Wraps the SPPI v2 API for callers. The list methods pass the API result through ValueOrThrow.
 * The testing and parameter-value methods share one sequence: check the date order, resolve the
 * requested instrument codes through the fin tool cache, send the primary IDs to the API, then map
 * the response rows back to the codes the caller asked for.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Sppi;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class SppiV2ComProvider : ISppiV2ComProvider
    {
        private readonly ISppiV2Api _sppiV2Api;

        private readonly IFinToolCache _fintoolCache;
        /// <summary>
        /// Both dependencies are stored as given. The cache is used only by the two per-instrument
        /// methods.
        /// </summary>
        public SppiV2ComProvider(ISppiV2Api sppiV2Api, IFinToolCache fintoolCache)
        {
            _sppiV2Api = sppiV2Api;
            _fintoolCache = fintoolCache;
        }

        public Task<IEnumerable<CovenantV2Fields>> GetCovenantListAsync(string filter) =>
            _sppiV2Api.CovenantListAsync(filter).ValueOrThrow();

        public Task<IEnumerable<CriterionV2Fields>> GetCriteriaListAsync() => _sppiV2Api.CriteriaListAsync().ValueOrThrow();

        public Task<IEnumerable<ParamV2Fields>> GetParamsListAsync() => _sppiV2Api.ParamListAsync().ValueOrThrow();

        public async Task<IEnumerable<TestingV2FieldsEx>> GetTestingResultAsync(TypedId[] instrumentTypedIds,
            DateTime calcDate,
            DateTime? actualDate = null, int[] testCriteriaIds = null)
        {
            // actualDate is optional. When it is given, it may equal calcDate but not be earlier.
            if (actualDate != null && calcDate > actualDate)
                throw new ArgumentException("actualDate должна быть больше или равна calcDate");

            // When the lookup returns false, its returnValue goes back to the caller as is and the
            // API is not called.
            if (!_fintoolCache.TryFindItems<TestingV2FieldsEx>(instrumentTypedIds, out var findResult, out var returnValue))
                return returnValue;

            // Only codes the cache resolved go to the API, as primary IDs.
            var response = await _sppiV2Api.TestingAsync(findResult.GetPrimaryIds(), calcDate, actualDate, testCriteriaIds)
                .ValueOrThrow();

            // The response is keyed by primary IDs. This step maps it back onto the requested
            // codes, using the lookup result to cover codes that were not found.
            return response.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult);
        }

        public async Task<IEnumerable<ParamValueFieldsEx>> GetParamsValueAsync(TypedId[] instrumentTypedIds,
            DateTime calcDate,
            DateTime? actualDate = null)
        {
            // This is the same date-order rule as in GetTestingResultAsync.
            if (actualDate != null && calcDate > actualDate)
                throw new ArgumentException("actualDate должна быть больше или равна calcDate");

            if (!_fintoolCache.TryFindItems<ParamValueFieldsEx>(instrumentTypedIds, out var findResult,
                    out var returnValue))
                return returnValue;

            // Unlike the testing call, no criteria filter is passed here.
            var response = await _sppiV2Api.ParamsValueAsync(findResult.GetPrimaryIds(), calcDate, actualDate)
                .ValueOrThrow();

            return response.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult);
        }
    }
}
