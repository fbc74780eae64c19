/*
 * Caches RUPrice securities in local SQLite, keyed by five id fields. Stored rows are read through
 * the repository, and refreshes pull the full securities list from the updater rather than
 * filtering by the requested codes. Both paths map their rows to the extended field type with the
 * base class mapper.
 */
using DataHubAdapter;
using Efir.DataHub.Models.Models.RUPrice;
using RennoTra.LocalStorage;
using RennoTra.Log;
using RennoTra.Models;
using RennoTra.Providers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Caches
{
    public class RuPriceSecuritiesCache : BaseSqliteCache<RUPriceSecuritiesFieldsEx>, IRuPriceSecuritiesCache
    {
        /// <summary>
        /// queryName gives the name used in queries when it differs from the column, as isin for
        /// isincode and nrd_code for nrdcode.
        /// </summary>
        private static readonly CacheIdField[] _idFields = new[]
        {
            new CacheIdField("fintoolid", true, false, null),
            new CacheIdField("isincode", false, false, new IsinValidator(), queryName: "isin"),
            new CacheIdField("regcode", false, false, null),
            new CacheIdField("nrdcode", false, false, null, queryName: "nrd_code"),
            new CacheIdField("id_iss", true, false, new IdValidator()),
        };

        private readonly IRuPriceSecuritiesRepository _repository;
        private readonly Func<IRuPriceSecuritiesCacheUpdater> _cacheUpdater;

        public RuPriceSecuritiesCache(
            IRuPriceSecuritiesRepository repository,
            IEfirMapper mapper,
            IAddInLogger logger,
            Func<IRuPriceSecuritiesCacheUpdater> cacheUpdater)
            : base(cacheUpdater, mapper, logger)
        {
            _cacheUpdater = cacheUpdater;
            _repository = repository;
        }

        public CacheType CacheType => CacheType.RuPriceSecurities;

        public override IEnumerable<CacheIdField> IdFields => _idFields;

        protected override async Task<IEnumerable<RUPriceSecuritiesFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            // A partially loaded cache gets nothing from DataHub.
            if (CacheState == CacheState.Partial)
            {
                return Enumerable.Empty<RUPriceSecuritiesFieldsEx>();
            }

            // Loads every security, ignoring the requested codes, and throws if the result carries
            // no value.
            var data = await _cacheUpdater().SelectSecuritiesAsync().ValueOrThrow();

            return data.MapTo<RUPriceSecuritiesFieldsEx>(Mapper);
        }

        protected override IEnumerable<RUPriceSecuritiesFieldsEx> GetDataFromRepo(string condition)
        {
            return _repository.GetData(condition).MapTo<RUPriceSecuritiesFieldsEx>(Mapper);
        }
    }
}
