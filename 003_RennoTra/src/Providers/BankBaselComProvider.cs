/*
 * Fetches bank Basel class records for a set of typed codes over a date range. It checks a
 * companies cache first and calls the risk API only when the cache lookup returns true. The API
 * response then goes through UpdateRequestedCodes together with the same cache and lookup result.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class BankBaselComProvider : IBankBaselComProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly ICompaniesCache _companiesCache;

        public BankBaselComProvider(IRiskApi riskApi, ICompaniesCache companiesCache)
        {
            _riskApi = riskApi;
            _companiesCache = companiesCache;
        }

        public async Task<IEnumerable<BankBaselClassFieldsEx>> GetBankBaselClassByIdsAsync(
            TypedId[] codes,
            DateTime dateFrom,
            DateTime dateTo,
            String filter = null)
        {
            // A false return ends the call with the result the cache supplied, so the risk API is
            // not called.
            if (!_companiesCache.TryFindItems<BankBaselClassFieldsEx>(codes, out var findResult, out var result))
            {
                return result;
            }

            // Only the primary ids from the first item of the lookup result are sent to the API.
            // The original codes and the lookup result go to UpdateRequestedCodes with the
            // response.
            return (await _riskApi.GetBankBaselClassAsync(findResult.Item1.GetPrimaryIds(), dateFrom, dateTo, filter).ValueOrThrow())
                .UpdateRequestedCodes(_companiesCache, codes, findResult);
        }

        /// <summary>
        /// Passes every argument unchanged to the by-ids method, so both calls behave the same.
        /// </summary>
        public Task<IEnumerable<BankBaselClassFieldsEx>> GetBankBaselClassByCodesAsync(
            TypedId[] codes,
            DateTime dateFrom,
            DateTime dateTo,
            string filter = null) => GetBankBaselClassByIdsAsync(codes, dateFrom, dateTo, filter);
    }
}
