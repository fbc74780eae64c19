/*
 * Keeps a local SQLite cache of options records, reading stored rows through the options
 * repository and loading missing codes from DataHub in filtered, paged requests. Records and key
 * rows are both ordered by option expiration, latest first. The id fields, including the validator
 * for the two secid columns, live in static fields shared by all instances. They are built from
 * the underlying assets returned by the MOEX provider when the cache is constructed.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace RennoTra.Caches
{
    public class OptionsCache : BaseSqliteCache<OptionsFieldsEx>, IOptionsCache
    {
        /// <summary>
        /// Stays null when the provider returns null or no underlying assets; the secid and
        /// secid_full fields then get a null validator.
        /// </summary>
        private static OptionValidator _pfiValidator;
        private static CacheIdField[] _idFields;

        private readonly IOptionsRepository _optionsRepository;
        private readonly Func<ICacheUpdater> _cacheUpdater;
        private readonly IMoexProvider _moexProvider;

        public OptionsCache(
            IOptionsRepository optionsRepository,
            IEfirMapper mapper,
            IAddInLogger logger,
            Func<IOptionsCacheUpdater> cacheUpdater,
            IMoexProvider moexProvider)
            : base(cacheUpdater, mapper, logger)
        {
            _optionsRepository = optionsRepository;
            _cacheUpdater = cacheUpdater;
            _moexProvider = moexProvider;
            // Must follow the assignment of _moexProvider, because building the id fields may call
            // the provider.
            _idFields = GetCacheIdFields();
            // Hands the base class the delegates it uses to order full records and key rows by
            // expiration.
            SortIssues = SortItems;
            SortKeyItems = GetSortedKeyItems;
        }

        /// <summary>
        /// Invokes the factory on every access and casts the result to the options-specific updater
        /// interface.
        /// </summary>
        private IOptionsCacheUpdater CacheUpdater => (IOptionsCacheUpdater)_cacheUpdater();

        public CacheType CacheType => CacheType.Options;

        public override IEnumerable<CacheIdField> IdFields => _idFields;

        protected override IEnumerable<OptionsFieldsEx> GetDataFromRepo(string condition)
        {
            // Rebuilds the id fields when an earlier build found no underlying assets, so a later
            // repository read can pick up a validator.
            if (_idFields == null || _pfiValidator == null)
            {
                _idFields = GetCacheIdFields();
            }

            return _optionsRepository.GetData(condition);
        }

        protected override async Task<IEnumerable<OptionsFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            // Each filter set from the id fields and requested codes becomes one request.
            IEnumerable<OptionsCacheRequest> requestSets = CacheFilterExt
                .GetFilterSetAjusted(IdFields, codes, 25000)
                .Select(f => new OptionsCacheRequest
                {
                    filter = f
                });

            // Returns without calling DataHub when the codes yield no filter sets.
            if (!requestSets.Any())
            {
                return Enumerable.Empty<OptionsFieldsEx>();
            }

            // Fetches every page for every request through the updater and throws if the result
            // carries no value.
            return await AllPagesFetcher.FetchAsync(requestSets, CacheUpdater.SelectOptionsAsync).ValueOrThrow();
        }

        /// <summary>
        /// Options of the requests' codes; codes missing from the cache are loaded from DataHub.
        /// </summary>
        public Task<IEnumerable<OptionsFieldsEx>> FindValuesAsync(IEnumerable<OptionValuesRequestEx> requests) =>
            Task.Run(() => (IEnumerable<OptionsFieldsEx>)FindItems(requests.Select(r => new TypedId(r.id))).Item1.Values.ToList());

        protected override IEnumerable<object[]> GetKeyValues()
        {
            // end_option_exp is appended after the id columns, so with three id fields it sits at
            // index 3 of each row, which is where GetSortedKeyItems reads it.
            string[] fieldNames = IdFields.Select(v => v.Name).Concat(new[] { "end_option_exp" }).ToArray();

            return SortKeyItems(_optionsRepository.GetDataArray(fieldNames));
        }

        private static List<OptionsFieldsEx> SortItems(IEnumerable<OptionsFieldsEx> data)
        {
            // Latest expiration first.
            return data
                .OrderByDescending(v => v.end_option_exp)
                .ToList();
        }

        private static List<object[]> GetSortedKeyItems(IEnumerable<object[]> keyItems)
        {
            int expdateIndex = _idFields.Length;

            return keyItems
                .OrderByDescending(row =>
                {
                    // A missing or unparsable value becomes null, and a null DateTime? compares
                    // below any date, so such rows sort last.
                    if (!DateTime.TryParse(row[expdateIndex]?.ToString(), out var dt))
                    {
                        return (DateTime?)null;
                    }

                    return (DateTime?)dt;
                })
                .ToList();
        }

        private CacheIdField[] GetCacheIdFields()
        {
            if (_pfiValidator == null)
            {
                // Blocks the calling thread until the provider call completes.
                IEnumerable<DerivativesUderlyingAssetFields> possibleUnderlyingAssets = Task.Run(async () => await _moexProvider.GetDerivativeUnderlyingAssetsAsync()).Result;

                _pfiValidator = possibleUnderlyingAssets != null && possibleUnderlyingAssets.HasAny()
                    ? new OptionValidator(possibleUnderlyingAssets)
                    : null;
            }

            return new[]
            {
                new CacheIdField("id_options", true, false, new IdValidator()),
                new CacheIdField("secid", false, false, _pfiValidator),
                new CacheIdField("secid_full", false, false, _pfiValidator),
            };
        }
    }
}
