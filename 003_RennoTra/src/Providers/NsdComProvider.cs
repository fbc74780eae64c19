/*
 * Fetches NSD common instrument data and issuer data for requested codes. Each method resolves the
 * codes through a cache, sends the primary ids of the found entries to the NSD API, and unwraps
 * the result with ValueOrThrow. It then passes the rows, the caller's codes and the lookup result
 * to UpdateRequestedCodes, whose output it returns.
 */
using System;
using Autofac;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class NsdComProvider : INsdComProvider
    {
        private readonly INsdApi _nsdApi;
        private readonly IFinToolCache _finToolCache;
        private readonly ICompaniesCache _companiesCache;

        public NsdComProvider(INsdApi nsdApi, IFinToolCache finToolCache, ICompaniesCache companiesCache)
        {
            _nsdApi = nsdApi;
            _finToolCache = finToolCache;
            _companiesCache = companiesCache;
        }

        public async Task<IEnumerable<CommonDataFieldsEx>> GetCommonDataAsync(TypedId[] instrumentCodes = null)
        {
            // Item1 of the find result holds the matched cache entries whose primary ids form the
            // request.
            var findResult = _finToolCache.FindItems(instrumentCodes);
            var data =
                (await _nsdApi.GetCommonDataAsync(findResult.Item1.GetPrimaryIds()).ValueOrThrow())
                .UpdateRequestedCodes(_finToolCache, instrumentCodes, findResult);
            return data;
        }

        public async Task<IEnumerable<NsdEmitentsFieldsEx>> GetNsdEmitentsAsync(TypedId[] companyCodes = null)
        {
            var findResult = _companiesCache.FindItems(companyCodes);
            var data =
                (await _nsdApi.GetEmitentsAsync(findResult.Item1.GetPrimaryIds()).ValueOrThrow())
                .UpdateRequestedCodes(_companiesCache, companyCodes, findResult);
            return data;
        }
    }
}
