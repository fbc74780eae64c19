/*
 * Looks up futures by ISS id, secid, full secid or short name, reading stored rows through the
 * repository and fetching the rest from the data hub in paged requests. Validation of the two
 * secid fields depends on a validator built from the exchange's derivative underlying assets. That
 * validator and the id field list are static and shared by all instances. Items and raw key rows
 * are both ordered with the latest expiration date first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Moex;
using RennoTra.Providers;

namespace RennoTra.Caches
{
    public class FuturesCache : BaseSqliteCache<FuturesFieldsEx>, IFuturesCache
    {
        /// <summary>
        /// Stays null when the provider returns no assets, and in that case the secid fields are
        /// built without a validator.
        /// </summary>
        private static FutureValidator _pfiValidator;
        private static CacheIdField[] _idFields;

        private readonly IFuturesRepository _repository;
        private readonly IEfirMapper _mapper;
        private readonly Func<ICacheUpdater> _cacheUpdater;
        private readonly IMoexProvider _moexProvider;

        public FuturesCache(IFuturesRepository repository, IEfirMapper mapper, IAddInLogger logger, Func<IFuturesCacheUpdater> cacheUpdater, IMoexProvider moexProvider) : base(cacheUpdater, mapper, logger)
        {
            _repository = repository;
            _mapper = mapper;
            _cacheUpdater = cacheUpdater;
            _moexProvider = moexProvider;
            // Each constructed instance rebuilds the shared static field list. The provider is
            // only queried while the validator is still null.
            _idFields = GetCacheIdFields();

            SortIssues = SortItems;
            SortKeyItems = GetSortedKeyItems;
        }
        public override IEnumerable<CacheIdField> IdFields => _idFields;

        private IFuturesCacheUpdater CacheUpdater => (IFuturesCacheUpdater)_cacheUpdater();

        public CacheType CacheType => CacheType.FuturesCache;

        protected override async Task<IEnumerable<FuturesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            var filters = _idFields.GetFilterSetAjusted(codes, 25000)
                .Select(f => new FuturesCacheRequest { filter = f });

            if (!filters.Any())
                return Enumerable.Empty<FuturesFieldsEx>();

            // Every filter request is paged through SelectFuturesAsync. A failed fetch surfaces as
            // an exception tagged with this method's name.
            var response = await AllPagesFetcher.FetchAsync(filters, CacheUpdater.SelectFuturesAsync)
                                                .ValueOrThrow(nameof(GetDataFromDhAsync));

            return response.MapTo<FuturesFieldsEx>(_mapper);
        }

        protected override IEnumerable<FuturesFieldsEx> GetDataFromRepo(string condition)
        {
            // When the earlier asset fetch produced no validator, this rebuilds the id fields,
            // which queries the provider again before reading the repository.
            if (_idFields == null || _pfiValidator == null)
            {
                _idFields = GetCacheIdFields();
            }

            return _repository.GetData(condition).MapTo<FuturesFieldsEx>(_mapper);
        }

        protected override IEnumerable<object[]> GetKeyValues()
        {
            // The expiration date becomes the single column after the id fields, at index 4 with
            // the current four fields.
            var columns = _idFields.Select(v => v.Name).Concat(new[] { "expiration_date" })
                                                       .ToArray();

            var keyItems = _repository.GetDataArray(columns);

            return SortKeyItems(keyItems);
        }

        private static List<FuturesFieldsEx> SortItems(IEnumerable<FuturesFieldsEx> data) =>
                    data.OrderByDescending(v => v.expiration_date).ToList();

        private static List<object[]> GetSortedKeyItems(IEnumerable<object[]> keyItems)
        {
            // Equals the count of id fields, matching the position at which GetKeyValues appended
            // expiration_date.
            var expdateIndex = _idFields.Length;
            var sortedKeyValues = keyItems
                .OrderByDescending(row => DateTime.TryParse(row[expdateIndex]?.ToString(), out var res) ? res : (DateTime?)null)
                .ToList();
            return sortedKeyValues;
        }

        private CacheIdField[] GetCacheIdFields()
        {
            if (_pfiValidator == null)
            {
                // Blocks the calling thread until the asynchronous provider call completes.
                var pfis = Task.Run(async () => await _moexProvider.GetDerivativeUnderlyingAssetsAsync()).Result;
                _pfiValidator = pfis?.HasAny() == true ? new FutureValidator(pfis) : null;
            }

            return new[]
            {
                new CacheIdField("id_iss", true, false, new IdValidator()),
                new CacheIdField("secid", false, false, _pfiValidator),
                new CacheIdField("secid_full", false, false, _pfiValidator),
                new CacheIdField("short_name")
            };
        }
    }
}
