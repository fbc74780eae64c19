/*
 * Caches company records, using the fourteen identifier fields in _idFields as lookup keys. Local
 * rows come from the repository by condition. Codes are also looked up through the updater's
 * SelectCompaniesAsync, using filters built by CacheFilterExt.GetFilterSetAjusted. Both sources
 * are mapped to EmitentsCacheFieldsEx. The constructor installs two sort delegates that order rows
 * by two characters of kpp, and GetKeyValues applies the one for key rows.
 */
using DataHubAdapter;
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
    public class CompaniesCache : BaseSqliteCache<EmitentsCacheFieldsEx>, ICompaniesCache
    {
        private const string MAX_BRANCH_VALUE = "ZZ";
        /// <summary>
        /// The sort key is the two characters at index 4 and 5 of kpp, so a kpp passing Is() needs
        /// at least six characters. A missing kpp gives 'ZZ', which places those rows after any kpp
        /// whose key sorts lower.
        /// </summary>
        private static readonly Func<string, string> _affiliatesLast =
            kpp => kpp.Is() ? kpp.Substring(4, 2) : "ZZ";

        private readonly ICompaniesRepository _repository;
        private readonly IEfirMapper _mapper;
        private readonly Func<ICacheUpdater> _cacheUpdater;
        /// <summary>
        /// The factory is invoked on every access and the result is cast. The constructor stores a
        /// factory typed to return ICompanyCacheUpdater, so the cast holds.
        /// </summary>
        private ICompanyCacheUpdater CacheUpdater => (ICompanyCacheUpdater)_cacheUpdater.Invoke();

        public CacheType CacheType => CacheType.emitents;
        /// <summary>
        /// Order and count matter here. GetKeyValues appends kpp after these names, and
        /// GetSortedKeyItems reads kpp at index _idFields.Length, which is 14.
        /// </summary>
        public static readonly CacheIdField[] _idFields =
        {
            new CacheIdField("fininstid", true, false, new IdValidator()),
            new CacheIdField("sparkid", true, false, new IdValidator()),
            new CacheIdField("moex_code", false, true),
            new CacheIdField("issuer_nrd"),
            new CacheIdField("code"),
            new CacheIdField("inn", false, true, new InnValidator(), mayHaveInvalidValues: true),
            new CacheIdField("tin"),
            new CacheIdField("okpo", false, false, new OkpoValidator()),
            new CacheIdField("ogrn", false, false, new OgrnValidator()),
            new CacheIdField("bik", false, false, new BikValidator()),
            new CacheIdField("lei_code", false, false, new LeiValidator()),
            new CacheIdField("swift", false, false, new SwiftValidator()),
            new CacheIdField("shortname_rus", false, true),
            new CacheIdField("shortname_eng", false, true),
        };


        public override IEnumerable<CacheIdField> IdFields => _idFields;

        public CompaniesCache(
            ICompaniesRepository companiesRepository,
            IEfirMapper mapper, 
            IAddInLogger logger,
            Func<ICompanyCacheUpdater> cacheUpdater) :
            base(cacheUpdater, mapper, logger)
        {
            _repository = companiesRepository;
            _mapper = mapper;
            _cacheUpdater = cacheUpdater;
            SortIssues = SortItems;
            SortKeyItems = GetSortedKeyItems;
        }



        protected override IEnumerable<EmitentsCacheFieldsEx> GetDataFromRepo(string condition)
        {
            var data = _repository
                .GetData(condition)
                .MapTo<EmitentsCacheFieldsEx>(_mapper);
            return data;
        }


        protected override async Task<IEnumerable<EmitentsCacheFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            // Codes become filters of at most 25000 characters and 1000 codes each. When no code
            // fits any field, no filter is built and no remote call is made.
            var filters = CacheFilterExt
                .GetFilterSetAjusted(IdFields, codes, 25000)
                .Select(f => new EmitentsCacheRequest { filter = f });

            if (!filters.Any())
                return Enumerable.Empty<EmitentsCacheFieldsEx>();

            var response = await filters
                .FetchAsync(CacheUpdater.SelectCompaniesAsync);
            var data = response
                .ValueOrThrow(nameof(GetDataFromDhAsync))
                .MapTo<EmitentsCacheFieldsEx>(_mapper);

            return data;
        }


        /// <summary>
        /// Companies by fininstid; ids missing from the cache are looked up in DataHub.
        /// </summary>
        public Task<IDictionary<long, EmitentsCacheFieldsEx>> FindByIdAsync(long[] ids) =>
            Task.Run(() => (IDictionary<long, EmitentsCacheFieldsEx>)FindItems(ids.ToTypedIds("fininstid")).Item1.Values
                .ToDistinctDictionary(v => v.GetPrimaryId(), v => v));

        protected override IEnumerable<object[]> GetKeyValues()
        {
            // Requests kpp last so that GetSortedKeyItems finds it right after the id columns.
            var names = IdFields.Select(v => v.Name).Concat(new[] { "kpp" }).ToArray();
            var data = _repository.GetDataArray(names);
            var sortedKeyItems = SortKeyItems(data);

            return sortedKeyItems;
        }


        
        /// <summary>
        /// OrderBy is a stable sort, so rows with the same kpp key keep their input order.
        /// </summary>
        private static List<EmitentsCacheFieldsEx> SortItems(IEnumerable<EmitentsCacheFieldsEx> data) =>
            data.OrderBy(v => _affiliatesLast(v.kpp))
                .ToList()
                ;

        private static List<object[]> GetSortedKeyItems(IEnumerable<object[]> keyItems)
        {
            var kppIndex = _idFields.Length; // key
            return keyItems
                .OrderBy(v => _affiliatesLast(v[kppIndex]?.ToString()))
                .ToList();
        }
    }
}
