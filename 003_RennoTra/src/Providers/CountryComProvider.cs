/*
 * Answers country and currency lookups from two injected in-memory caches. Each synchronous cache
 * result is wrapped in an already-completed task, so callers use an async interface without any
 * awaiting work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using DataHubAdapter;
using RennoTra.Caches;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class CountryComProvider : ICountryComProvider
    {
        private readonly ICountriesCache _countriesCache;
        private readonly ICurrenciesCache _currenciesCache;

        public CountryComProvider(ICountriesCache countriesCache, ICurrenciesCache currenciesCache)
        {
            _countriesCache = countriesCache;
            _currenciesCache = currenciesCache;
        }

        /// <inheritdoc cref="ICountryComProvider.GetCountriesAsync"/>
        public Task<IEnumerable<CountriesFields>> GetCountriesAsync(TypedId[] codes = null)
        {
            // When HasAny reports no codes, the whole country cache is returned instead of a
            // filtered set.
            if (!codes.HasAny())
            {
                var all = _countriesCache.GetAll();
                return Task.FromResult<IEnumerable<CountriesFields>>(all);
            }

            // A failed lookup yields an empty sequence rather than null; on success only the
            // values of the dictionary in the result's first tuple item are returned.
            if (!_countriesCache.TryFindItems(codes, out var result))
                return Task.FromResult(Enumerable.Empty<CountriesFields>());

            var values = result.Item1.Values;
            return Task.FromResult<IEnumerable<CountriesFields>>(values);
        }

        /// <inheritdoc cref="ICountryComProvider.GetCurrenciesAsync"/>
        public Task<IEnumerable<CurrenciesWithKkvFields>> GetCurrenciesAsync(TypedId[] codes = default,
            DateTime? date = null, bool addKKV = true)
        {
            // Cast is deferred, so each cached item is converted only when the caller enumerates
            // the result.
            var currencies = _currenciesCache.GetCurrenciesOnDate(codes, date, addKKV).Cast<CurrenciesWithKkvFields>();
            return Task.FromResult(currencies);
        }
    }
}
