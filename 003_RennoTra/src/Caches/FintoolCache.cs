/*
 * Looks up financial instruments by several kinds of identifier, reading stored rows through the
 * repository and fetching the rest from the data hub through the updater's paged select. The
 * identifier list sets both the filter fields for hub requests and the leading columns of raw key
 * rows, so GetKeyValues and GetSortedKeyItems must agree on column order. Mapped items and raw key
 * rows are ordered by the same rule: status, then newest registration date, then share order.
 * Codes in the base-asset set are dropped before any hub request is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.Providers;
using DataHubAdapter;

namespace RennoTra.Caches
{
    public class FintoolCache : BaseSqliteCache<SelectFintoolCacheFieldsEx>, IFinToolCache
    {
        /// <summary>
        /// The position of each field here is also its column index in the rows built by
        /// GetKeyValues, so reordering or adding entries shifts the status, regdate, fintooltype
        /// and securitykind indexes computed in GetSortedKeyItems.
        /// </summary>
        private static readonly CacheIdField[] _idFields = new[]
        {
            new CacheIdField("fintoolid", true, false, new IdValidator()),
            new CacheIdField("isincode", false, false, new IsinValidator()),
            new CacheIdField("regcode", false, false, null, "regcode_norm"),
            new CacheIdField("nrdcode"),
            new CacheIdField("isin144a", false, false, new IsinValidator()),
            new CacheIdField("moex_code", false, true),
            new CacheIdField("moex_name"),
            new CacheIdField("id_iss", true, false, new IdValidator())
        };

        /// <summary>
        /// Matched case-insensitively, so "Gold" and "GOLD" both hit the "gold" entry. Any code
        /// found here is filtered out of hub lookups in GetDataFromDhAsync.
        /// </summary>
        private static readonly HashSet<string> _baseAssets = new HashSet<string>(new[]
        {
            "RUB", "USD", "EUR", "GBP", "CHF", "JPY", "INR", "CAD", "CNY", "TRY", "UAH",
            "RU000A0JPEB3", "RU000A0JP7K5", "BRIBOVINDM18", "US2605661048", "GB0001383545",
            "US6311011026", "US78378X1072", "DE0008469008", "QT0009982759",

            "CNG", "SGR", "nickel", "KT", "PB", "A98",
            "CFE", "SV", "sugar", "rice", "uranium", "A20", "STL", "coffee", "ZW", "cotton",
            "silver", "lead", "A90", "NG", "ULS", "HU", "CPR", "gas", "aluminum", "XCP", "zinc", "BRO", "ulsd", "SI",
            "COR", "COL", "SLV", "RH", "soybean", "GO", "A92", "URN", "HO", "coal", "PA", "XAG", "NIK", "NI", "BR",
            "soybeanoil", "A31", "SBN", "OIL", "GOL", "SB", "CA", "TT", "ZS", "AL", "11", "CU", "387", "SBO", "EEM",
            "PD", "KE", "GWM", "wheat", "gasoil", "A30", "WBS", "XAL", "ZC", "54", "power", "CCA", "XPT", "corn",
            "crude", "Co", "OH", "SILV", "ZL", "XPD", "ZR", "WHT", "AH", "SUGR", "WTI", "XRH", "gold", "XNI", "53",
            "HC", "palladium", "CC", "BZ", "GC", "copper", "BRN", "ZNC", "SA", "Nl", "377", "RHO", "Zn", "A34", "PLD",
            "39", "cocoa", "MTF", "XZN", "HG", "GD", "ALU", "A91", "rhodium", "B98", "376", "PT", "DEB", "tin", "6",
            "LEA", "PL", "13", "GLD", "gasoline", "platinum", "FE", "60", "PLT", "CRO", "A76", "steel", "CL", "U", "52",
            "RC", "CT", "XFE", "YO", "CVR", "brent", "ALMN", "A99", "SN", "ethanol", "AG", "AM", "RB", "XPB", "AU",
            "59", "XAU", "XSN", "A33", "CTN", "RIC", "GSO", "ETH"
        }, StringComparer.InvariantCultureIgnoreCase);

        private readonly IFintoolsRepository _repository;
        private readonly IEfirMapper _mapper;
        /// <summary>
        /// Held as a factory rather than an instance. The constructor's
        /// Func&lt;IFintoolCacheUpdater&gt; fits this field through delegate return-type
        /// covariance.
        /// </summary>
        private readonly Func<ICacheUpdater> _cacheUpdater;

        public FintoolCache(
            IFintoolsRepository repository,
            IEfirMapper mapper,
            IAddInLogger logger,
            Func<IFintoolCacheUpdater> cacheUpdater)
            : base(cacheUpdater, mapper, logger)
        {
            _repository = repository;
            _mapper = mapper;
            _cacheUpdater = cacheUpdater;

            // The base class sorts through these delegates, so stored items and raw key rows
            // follow the same priority.
            SortIssues = SortItems;
            SortKeyItems = GetSortedKeyItems;
        }

        public CacheType CacheType => CacheType.FintoolCache;

        /// <summary>
        /// Invokes the factory on every access and casts the result back to the fintool-specific
        /// interface, which holds because the constructor only accepts a factory of that type.
        /// </summary>
        private IFintoolCacheUpdater CacheUpdater => (IFintoolCacheUpdater)_cacheUpdater();

        public override IEnumerable<CacheIdField> IdFields => _idFields;

        protected override IEnumerable<SelectFintoolCacheFieldsEx> GetDataFromRepo(string condition)
        {
            return _repository.GetData(condition).MapTo<SelectFintoolCacheFieldsEx>(_mapper);
        }

        protected override async Task<IEnumerable<SelectFintoolCacheFieldsEx>> GetDataFromDhAsync(IEnumerable<TypedId> codes)
        {
            // Base-asset codes are removed before the filters are built. For example, codes "USD"
            // and "RU000A0JP7K5" both match the set and yield no filter.
            var filters = _idFields.GetFilterSetAjusted(codes.Where(v => !_baseAssets.Contains(v.Id)), 25000)
                .Select(f => new FintoolsCacheRequest { filter = f });

            // When every code was a base asset, or none were given, the method returns an empty
            // result without calling the hub.
            if (!filters.Any())
                return Enumerable.Empty<SelectFintoolCacheFieldsEx>();

            // All filter requests are paged through SelectFintoolsAsync. A failed fetch is turned
            // into an exception tagged with this method's name.
            var response = await AllPagesFetcher.FetchAsync(
                        filters, CacheUpdater.SelectFintoolsAsync).ValueOrThrow(nameof(GetDataFromDhAsync));

            return response.MapTo<SelectFintoolCacheFieldsEx>(_mapper);
        }

        protected override IEnumerable<object[]> GetKeyValues()
        {
            // With the eight id fields, the columns are the ids at 0 to 7, then status at 8,
            // regdate at 9, fintooltype at 10 and securitykind at 11.
            var columns = _idFields.Select(v => v.Name).Concat(new[] { "status", "regdate", "fintooltype", "securitykind" })
                                                        .ToArray();

            var keyItems = _repository.GetDataArray(columns);

            return SortKeyItems(keyItems);
        }

        public Dictionary<string, string> GetSecIds(IEnumerable<string> codes)
        {
            // The second value of the tuple is ignored. The result maps each found code's Id
            // string to that instance's moex_code.
            var (dict, _) = FindItems(codes.ToTypedIds());
            return dict.ToDictionary(v => v.Key.Id, v => v.Value.moex_code);
        }

        /// <summary>
        /// Null sorts before any value in OrderBy for nullable keys, while ThenByDescending puts
        /// null dates after all real dates.
        /// </summary>
        private static List<SelectFintoolCacheFieldsEx> SortItems(IEnumerable<SelectFintoolCacheFieldsEx> data) =>
                data.OrderBy(v => v.GetStatus())
                    .ThenByDescending(kv => kv.regdate)
                    .ThenBy(kv =>
                    {
                        return kv.GetShareOrder();
                    }).ToList();

        private static List<object[]> GetSortedKeyItems(IEnumerable<object[]> keyItems)
        {
            // Each index follows the id columns in the order GetKeyValues appends them. With eight
            // id fields, status is 8 and securitykind is 11.
            var statusIndex = _idFields.Count();
            var regdateIndex = _idFields.Count() + 1;
            var fintooltypeIndex = _idFields.Count() + 2;
            var secTypeIndex = _idFields.Count() + 3;

            // This applies the item ordering to untyped rows. Status text and type text are
            // converted through the same helper methods, and a regdate that fails
            // DateTime.TryParse becomes null and sorts last.
            var sortedKeyValues = keyItems
                .OrderBy(v => v[statusIndex] == null ? (SelectFintoolCacheFieldsExt.FintoolStatus?)null : SelectFintoolCacheFieldsExt.GetFintoolStatus(v[statusIndex].ToString()))
                .ThenByDescending(v => DateTime.TryParse(v[regdateIndex]?.ToString(), out var t) ? t : (DateTime?)null)
                .ThenBy(v => v[fintooltypeIndex] == null ? (int?)null : SelectFintoolCacheFieldsExt.GetShareOrder(v[fintooltypeIndex].ToString(), v[secTypeIndex]?.ToString(), v[statusIndex]?.ToString()))
                .ToList();

            return sortedKeyValues;
        }
    }
}
