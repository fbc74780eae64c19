/*
 * Looks up exchange securities by ISS id, fintool id, secid, ISIN, registration code or short
 * name. Missing items are fetched from the data hub in paged, filtered requests, and stored items
 * are read through the repository. GetCacheItemsAsync additionally lets callers pass a prebuilt
 * request straight to the hub and receive a wrapped result instead of an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;
using Efir.DataHub.Models.Models.Moex;
using System;

namespace RennoTra.Caches
{
    public class MoexSecuritiesCache : BaseSqliteCache<SecuritiesFieldsEx>, IMoexSecuritiesCache
    {
        /// <summary>
        /// Also defines the filter fields passed to GetFilterSetAjusted, in this order.
        /// </summary>
        private static readonly CacheIdField[] _idFields = new[]
        {
            new CacheIdField("id_iss", true),
            new CacheIdField("fintoolid", true),
            new CacheIdField("secid"),
            new CacheIdField("isin"),
            new CacheIdField("reg_code"),
            new CacheIdField("short_name")
        };

        private readonly IMoexSecuritiesRepository _repository;
        private readonly Func<ICacheUpdater> _cacheUpdater;
        private readonly IEfirMapper _mapper;

        public MoexSecuritiesCache(IMoexSecuritiesRepository repository, IEfirMapper mapper, IAddInLogger logger, Func<IMoexSecuritiesCacheUpdater> cacheUpdater) : base(cacheUpdater, mapper, logger)
        {
            _repository = repository;
            _cacheUpdater = cacheUpdater;
            _mapper = mapper;
        }

        /// <summary>
        /// Calls the factory on each access and casts its result to the securities-specific
        /// interface.
        /// </summary>
        private IMoexSecuritiesCacheUpdater CacheUpdater => (IMoexSecuritiesCacheUpdater)_cacheUpdater();

        public override IEnumerable<CacheIdField> IdFields => _idFields;

        public CacheType CacheType => CacheType.MoexSecuritiesCache;

        /// <summary>
        /// The request must be a MoexSecuritiesCacheRequest, otherwise the cast throws
        /// InvalidCastException before any hub call is made.
        /// </summary>
        public async Task<IQueryResult<IEnumerable<SecuritiesFieldsEx>>> GetCacheItemsAsync(ICacheRequest request)
        {
            var response = await CacheUpdater.SelectSecuritiesAsync((MoexSecuritiesCacheRequest)request);

            // On success the values are mapped to SecuritiesFieldsEx. On failure the hub's exception
            // is wrapped and returned instead of being thrown.
            return response.Success
                ? response.Value.MapTo<SecuritiesFieldsEx>(_mapper).FromResult(response)
                : response.Exception.FromException<IEnumerable<SecuritiesFieldsEx>>();
        }

        protected override IEnumerable<SecuritiesFieldsEx> GetDataFromRepo(string condition)
        {
            return _repository.GetData(condition).MapTo<SecuritiesFieldsEx>(_mapper);
        }

        protected override async Task<IEnumerable<SecuritiesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            // Unlike the fintool cache, no codes are excluded here, so every code given can lead
            // to a filter.
            var filters = _idFields.GetFilterSetAjusted(codes, 25000)
                .Select(f => new MoexSecuritiesCacheRequest { filter = f });

            // Returns an empty result without a hub call when no filters are produced, for example
            // when no codes are given.
            if (!filters.Any())
                return Enumerable.Empty<SecuritiesFieldsEx>();

            // All filters go through the same SelectSecuritiesAsync used by GetCacheItemsAsync,
            // but here a failure is thrown rather than returned.
            var response = await AllPagesFetcher.FetchAsync(filters, CacheUpdater.SelectSecuritiesAsync)
                                                .ValueOrThrow(nameof(GetDataFromDhAsync));

            return response.MapTo<SecuritiesFieldsEx>(_mapper);
        }
    }
}
