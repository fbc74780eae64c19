/*
 * Loads market risk data for instrument codes through the shared parallel cache. Codes are
 * requested from the risk API in batches and then patched with commodity dictionary data. The
 * calculation date, the frozen-dates flag and the market-risk edition live in fields. These fields
 * shape both the cache key and each request, and the public method sets them under a lock before
 * the cache asks for missing codes. The result maps each code to its fields.
 */
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Log;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Dictionary;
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
    /// Рыночные данные
    /// </summary>
    public class MarketRiskDataProvider : BaseParallelCache<(DateTime, bool, string), MarketRiskDataFields>, IMarketRiskDataProvider
    {
        private readonly IRiskApi _riskApi;
        private readonly IDictionaryApi _dictionaryApi;
        private readonly IAddInLogger _logger;
        private DateTime _date;
        private bool _useFrozenDates;
        private Editions _editions;
        private readonly SemaphoreSlim _paramsLock = new SemaphoreSlim(1, 1);

        public MarketRiskDataProvider(IRiskApi riskApi, IDictionaryApi dictionaryApi, IAddInLogger logger)
        {
            _riskApi = riskApi;
            _dictionaryApi = dictionaryApi;
            _logger = logger;
        }

        public async Task<IDictionary<string, MarketRiskDataFields>> GetMarketRiskDataAsync(IEnumerable<string> codes, DateTime calcDate, bool useFrozenDates, Editions editions)
        {
            // Empty input yields an empty dictionary without taking the lock.
            if (codes.HasNothing())
                return new Dictionary<string, MarketRiskDataFields>();

            // These fields feed CreateKey and the request builder, so they must be set before
            // FindItemsAsync runs; calls are serialized so overlapping calls do not share them.
            await _paramsLock.WaitAsync();
            try
            {
                _date = calcDate;
                _useFrozenDates = useFrozenDates;
                _editions = editions;

                var items = await FindItemsAsync(codes);

                // The dictionary is keyed by the requested code, the first tuple item.
                // ToDistinctDictionary is used instead of ToDictionary, so a repeated code does
                // not go through plain ToDictionary.
                return items.ToDistinctDictionary(key => key.Item1, value => value.Item3);
            }
            finally
            {
                _paramsLock.Release();
            }
        }

        /// <summary>
        /// The key includes the edition name as well as the date and flag. A request with a
        /// different MarketRisk edition, or none, therefore misses entries cached under another
        /// edition.
        /// </summary>
        protected override (string, (DateTime, bool, string)) CreateKey(string code) => (code, (_date, _useFrozenDates, _editions?.MarketRisk));

        protected override async Task<IEnumerable<(string, MarketRiskDataFields)>> GetDataAsync(IEnumerable<string> notQueued)
        {
            // Each batch becomes one MarketRiskDataRequest carrying the same date, flag and
            // edition, with offers disabled. Any failed batch makes ValueOrThrow raise, so nothing
            // partial reaches the cache.
            var portions = await notQueued.Prepare100Batch(batch => new MarketRiskDataRequest
            {
                ids = batch,
                calcDate = _date,
                offerEnable = false,
                useFrozenDates = _useFrozenDates,
                edition = _editions?.MarketRisk,
                cbrInstructions = _editions?.ToNameValuePairs(),
            }).FetchAsync(request => _riskApi.MarketRiskDataAsync(request)).ValueOrThrow(nameof(GetDataAsync));

            // The lookup is keyed by the code as requested, not by the looked-up code, so it
            // matches row.id. Codes with no commodity entry are left out.
            var commodities = getCommodities();

            return portions
                .Select(row => (row.id, complement(row)))
                .ToArray();

            Dictionary<string, CommodityCodeFields> getCommodities()
            {
                return notQueued
                    .AsCleanedCodesList()
                    .Select(id => (id, GetCommodityByCode(id)))
                    .NoNulls(kv => kv.Item2)
                    .ToDictionary(kv => kv.Item1, kv => kv.Item2);
            }

            // A row whose id is a commodity has its type, names, risk flags and nominal currency
            // overwritten from the dictionary, and its error cleared. Boolean flags become 1 or 0
            // through Convert.ToInt16.
            MarketRiskDataFields complement(MarketRiskDataFields row)
            {
                if (!commodities.ContainsKey(row.id))
                {
                    return row;
                }

                var commodity = commodities[row.id];

                row.fintooltype = commodity.FintoolType;
                row.fintoolshortnamerus = commodity.FinToolShortNameRus;
                row.fintoolfullnamerus = commodity.FinToolShortNameRus;
                row.hascommodityrisk = Convert.ToInt16(commodity.HasCommodityRisk);
                row.hasfondrisk = Convert.ToInt16(commodity.HasFondRisk);
                row.haspercentrisk = Convert.ToInt16(commodity.PercentRiskType);
                row.nominalcurrency = commodity.NominalCurrency;
                row.error = null;

                return row;
            }
        }

        private CommodityCodeFields GetCommodityByCode(string id)
        {
            // A code equal to "CNG" under EqualsInvariant is looked up as "GAS". Every other code
            // is looked up as given.
            return _dictionaryApi.GetCommodityCode(id.EqualsInvariant("CNG") ? "GAS" : id);
        }
    }
}
