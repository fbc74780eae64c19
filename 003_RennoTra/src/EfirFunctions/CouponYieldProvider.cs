/*
 * Fetches a security's coupon yield from the risk API, returning null and logging when the call
 * fails or the response carries an error.
 */
using System;
using System.Threading.Tasks;
using DataHubAdapter;
using DataHubAdapter.GenericAdapters;
using Efir.DataHub.Models.Requests.V2.Risk;
using RennoTra.Log;
using Autofac;
using RennoTra.Models;
using Efir.DataHub.Models.Models.Risk;
using RennoTra.ElrolorFunctions;

namespace RennoTra.EfirFunctions
{
    public class CouponYieldProvider : ICouponYieldProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly IAddInLogger _log;

        public CouponYieldProvider(IRiskApi riskApi, IAddInLogger log)
        {
            _riskApi = riskApi;
            _log = log;
        }

        public decimal? GetCouponYield(string isin, DateTime calculationDate, string edition)
        {
            // The async call is run on the thread pool and blocked on, so this method is
            // synchronous for its callers.
            var result = Task.Run(async () => await _riskApi.CouponYieldAsync(CouponYieldRequest(isin, calculationDate, edition))).Result;
            if (result.Unsuccessful(_log ))
                return null;

            if (result.Value.Error.IsNone())
                return result.Value.Value;

            _log.Error($"Ошибка загрузки купонной доходности для '{isin}': {result.Value.Error}");
            return null;
        }

        /// <summary>
        /// Stores supplied yield data under the key CacheService builds for CouponYieldAsync with
        /// an equal request, so both use the same key.
        /// </summary>
        public static void PutToCache(IMemoryCache cache, string isin, DateTime calculationDate, string edition, MarketRiskDataFields data)
        {
            var key = CacheService.MakeKey<RiskApi>(nameof(IRiskApi.CouponYieldAsync), CouponYieldRequest(isin, calculationDate, edition), null);
            cache.Add(key, new QueryResult<CouponYieldResponse>(new CouponYieldResponse { Value = data.couponyield, Error = data.error }));
        }

        /// <summary>
        /// Shared by both methods so the request and its cache key match.
        /// </summary>
        private static CouponYieldRequest CouponYieldRequest(string isin, DateTime calculationDate, string edition)
            => new CouponYieldRequest { id = isin, date = calculationDate, edition = edition };
    }
}
