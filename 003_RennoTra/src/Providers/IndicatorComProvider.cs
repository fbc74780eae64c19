/*
 * Serves index data by combining indicator API calls with the index and fintool caches and a local
 * store. Constituent rows come from the API and are inner-joined with the cached index list, then
 * enriched with index and instrument attributes. Index listings come from the cache when no filter
 * is given, from the local repository when the cache failed to reload, and otherwise from the API.
 * Risk-free curve requests are validated against a fixed set of curve codes before the API call.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;
using System.Collections.Generic;
using RennoTra.Caches;
using static RennoTra.Models.SettingsValidator;
using RennoTra.LocalStorage;
using RennoTra.Log;

namespace RennoTra.Providers
{
    public class IndicatorComProvider : IIndicatorComProvider
    {
        public IndicatorComProvider(IIndicatorApi indicatorApi, IFinToolCache finToolCache, IAddInLogger logger,
            IEfirMapper mapper, IIndexesCache indexesCache, ILocalStorage localStorage)
        {
            _indicatorApi = indicatorApi;
            _logger = logger;
            _fintoolCache = finToolCache;
            _mapper = mapper;
            _indexesCache = indexesCache;
            _localStorage = localStorage;
        }

        /// <summary>
        /// Returns constituents of the requested indexes over a period. The rows are ordered by
        /// index, then by descending weight, then by instrument, and are filtered on the active
        /// flag.
        /// </summary>
        public async Task<IEnumerable<ConstituentFieldsCommandEx>> GetIndexConstituentsAsync(
            TypedId[] ids, DateTime? dateFrom, DateTime? dateTo, bool isActive = true)
        {
            SettingsValidator.EnsureValidPeriod((dateFrom, dateTo));
            // The period is validated before the defaults are applied. With both dates missing,
            // the query covers only today, because dateFrom copies the already defaulted dateTo.
            dateTo ??= DateTime.Today.ToUnspecified();
            dateFrom ??= dateTo;

            if (!ids.HasAny())
            {
                _logger.Warning("Идентификаторы индексов не указаны", nameof(GetIndexConstituentsAsync));
                return Enumerable.Empty<ConstituentFieldsCommandEx>();
            }

            var indexList = _indexesCache.GetAll();
            if (indexList == null)
            {
                _logger.Warning("Ошибка загрузки кеша", nameof(GetIndexConstituentsAsync));
                return Enumerable.Empty<ConstituentFieldsCommandEx>();
            }

            var indexesFindResult = _indexesCache.FindItems(ids);

            // The API is queried by the primary ids the index cache resolved for the requested
            // codes, and a failed result throws.
            var res = await _indicatorApi
                .ConstituentsAsync(indexesFindResult.GetPrimaryIds(), dateFrom, dateTo)
                .ValueOrThrow();

            // Rows without a fintoolid are skipped. The rest become distinct string ids typed as
            // fintoolid, so each instrument is looked up once.
            var fintoolIds = res
                .Select(v =>
                {
                    if (!v.fintoolid.HasValue)
                    {
                        return null;
                    }

                    return v.fintoolid.GetValueOrDefault().ToString();
                })
                .NoNulls().Distinct().ToTypedIds(nameof(ConstituentFields.fintoolid));

            var fintoolIdsFindResult = _fintoolCache.FindItems(fintoolIds);
            // В процессе поиска осуществляем поиск в кэше дополнительно так как в кэше инструментов могут не находиться облигации, валюты, индексы и акции не по 2 порядку
            var notFoundFintoolsIndexesFindResult = _indexesCache.FindItems(fintoolIdsFindResult.Item2.Keys);

            // This is an inner join on index_fintoolid, so constituents whose index is not in the
            // cached list are dropped. Instrument isin and name come from the fintool cache first,
            // then from the index cache; otherwise only a warning is logged.
            var requestedData = res?.Join(indexList, c => c.index_fintoolid, i => i.fintoolid,
                            (c, i) =>
                            {
                                var v = _mapper.Map<ConstituentFieldsCommandEx>(c);
                                v.IsActive = i.IsActive();
                                v.country_index = i.country;
                                v.nickname_index = i.nickname;
                                v.isincode_index = i.isincode;

                                var fintoolId = TypedId.FintoolId(v.fintoolid);

                                if (fintoolIdsFindResult.Item1.TryGetValue(fintoolId,
                                    out var fintooolResult))
                                {
                                    v.isincode_fintool = fintooolResult.isincode;
                                    v.shortname_fintool = fintooolResult.nickname;
                                }
                                else if (notFoundFintoolsIndexesFindResult.Item1.TryGetValue(fintoolId,
                                    out var notFoundIndexFintooolResult))
                                {
                                    v.isincode_fintool = notFoundIndexFintooolResult.isincode;
                                    v.shortname_fintool = notFoundIndexFintooolResult.nickname;
                                }
                                else
                                {
                                    _logger.Warning(
                                        $"Инструмент {fintoolId} не найден среди ценных бумаг и индексов", nameof(GetIndexConstituentsAsync));
                                }

                                return v;
                            }).OrderBy(v => v.index_fintoolid).ThenByDescending(v => v.weight)
                .ThenBy(v => v.fintoolid).UpdateRequestedCodesDistinct(
                    _indexesCache, ids, indexesFindResult, false);

            // When isActive is true, rows for inactive indexes are removed. Rows carrying a
            // requested-code error are kept so that unresolved codes still appear.
            return isActive
                ? requestedData?.Where(row => !isActive || row.IsActive
                || row.RequestedCodeError.Is())
                : requestedData;
        }

        public Task<IEnumerable<ListFields>> GetIndexesAsync()
        {
            return GetIndexesAsync(null);
        }

        /// <summary>
        /// Gets the indexes list.
        /// </summary>
        /// <param name="filterItems">The filter items.</param>
        public async Task<IEnumerable<ListFields>> GetIndexesAsync(FilterItem[] filterItems)
        {
            // A null or empty filter returns the whole cached list, ordered by fintoolid, or an
            // empty sequence if the cache holds nothing.
            if (filterItems.HasNothing())
            {
                // Для входящих параметров null возвращаем все данные
                return _indexesCache.GetAll()?.OrderBy(v => v.fintoolid)
                    ?? Enumerable.Empty<ListFields>();
            }

            // After a failed cache reload the filter is built with the flag set and run against
            // the local repository instead of the API.
            if (_indexesCache.CacheState == CacheState.FailedReload)
            {
                string offlineFilter = filterItems.CreateAndFilter<ListFields>(true);
                return _localStorage.IndexesRepository.GetData(offlineFilter);
            }
            string filter = filterItems.CreateAndFilter<ListFields>();
            return await _indicatorApi.ListAsync(filter).ValueOrThrow();
        }

        public async Task<IEnumerable<ConstituentFieldsEx>> GetIndexesBySecurity(
            TypedId id, DateTime? dateFrom, DateTime? dateTo, bool isActive)
        {
            // A security that the fintool cache cannot resolve yields an empty result rather than
            // an error.
            if (!_fintoolCache.TryFindItem(id, out var findResult))
            {
                return Enumerable.Empty<ConstituentFieldsEx>();
            }

            var indexList = _indexesCache.GetAll();
            if (indexList == null)
            {
                _logger.Warning("Ошибка загрузки кеша", nameof(GetIndexesBySecurity));
                return Enumerable.Empty<ConstituentFieldsEx>();
            }

            // Dates default as in GetIndexConstituentsAsync, but no period validation is done
            // here.
            var dateAs = dateTo ?? DateTime.Today.ToUnspecified();
            var start = dateFrom ?? dateAs;

            var res = await _indicatorApi
                .ConstituentsAsync(new[] { findResult.Item2.fintoolid.Value }, start, dateAs)
                .ValueOrThrow();

            // Each constituent row gets the name, English name and isin of its index from the
            // cache, and rows whose index is not cached are dropped.
            var requestedData = res?.Join(indexList, c => c.index_fintoolid, i => i.fintoolid,
                    (c, i) =>
                    {
                        var v = _mapper.Map<ConstituentFieldsEx>(c);
                        v.nickname = i.nickname;
                        v.enickname = i.enickname;
                        v.isincode = i.isincode;
                        v.IsActive = i.IsActive();
                        return v;
                    })
                .ToList();

            return !isActive ? requestedData : requestedData.Where(row => row.IsActive);
        }

        public async Task<IEnumerable<RiskFreeFields>> GetRiskFreeAsync(
            DateTime date, string curveCode, int numDecimals = 4, RiskDateType dateType = RiskDateType.Last)
        {
            // Validation order matters for the exception raised: a missing code throws
            // ArgumentNullException, an unlisted code throws ArgumentException listing the allowed
            // codes, and numDecimals must lie in 0..6 inclusive, so 7 throws.
            if (curveCode.IsNone())
            {
                throw new ArgumentNullException(nameof(curveCode));
            }

            if (!_curveCodes.Contains(curveCode))
            {
                throw new ArgumentException(
                    "Аргумент curveCode должен принимать одно из значений: " + _curveCodes.Join(", "));
            }

            if (numDecimals < 0 || numDecimals > 6)
            {
                throw new ArgumentException("Аргумент numDecimals должен принимать значение от 0 до 6");
            }

            return await _indicatorApi.RiskFreeAsync(date, curveCode, numDecimals, dateType)
                .ValueOrThrow();
        }

        private readonly IIndicatorApi _indicatorApi;
        private readonly IAddInLogger _logger;
        private readonly IFinToolCache _fintoolCache;
        private readonly IEfirMapper _mapper;
        private readonly IIndexesCache _indexesCache;
        private readonly ILocalStorage _localStorage;

        /// <summary>
        /// These are the allowed curve codes. Lookup uses the default string comparer, so matching
        /// is case-sensitive.
        /// </summary>
        private static readonly HashSet<string> _curveCodes =
            new()
            {
                "MOEX.RUB.ZCYC",
                "UST.USD.DYCR",
                "ECB.EUR.ZCYC",
                "CCDC.CNY.ZCYC"
            };
    }
}
