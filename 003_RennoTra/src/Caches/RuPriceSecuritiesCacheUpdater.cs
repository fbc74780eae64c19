/*
 * Loads the full RuPrice securities list, keeps one row per fintoolid and hands the result to the
 * cache. Once the repository holds data, incremental runs return an empty set instead of calling
 * the API again. The latest result of SelectSecuritiesAsync is kept in SavingData and reused by
 * GetDataAsync.
 */
using Autofac.Features.Indexed;
using DataHubAdapter;
using RennoTra.LocalStorage;
using RennoTra.Log;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Data.Common;
using Efir.DataHub.Models.Models.RUPrice;
using Efir.DataHub.Models.Requests.V2.RUPrice;
using RennoTra.Models;


namespace RennoTra.Caches
{
    [ExcludeFromCodeCoverage]
    internal class RuPriceSecuritiesCacheUpdater : BaseCacheUpdater<SecuritiesFields>, IRuPriceSecuritiesCacheUpdater
    {
        private readonly Func<IRuPriceApi> _ruPriceApi;

        public RuPriceSecuritiesCacheUpdater(
            Func<ITypedCache> cache, 
            ILocalStorage storage, 
            IAddInLogger logger,
            Func<IRuPriceApi> ruPriceApi) 
            : base(cache, storage, logger)
        {
            _ruPriceApi = ruPriceApi;
        }

        public async Task<IQueryResult<IEnumerable<SecuritiesFields>>> SelectSecuritiesAsync()
        {
            var result = await _ruPriceApi.Invoke().SecuritiesAsync(new SecuritiesRequest()
            {
                isFullList = true
            });

            // For each fintoolid, rows with id_iss come first, then higher versions first, and the
            // lookup keeps that order inside each group. Example: for one fintoolid, rows (no
            // id_iss, version 3) and (id_iss 12, version 1) keep the id_iss 12 row.
            var data = result.Fail
                ? QueryResult.FromException<IEnumerable<SecuritiesFields>>(result.Exception)
                : QueryResult.FromResult(
                    result.Value
                        .OrderBy(v => v.id_iss.HasValue ? 0 : 1) //Сначала Moex
                        .ThenByDescending(v => v.version)
                        .ToLookup(v => v.fintoolid)
                        .Select(v => v.First()).Cast<SecuritiesFields>(),
                    result);

            SavingData = data;

            return data;
        }

        protected override async Task<IQueryResult<IEnumerable<SecuritiesFields>>> GetDataAsync(DateTime? lastUpdate)
        {
            if (lastUpdate.HasValue)
            {
                if (HasDataInRepo())
                {
                    return QueryResult.FromResult(Enumerable.Empty<SecuritiesFields>());
                }
            }

            // A full run, or one with an empty repository, reuses SavingData when it is set, which
            // avoids a second full-list request.
            if (SavingData != null)
            {
                return SavingData;
            }

            return await SelectSecuritiesAsync();

        }
    }
}
