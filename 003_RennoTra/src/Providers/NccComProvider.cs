/*
 * Fetches NCC percent-risk rows from the Moex API for a date range, after turning the caller's
 * code into a numeric fintool id. Currency codes go through a code-to-id map loaded in the
 * constructor, and fund codes go through the shared fintool cache. Both methods validate the
 * period first and return an empty sequence with a warning for unknown codes.
 */
using Autofac;
using Autofac.Core.Resolving.Pipeline;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    public class NccComProvider : INccComProvider
    {
        private readonly IMoexApi _moexApi;
        private readonly IFinToolCache _finToolCache;
        private readonly IAddInLogger _logger;
        private readonly CurrencyFintoolId _currencies;

        public NccComProvider(IMoexApi moexApi, IFinToolCache finToolCache, IResourceFieldsProvider resourceProvider, IAddInLogger logger)
        {
            _moexApi = moexApi;
            _finToolCache = finToolCache;
            _logger = logger;
            // Loaded once here, so the currency map is fixed for this provider's lifetime.
            _currencies = resourceProvider.GetObject<CurrencyFintoolId>();
        }

        public async Task<IEnumerable<NccPercentRiskFields>> GetPercentRiskCurrencyAsync(TypedId code, DateTime startDate, DateTime endDate)
        {
            // Validation runs before the lookup, so a bad period fails even when the code is
            // unknown.
            SettingsValidator.EnsureValidPeriod((startDate, endDate));
            // The code is upper-cased because the map uses the default case-sensitive string
            // comparison; an unknown code logs and returns empty without calling the API.
            if (!_currencies.TryGetValue(code.Id.ToUpper(), out var fintoolId))
            {
                _logger.Warn($"Инструмент с кодом {code} не найден");
                return Enumerable.Empty<NccPercentRiskFields>();
            }

            return await _moexApi.GetNccPercentRiskCurrencyAsync(fintoolId, startDate, endDate).ValueOrThrow();
        }
        public async Task<IEnumerable<NccPercentRiskFields>> GetPercentRiskFondAsync(TypedId code, DateTime startDate, DateTime endDate)
        {
            SettingsValidator.EnsureValidPeriod((startDate, endDate));
            if (!_finToolCache.TryFindItem(code, out var item))
            {
                _logger.Warn($"Инструмент с кодом {code} не найден");
                return Enumerable.Empty<NccPercentRiskFields>();
            }
            // Item2 is the cached record, whose nullable fintoolid is unwrapped with .Value for
            // the API call.
            return await _moexApi.GetNccPercentRiskFondAsync(item.Item2.fintoolid.Value, startDate, endDate).ValueOrThrow();
        }

        private class CurrencyFintoolId : Dictionary<string, int>
        {
            public CurrencyFintoolId()
            {
            }
        }
    }
}
