/*
 * Serves exchange market data: dividend yields, clearing risk parameters, derivative underlyings,
 * futures, options, stocks and stock boards. It resolves requested instrument codes through local
 * caches, builds text filter expressions, and calls the remote exchange, risk and info APIs, often
 * in batches. Several public methods follow the same path: look codes up in a cache, turn found
 * items into primary ids, fetch, then call UpdateRequestedCodes or UpdateRequestedCodesDistinct so
 * each row carries the code it was requested under. Filter strings come from the internal static
 * helpers and are combined with " and ". Shared state is limited to two static lookup sets used by
 * the validators, a static PFI validator created on first use, and a local repository that holds
 * the base futures list.
 */
using Autofac.Features.AttributeFilters;
using DataHubAdapter;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using Efir.DataHub.Models.Requests.V2.Risk;
using DataHubAdapter.Extensions;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.LocalStorage;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using RennoTra.SystemEx;

namespace RennoTra.Providers
{
    public partial class MoexComProvider : IMoexComProvider
    {
        private readonly IInfoApi _infoApi;
        private readonly IMoexApi _moexApi;
        private readonly IMoexProvider _moexProvider;
        private readonly IRiskApi _riskApi;
        /// <summary>
        /// Fintool cache that resolves requested codes to instruments and their primary ids; it
        /// also supplies issuer sectors for stock rows.
        /// </summary>
        private readonly IFinToolCache _fintoolCache;
        /// <summary>
        /// Options cache used to resolve option codes, including every board variant of an option
        /// in GetOptionParamsAsync.
        /// </summary>
        private readonly IOptionsCache _optionsCache;
        private readonly ICurrenciesCache _currenciesCache;
        private readonly IWorkingDaysProvider _workingDaysProvider;
        private readonly IEfirMapper _mapper;
        private readonly IAddInLogger _logger;
        /// <summary>
        /// Local storage that keeps the base futures list between calls so the info API is queried
        /// only when it holds no data.
        /// </summary>
        private readonly ILocalStorage _localStorage;
        /// <summary>
        /// Allowed instrument type ids and board group ids. ValidateInstrumetTypes and
        /// ValidateBoardGroupsAsync keep only the requested ids found in these sets, which are
        /// built with ToHashSetInvariant.
        /// </summary>
        private static readonly HashSet<string> 
            _instrTypes = new[]
            {
                "cb_bond",
                "common_share",
                "corporate_bond",
                "depositary_receipt",
                "etf_ppif",
                "euro_bond",
                "exchange_bond",
                "exchange_ppif",
                "ifi_bond",
                "interval_ppif",
                "municipal_bond",
                "ofz_bond",
                "preferred_share",
                "private_ppif",
                "public_ppif",
                "state_bond",
                "stock_mortgage",
                "subfederal_bond"
            }.ToHashSetInvariant(),
            _grp = new[]
            {
                "stock_bonds",
                "stock_dr",
                "stock_etf",
                "stock_eurobond",
                "stock_mortgage",
                "stock_ppif",
                "stock_shares"
            }.ToHashSetInvariant();
        /// <summary>
        /// Static, so the validator built from the underlying-asset list on the first
        /// ValidatePfiCode call is shared by every instance of the provider for the life of the
        /// process.
        /// </summary>
        private static PfiValidator _pfiValidator;

        /// <summary>
        /// All collaborators arrive through the constructor and are stored as given; none is
        /// checked here, so a missing dependency shows up only when a method first uses it.
        /// </summary>
        public MoexComProvider(IInfoApi infoApi, IMoexApi moexApi, IMoexProvider moexProvider, IRiskApi riskApi,
            IFinToolCache finToolCache, IOptionsCache optionsCache, ICurrenciesCache currenciesCache,
            IWorkingDaysProvider workingDaysProvider, IEfirMapper mapper, IAddInLogger logger, ILocalStorage localStorage)
        {
            _infoApi = infoApi;
            _moexApi = moexApi;
            _moexProvider = moexProvider;
            _riskApi = riskApi;
            _fintoolCache = finToolCache;
            _optionsCache = optionsCache;
            _currenciesCache = currenciesCache;
            _workingDaysProvider = workingDaysProvider;
            _mapper = mapper;
            _logger = logger;
            _localStorage = localStorage;
        }
        
        /// <summary>
        /// Returns dividend yield rows for the requested codes, sorted by year and tagged with the
        /// code each row was requested under.
        /// </summary>
        public async Task<IEnumerable<DividendYieldFieldsEx>> GetDividendYieldAsync(TypedId[] codes)
        {
            // When the fintool cache cannot resolve the codes, no request is sent. The empty
            // sequence is still passed through UpdateRequestedCodesDistinct with the lookup
            // result, so unresolved input gets the same requested-code handling.
            if (!_fintoolCache.TryFindItems(codes, out var result))
                return Enumerable.Empty<DividendYieldFieldsEx>().UpdateRequestedCodesDistinct(_fintoolCache, codes, result);

            // Primary ids of the resolved instruments go out in batches of 100 per
            // DividendYieldRequest; 250 ids give three calls of 100, 100 and 50. ValueOrThrow with
            // the method name raises if a fetch fails instead of returning partial data.
            var resItemsChunks = await result.Item1
                .GetPrimaryIds()
                .PrepareBatch(100, batch =>
                    new DividendYieldRequest
                    {
                        FintoolIds = batch
                    }
                )
                .FetchAsync(rq => _moexApi.DividendYieldAsync(rq))
                .ValueOrThrow("GetDividendYieldAsync");

            // Sorting by year happens after all batches are combined, so batch boundaries do not
            // affect the order.
            var resItems = resItemsChunks
                .OrderBy(v => v.year);

            return resItems.UpdateRequestedCodesDistinct(_fintoolCache, codes, result);
        }

        /// <summary>
        /// Fetches indicative currency-market risk parameters for one instrument, or for all when
        /// fintoolId is null, on the given date.
        /// </summary>
        public async Task<IEnumerable<NccIndicativeRiskCurrencyFields>> GetNccIndicativeRiskCurrencyAsync(long? fintoolId = null, DateTime? date = null)
        {
            // An explicit date is used as is; only a null date falls back to the previous working
            // day. The four risk methods below use the same rule.
            var calcDt = date ?? 
                (await PreviousWorkingDayAsync(date));
            return (await _moexApi.NccIndicativeRiskCurrencyAsync(new NccIndicativeRiskCurrencyRequest
                    { FintoolId = fintoolId, Date = calcDt}).ValueOrThrow()
                ).MapTo<NccIndicativeRiskCurrencyFields>(_mapper);
        }

        /// <summary>
        /// Same flow as the currency variant, for the stock market, mapped to
        /// NccIndicativeRiskFondFields.
        /// </summary>
        public async Task<IEnumerable<NccIndicativeRiskFondFields>> GetNccIndicativeRiskFondAsync(long? fintoolId = null, DateTime? date = null)
        {
            var calcDt = date ?? 
                (await PreviousWorkingDayAsync(date));
            return (await _moexApi.NccIndicativeRiskFondAsync(new NccIndicativeRiskFondRequest
                { FintoolId = fintoolId, Date = calcDt }).ValueOrThrow()
            ).MapTo<NccIndicativeRiskFondFields>(_mapper);
        }

        /// <summary>
        /// Futures indicative risk rows are mapped to the same NccIndicativeRiskCurrencyFields type
        /// that the currency variant uses.
        /// </summary>
        public async Task<IEnumerable<NccIndicativeRiskCurrencyFields>> GetNccIndicativeRiskFuturesAsync(long? fintoolId = null, DateTime? date = null)
        {
            var calcDt = date ?? 
                (await PreviousWorkingDayAsync(date));
            return (await _moexApi.NccIndicativeRiskFuturesAsync(new NccIndicativeRiskFuturesRequest
                { FintoolId = fintoolId, Date = calcDt }).ValueOrThrow()
            ).MapTo<NccIndicativeRiskCurrencyFields>(_mapper);
        }

        /// <summary>
        /// Market risk for the currency market; the date default and the mapping follow the
        /// indicative methods.
        /// </summary>
        public async Task<IEnumerable<NccMarketRiskCurrencyFields>> GetNccMarketRiskCurrencyAsync(long? fintoolId = null, DateTime? date = null)
        {
            var calcDt = date ?? 
                (await PreviousWorkingDayAsync(date));
            return (await _moexApi.NccMarketRiskCurrencyAsync(new NccMarketRiskCurrencyRequest
                { FintoolId = fintoolId, Date = calcDt }).ValueOrThrow()
            ).MapTo<NccMarketRiskCurrencyFields>(_mapper);
        }

        /// <summary>
        /// Market risk for the stock market, mapped to NccMarketRiskFields.
        /// </summary>
        public async Task<IEnumerable<NccMarketRiskFields>> GetNccMarketRiskFondAsync(long? fintoolId = null, DateTime? date = null)
        {
            var calcDt = date ?? 
                (await PreviousWorkingDayAsync(date));
            return (await _moexApi.NccMarketRiskFondAsync(new NccMarketRiskFondRequest
                { FintoolId = fintoolId, Date = calcDt }).ValueOrThrow()
            ).MapTo<NccMarketRiskFields>(_mapper);
        }

        /// <summary>
        /// Asks the working-days provider for the 14 days ending at the given date, or at yesterday
        /// when date is null, and returns the last working day in that window. For example, a call
        /// on a Monday with null gives a window ending on Sunday; if the weekend is non-working,
        /// the result is Friday. If the provider returns null, the result falls back to today.
        /// </summary>
        private async Task<DateTime> PreviousWorkingDayAsync(DateTime? date)
            => (await _workingDaysProvider.GetWorkingDaysAsync((date ?? DateTime.Today.ToUnspecified().AddDays(-1)).AddDays(-14), date ?? DateTime.Today.ToUnspecified().AddDays(-1)))
                ?.LastDate ?? DateTime.Today.ToUnspecified();

        /// <summary>
        /// Returns underlying assets of derivatives whose trading period overlaps [dateFrom,
        /// dateTo] for the chosen derivative type, or for any type when All is requested.
        /// </summary>
        public async Task<IEnumerable<DerivativesUderlyingAssetFields>> GetDerivativeBaseAssetsAsync(DateTime? dateFrom = null, DateTime? dateTo = null, DerivativeType derivativeType = DerivativeType.All)
        {
            // The three old option kinds are no longer filtered separately. They are widened to
            // All and a warning is logged, so the call does not fail.
            if (derivativeType == DerivativeType.OptionAsset || derivativeType == DerivativeType.OptionShareAsset
                                                             || derivativeType == DerivativeType.OptionFutureAsset)
            {
                derivativeType = DerivativeType.All;
                _logger.Warn("MoexComApi.DerivativeBaseAssets: В аргуменете derivativeType указано устаревшее значение, будут возвращены данные по всем типам деривативов");
            }

            // Both bounds default to today, so a call without dates selects assets whose ranges
            // include today. The bounds are assigned before the local filter functions run, and
            // those functions read the updated values through the closure.
            dateFrom = dateFrom ?? DateTime.Today.ToUnspecified();
            dateTo = dateTo ?? DateTime.Today.ToUnspecified();
            // Equal bounds are allowed; only a reversed range is rejected.
            if (dateTo < dateFrom)
            {
                throw new ArgumentException($"Аргумент dateTo должен быть больше или равен аргументу dateFrom");
            }

            // The whole underlying-asset list is loaded and filtered in memory; no date filter is
            // sent with this call.
            IEnumerable<DerivativesUderlyingAssetFields> answer = await _moexProvider.GetDerivativeUnderlyingAssetsAsync();

            // A specific type uses only its own range check. A type with no case in the switch
            // gets a filter that rejects every row.
            if (derivativeType != DerivativeType.All)
            {
                return answer.Where(GetMethodForSuitability(derivativeType));
            }

            // For All, a filter is built for every enum value. Values without a range map to an
            // always-false filter, which never makes Any true, so the effective checks are the
            // future, spread, share option and future option ranges.
            var allMethods = EnumExtensions.GetValues<DerivativeType>()
                .Select(GetMethodForSuitability)
                .Where(v => v != null)
                .ToArray();

            // A row with none of the eight range dates set is always kept, so assets with no
            // recorded period appear under All. A row with at least one date is kept only if some
            // type's overlap check passes.
            return answer.Where(a => !(a.fut_min_exp_date != null || a.fut_max_exp_date != null 
                                                                || a.spread_min_exp_date != null || a.spread_max_exp_date != null 
                                                                || a.o_sh_minstartdate != null || a.o_sh_maxenddate != null 
                                                                || a.o_fut_minstartdate != null || a.o_fut_maxenddate != null) 
                                     || allMethods.Any(m => m(a)));

            // Определяет является ли конкретная функция(фильтр) подходящей для заданного DerivativeType
            // t - тип дериватива для которого нужено проверить возможность его обработки данным методом
            // Возвращает фильтр пригодный для данного типа или фильтр, отклоняющий все записи, если указанный тип не поддерживается
            Func<DerivativesUderlyingAssetFields, bool> GetMethodForSuitability(DerivativeType t)
            {
                // Each check is an interval overlap: dateFrom <= range end and dateTo >= range
                // start. These are lifted nullable comparisons, so a null start or end makes the
                // check false. For a range from day 1 to day 20 with dateFrom on day 15 and dateTo
                // on day 25, 15 <= 20 and 25 >= 1 hold, so the row passes. Call and put share
                // options use one pair of fields, as do call and put future options.
                return t switch
                {
                    DerivativeType.FutureAsset => v => dateFrom <= v.fut_max_exp_date && dateTo >= v.fut_min_exp_date,
                    DerivativeType.SpreadAsset => v => dateFrom <= v.spread_max_exp_date && dateTo >= v.spread_min_exp_date,
                    DerivativeType.OptionCallAsset or DerivativeType.OptionPutAsset =>
                        v => dateFrom <= v.o_sh_maxenddate && dateTo >= v.o_sh_minstartdate,
                    DerivativeType.OptionCallFutureAsset or
                        DerivativeType.OptionPutFutureAsset =>
                        v => dateFrom <= v.o_fut_maxenddate && dateTo >= v.o_fut_minstartdate,
                    _ => v => false
                };
            }
        }

        /// <summary>
        /// Lists futures by expiration range and by optional two-letter base asset prefixes, with
        /// spread contracts removed.
        /// </summary>
        public async Task<IEnumerable<FuturesFieldsRetyped>> GetFuturesListAsync(DateTime? expirationDateMin = null,
            DateTime? expirationDateMax = null, string[] baseAssets = null)
        {
            // Any code that is not exactly two characters rejects the whole call; null means no
            // code filter.
            if (baseAssets != null && baseAssets.Any(a => a.Length != 2))
            {
                throw new ArgumentException($"В аргументе baseAssets можно указывать только коды длиной 2 символа");
            }

            var filter = GetFuturesListFilter(expirationDateMin, expirationDateMax, baseAssets);
            // Spread removal runs locally on the mapped rows after the server has applied the
            // filter.
            return RemoveSpreadsFromFutures(await GetFuturesAsync(filter));
        }

        /// <summary>
        /// Sends the filter string unchanged in a single FuturesCacheRequest and maps the result;
        /// this method does no paging, while GetOptionsListAsync fetches all pages.
        /// </summary>
        public async Task<IEnumerable<FuturesFieldsRetyped>> GetFuturesAsync(string filter)
        {
            var answer = await _moexApi.FuturesAsync(
                new FuturesCacheRequest
                {
                    filter = filter,
                })
                .ValueOrThrow();
            return answer.MapTo<FuturesFieldsRetyped>(_mapper);
        }
        
        /// <summary>
        /// Lists options whose expiration window meets the given bounds, optionally narrowed by
        /// base asset codes and by whether the underlying is a future or a share.
        /// </summary>
        public async Task<IEnumerable<OptionsFieldsEx>> GetOptionsListAsync(DateTime? expirationStartDateMax = null,
            DateTime? expirationEndDateMin = null, BaseAssetCategory baseAssetCategory = BaseAssetCategory.ALL, string[] baseAssets = null)
        {
            // Two-character codes become prefix matches and four-character codes exact matches in
            // GetBaseAssetsFilter; any other length rejects the call.
            if (baseAssets != null && baseAssets.Any(a => a.Length != 2 && a.Length != 4))
            {
                throw new ArgumentException($"В аргументе baseAssets можно указывать коды длиной 2 или 4 символа");
            }

            var filter = GetOptionsListFilter(expirationStartDateMax, expirationEndDateMin, baseAssets);

            // AllPagesFetcher requests pages of the same filtered request and combines them before
            // ValueOrThrow; spreads are dropped afterwards.
            var answer = RemoveSpreadsFromOptions(await AllPagesFetcher.FetchAllPages(
                    new OptionsCacheRequest
                    {
                        filter = filter,
                    }, 
                    i => _moexApi.OptionsAsync(i))
                .ValueOrThrow());
            
            // The category split calls CheckFutureBySecId on each secid. FUTURES keeps the rows
            // where it returns true, SHARES keeps the rest, including rows with a null secid, and
            // any other value returns everything.
            return baseAssetCategory switch
            {
                BaseAssetCategory.FUTURES => answer.Where(r => CheckFutureBySecId(r.secid)),
                BaseAssetCategory.SHARES => answer.Where(r => !CheckFutureBySecId(r.secid)),
                _ => answer
            };
        }

        /// <summary>
        /// Builds the futures query text by putting the base asset part, which counts only
        /// two-letter codes, in front of the expiration part. For example, baseAssets {"Si"} with
        /// no dates gives ((secid like 'Si%')) and (expiration_date &gt;= today as formatted by
        /// ToSqlDate).
        /// </summary>
        internal static string GetFuturesListFilter(DateTime? expirationDateMin, DateTime? expirationDateMax, 
            string[] baseAssets)
        {
            var expirationFilter = GetExpirationDateFuturesFilter(expirationDateMin, expirationDateMax);
            // Null baseAssets is replaced by an empty array because GetBaseAssetsFilter2Letters
            // enumerates it directly.
            var codeFilter = GetBaseAssetsFilter2Letters(baseAssets ?? Array.Empty<string>(), "secid");

            // When Is() is false for the code filter, such as the null returned when no two-letter
            // codes remain, only the expiration condition is used.
            return !codeFilter.Is()
                ? expirationFilter
                : $"{codeFilter} and {expirationFilter}";
        }

        /// <summary>
        /// Builds the options filter the same way as the futures filter, but codes are matched
        /// against underlying_symbol and may be two or four characters long.
        /// </summary>
        internal static string GetOptionsListFilter(DateTime? expirationStartDateMax, DateTime? expirationEndDateMin, 
            string[] baseAssets)
        {
            var expirationFilter = GetExpirationDateOptionsFilter(expirationStartDateMax, expirationEndDateMin);
            var codeFilter = GetBaseAssetsFilter(baseAssets, "underlying_symbol");

            return !codeFilter.Is()
                ? expirationFilter
                : $"{codeFilter} and {expirationFilter}";
        }

        /// <summary>
        /// Проверяет SecId опциона: первый символ после второй позиции, не являющийся цифрой или точкой,
        /// должен быть A (Call) или B (Put).
        /// </summary>
        internal static bool CheckFutureBySecId(string secid)
        {
            // A null secid counts as no match, so such rows fall under SHARES in
            // GetOptionsListAsync.
            if (secid == null)
            {
                return false;
            }

            // The first two characters are skipped, then any digits and dots. "RI100000BF3" skips
            // "RI" and "100000" and stops at 'B', giving true; "SR300CD2" stops at 'C', giving
            // false. A string of two characters or fewer uses the placeholder 'e', and a string
            // with no qualifying character yields the default '\0'; both give false.
            var ch = secid.Length > 2 ? secid.Skip(2).FirstOrDefault(s => !char.IsDigit(s) && s != '.') : 'e';

            return ch == 'A' || ch == 'B';
        }

        /// <summary>
        /// Builds the futures expiration condition: expiration_date is at least the minimum, which
        /// is today when null, and at most the maximum only when a maximum is given.
        /// </summary>
        internal static string GetExpirationDateFuturesFilter(DateTime? expirationDateMin, DateTime? expirationDateMax)
        {
            var expirationDateMinUnspecified = expirationDateMin ?? DateTime.Today.ToUnspecified();
            
            // A maximum earlier than the effective minimum throws. With a null minimum the
            // comparison is against today, so a maximum in the past is rejected on its own.
            if (expirationDateMax != null && expirationDateMax < expirationDateMinUnspecified)
            {
                throw new ArgumentException("Аргумент expirationDateMax должен быть больше или равен аргументу expirationDateMin");
            }

            var expirationDateMaxString = expirationDateMax == null ? 
                null : $" and (expiration_date <= {expirationDateMax.ToSqlDate()})";
            
            return $"(expiration_date >= {expirationDateMinUnspecified.ToSqlDate()})" +
                   $"{expirationDateMaxString}";
        }

        /// <summary>
        /// Builds the options window condition: end_option_exp must be on or after
        /// expirationStartDateMax (today when null), and when expirationEndDateMin is given,
        /// start_option_exp must be on or before it. Together the two parts select options whose
        /// [start, end] window meets both bounds.
        /// </summary>
        internal static string GetExpirationDateOptionsFilter(DateTime? expirationStartDateMax, DateTime? expirationEndDateMin)
        {
            var expirationStartDateMaxUnspecified = expirationStartDateMax ?? DateTime.Today.ToUnspecified();

            // The order check uses the argument as passed, not the today default; with a null
            // expirationStartDateMax the lifted comparison is false and nothing is thrown.
            if (expirationEndDateMin != null && expirationEndDateMin < expirationStartDateMax)
            {
                throw new ArgumentException("Аргумент expirationDateMax должен быть больше или равен аргументу expirationDateMin");
            }

            var expirationEndDateMinString = expirationEndDateMin == null
                ? null
                : $" and (start_option_exp <= {expirationEndDateMin.ToSqlDate()})";

            return $"(end_option_exp >= {expirationStartDateMaxUnspecified.ToSqlDate()})" +
                   $"{expirationEndDateMinString}";
        }

        /// <summary>
        /// Turns two-character codes into SQL LIKE prefix patterns on fieldName, doubling single
        /// quotes as SQL string literals require. For example, {"Si", "RI", "SBER"} on secid gives
        /// ((secid like 'Si%') or (secid like 'RI%')); the four-character code is ignored here.
        /// Returns null when no two-character code is present.
        /// </summary>
        internal static string GetBaseAssetsFilter2Letters(string[] baseAssets, string fieldName)
        {
            var arrBaseAssets = baseAssets
                .Where(a => a.Length == 2)
                .Select(a => $"'{a.Replace("'", "''")}%'");

            return arrBaseAssets.Count() > 0
                ? $"({arrBaseAssets.Select(v => $"({fieldName} like {v})").Join(" or ")})"
                : null;
        }
        
        /// <summary>
        /// Collects four-character codes into one IN list on fieldName. For example, {"SBER",
        /// "GAZP"} gives (underlying_symbol in ('SBER', 'GAZP')). Quotes are doubled as in the
        /// two-letter variant, and the method returns null when there are no such codes.
        /// </summary>
        internal static string GetBaseAssetsFilter4Letters(string[] baseAssets, string fieldName)
        {
            var arrBaseAssets = baseAssets
                .Where(a => a.Length == 4)
                .Select(a => $"'{a.Replace("'", "''")}'");

            return arrBaseAssets.Count() > 0
                ? $"({fieldName} in ({arrBaseAssets.Join(", ")}))"
                : null;
        }

        /// <summary>
        /// Combines both code forms. When both parts exist, they are wrapped as (prefix part or
        /// exact part); otherwise the pair, with the missing side null, goes to Join with " or ",
        /// and callers test the result with Is() before using it.
        /// </summary>
        internal static string GetBaseAssetsFilter(string[] baseAssets, string fieldName)
        {
            // Null input is treated as no codes so both helpers can enumerate it.
            baseAssets = baseAssets ?? Array.Empty<string>();
            var filter2 = GetBaseAssetsFilter2Letters(baseAssets, fieldName);
            
            var filter4 = GetBaseAssetsFilter4Letters(baseAssets, fieldName);
            
            return filter2 != null && filter4 != null
                ? $"({filter2} or {filter4})"
                : new [] {filter2, filter4}.Join(" or ");
        }

        /// <summary>
        /// Спрэдом считаем SecId, если у него буквы первой и второй пары есть и одинаковы (PPPP-PPPP).
        /// Такие пары фьючерсов также встречаются вне даты экспирации (даты экспирации связок - AYMM-MM.YY)
        /// BRM1-8.21 BRN1-8.21
        /// SiM1-1.22 SiM1-2.22
        /// SiM1-3.22 SiM1-4.22
        /// SiM1-3.22 SiM1-5.22
        /// </summary>
        [SuppressMessage("ReSharper", "AccessToModifiedClosure")]
        private static bool IsSpread(string secId)
            => secId.Length == 8 && secId[0] == secId[4] && secId[1] == secId[5];

        /// <summary>
        /// Keeps the rows whose secid does not fit the IsSpread pattern: eight characters, with the
        /// first two repeated at positions 4 and 5.
        /// </summary>
        private static IEnumerable<FuturesFieldsRetyped> RemoveSpreadsFromFutures(IEnumerable<FuturesFieldsRetyped> futures)
        {
            return futures.Where(f => !IsSpread(f.secid));
        }

        /// <summary>
        /// Applies the same spread rule to the option rows in GetOptionsListAsync.
        /// </summary>
        private static IEnumerable<OptionsFieldsEx> RemoveSpreadsFromOptions(IEnumerable<OptionsFieldsEx> options)
        {
            return options.Where(f => !IsSpread(f.secid));
        }

        /// <summary>
        /// Requests PFI parameters for codes that need not be fintool ids, so each code gets a
        /// temporary negative id that ties its response row back to it.
        /// </summary>
        public async Task<IEnumerable<PfiParamsResponseEx>> GetPfiParamsAsync(TypedId[] instrumentCodes, DateTime date, MoexPriceType moexPriceType = MoexPriceType.Close)
        {
            // Ids are -1, -2 and so on by position, so duplicate codes still get distinct keys.
            // For example, codes A and B give {-1: A, -2: B}.
            var fakeIdsMap = instrumentCodes
                .Select((code, i) => (-(i + 1), code))
                .ToDictionary(k => (long)k.Item1, v => v.code);

            // Each request sends the code's Id as isin and its temporary id as FintoolId, together
            // with the shared date and the name of the price type.
            Func<KeyValuePair<long, TypedId>, PfiParamsRequestEx> createPfiParamsRequest = v =>
            {
                var result = new PfiParamsRequestEx
                {
                    isin = v.Value.Id,
                    FintoolId = v.Key,
                    date = date,
                    moexPriceType = moexPriceType.ToString()
                };
                return result;
            };

            // All codes go out in a single call, without batching.
            var answer = await _riskApi.GetPfiParamsFintoolAsync(
                    fakeIdsMap
                        .Select(createPfiParamsRequest)
                        .ToArray()
                )
                .ValueOrThrow();

            // Rows whose FintoolId is one of the temporary ids get the original code's Id and Type
            // written back; rows with any other FintoolId are returned as they came.
            foreach (var item in answer.Where(v=>fakeIdsMap.ContainsKey(v.FintoolId)))
            {
                var recoveredCode = fakeIdsMap[item.FintoolId];
                item.RequestedCode = recoveredCode.Id;
                item.RequestedType = recoveredCode.Type;
            }
            return answer;
        }

        /// <summary>
        /// Values options on a date: the options are first resolved for that date through
        /// GetOptionParamsAsync, then one request per resolved option is sent to the risk API in a
        /// single call.
        /// </summary>
        public async Task<IEnumerable<OptionValuesFieldsEx>> GetOptionValuesAsync(TypedId[] optionCodes, DateTime date)
        {
            Func<KeyValuePair<TypedId, OptionsFieldsEx>, OptionValuesRequestEx> createOptionValuesRequest = v =>
            {
                var result = new OptionValuesRequestEx
                {
                    date = date
                };
                result.IdIss = v.Value.id_options;
                // If the requested Id equals the option's numeric id, the secid is sent instead;
                // otherwise the requested Id is sent as given. For example, a request for "12345"
                // whose id_options is 12345 sends the secid.
                result.id = v.Value.id_options.ToString() == v.Key.Id ? v.Value.secid : v.Key.Id;
                return result;
            };
            // Passing the date makes GetOptionParamsAsync pick, for each requested code, the board
            // entry that is current on that date.
            var allOptionsParams = await GetOptionParamsAsync(optionCodes, date);

            // Requested codes are attached before ToPrimaryIdDictionary; the resulting pairs of
            // TypedId key and option row feed createOptionValuesRequest.
            var answer = await _riskApi.GetOptionValuesAsync(
                    allOptionsParams.UpdateRequestedCodesDistinct(_optionsCache, optionCodes)
                        .ToPrimaryIdDictionary()
                        .Select(createOptionValuesRequest)
                        .ToArray()
                )
                .ValueOrThrow();

            return answer;
        }

        /// <summary>
        /// Дает информацию об опционах.
        /// В параметре calcDate дата для расчета.
        /// Если calcDate == null, то метод работает в соответствии со старой версией.
        /// Если calcDate != null, то выборка будет учитывать среди всех бордов только последний действующий для заданной даты.
        /// Такая необходимость связана с тем, что некоторые опционы имеют в списке доступных опционов разные позиции для разных бордов.
        /// Например опцион AW1000C050 - для борда RFUD дата экспирации 16.12.2022, для борда OPTS дата экспирации 18.07.2022.
        /// </summary>
        public Task<IEnumerable<OptionsFieldsEx>> GetOptionParamsAsync(TypedId[] optionCodes, DateTime? calcDate = null)
        {
            // Without a date, the cache's own identifier check decides which option rows are
            // returned.
            if (calcDate == null)
            {
                return Task.FromResult(
                    _optionsCache.CheckIdentifiers(optionCodes)
                );
            }

            // FindAllItems returns every matching cache entry for each requested code, so the
            // board variants of one option can be compared.
            var (cacheItems, requestedCodesInfo) = _optionsCache.FindAllItems(optionCodes);

            var d = cacheItems
                .Select(v =>
                {
                    // Each match contributes its main row (Item2) and its extra rows (Item3), and
                    // all of them are sorted by end_option_exp in ascending order.
                    var arr = v
                        .SelectMany(i => new[] { i.Item2 }.Concat(i.Item3))
                        .OrderBy(i => i.end_option_exp)
                        .ToArray();

                    // The earliest row still alive on calcDate is preferred; if there is none, the
                    // latest already expired row is taken. Rows without an end date are never
                    // chosen. With end dates on days 5, 20 and 40 and calcDate on day 10, day 20
                    // is picked; with calcDate on day 50, day 40 is picked. If every row lacks an
                    // end date, the value is null.
                    var answerItem =
                        arr.FirstOrDefault(i => i.end_option_exp != null && i.end_option_exp >= calcDate)
                        ?? arr
                            .OrderByDescending(i => i.end_option_exp)
                            .FirstOrDefault(i => i.end_option_exp != null && i.end_option_exp < calcDate);


                    return (v.Key, answerItem);
                })
                .ToDictionary(v => v.Key, v => v.answerItem, new TypedIdComparer());

            // The chosen rows and the lookup info are paired again so UpdateRequestedCodes can tag
            // each row with its requested code.
            return Task.FromResult(
                d.Values
                    .UpdateRequestedCodes(_optionsCache, optionCodes, (d, requestedCodesInfo))
            );
        }

        /// <summary>
        /// Fetches statistical futures parameters for instruments given either as fintool codes or
        /// as base-futures-list codes, matching each one by secid or by primary ISIN.
        /// </summary>
        public async Task<IEnumerable<NccStatParamsFuturesFieldsEx>> GetNccStatParamsFuturesAsync(TypedId[] instrumentTypedIds, DateTime? startDate, DateTime? endDate)
        { 
            Func<long, NccStatParamsFuturesRequest> createNccStatParamsFuturesRequest = id => new NccStatParamsFuturesRequest
            {
                FintoolId = id,
                StartDate = startDate,
                EndDate = endDate
            };
            
            // Codes found in the fintool cache (Item1) are rewrapped below as TypedIds with an
            // empty type; codes not found (Item2) are kept as given.
            var instruments = _fintoolCache.FindItems(instrumentTypedIds);

            var correctInstrumentTypedId = instruments
                .Item1
                .Select(v => new TypedId(v.Key, string.Empty));
            
            // Each code is paired with a synthetic id built from FAKE, its Id, its Type and its
            // position; only the second element, the code itself, is used by the final join.
            var fintoolIdsMap = correctInstrumentTypedId
                .Concat(instruments.Item2.Keys)
                .Select((code, i) => (new TypedId($"FAKE{code.Id}{code.Type}{i + 1}"), code))
                .ToArray();

            // The base futures list comes from local storage when present, otherwise from the info
            // API.
            var cachedFuturs = await GetBaseFuturesListAsync();

            // Если запрошенный код задан как ISIN фьючерса, то в кэш бэка он != запрошенному
            var cachedFutursWithIsin = cachedFuturs.Select(v => new
            {
                TypedId = new TypedId(v.SecId, v.Type),
                Item = v,
                IsIsin = false
            });

            // Если запрошенный код задан как ISIN фьючерса, то в кэш бэка он PRIMARY_ISIN (== запрошенному)
            var cachedFutursNotTransformedIsin = cachedFuturs
                .Where(v => v.PrimaryIsin != null)
                .Select(v => new
                {
                    TypedId = new TypedId(v.PrimaryIsin, v.Type),
                    Item = v,
                    IsIsin = true
                });
            
            // The lookup is keyed both by secid and by primary ISIN and compared with
            // TypedIdComparer, so a requested code matches in either form.
            var allFutursCache = VeryLightCache<BaseFuturesListFieldsEx>.Create(cachedFutursWithIsin.Concat(cachedFutursNotTransformedIsin),
                v => v.TypedId ,
                v => v.Item,
                false,
                new TypedIdComparer()
            );

            // Only codes typed as the base futures list are looked up here; Item1 holds the found
            // items and Item2 the result for each code.
            var checkPrimaryIds = allFutursCache.FindItems(fintoolIdsMap
                .Where(v=> v.Item2.Type == TypeNames.BaseFuturesList)
                .Select(v => v.Item2));

            // Та же задумка - ищем среди списка фьюрерсов из SecId (+ ISIN), если чего то не хватает берем PRIMARY_ISIN,
            // см. выше "Если запрошенный код задан как ISIN фьючерса, то в кэш бэка он PRIMARY_ISIN (== запрошенному)."
            // когда фронт всегда передавал TypedId 'basefuturelist'(BaseFuturesList) этого вопроса не стояло.
            var allBaseFutList = checkPrimaryIds.Item2
                .Where(v => v.Value == FindResult.NotFound)
                .Select(v => v.Key)
                .Join(await GetBaseFuturesListAsync(),
                    v => v.Id,
                    v => v.SecId,
                    (a, i) => new
                    {
                        Original = a,
                        New = new TypedId(i.StatParamsStartDate >= (startDate ?? DateTime.MinValue) ? i.PrimaryIsin : i.SecId)
                    })
                .Select(v => new Func<TypedId>(()=> v.Original.Id == v.New.Id ? new TypedId(v.Original) : v.New))
                .DistinctBy(v=> v())
                .ToArray();
            
            // For codes marked NotFound whose Id equals a base future secid, the code to query
            // becomes the primary ISIN when that future's stat-params start date is on or after
            // startDate (any date when startDate is null), and the secid otherwise. If that equals
            // the original Id, the original code is kept with its type, and DistinctBy removes
            // repeats. Only codes present in checkPrimaryIds.Item1 with a StatParamFuturesId are
            // queried, 100 ids per request.
            var allStatParamFutures = await allBaseFutList
                .Select(v=> v())
                .Select(v=> checkPrimaryIds.Item1.ContainsKey(v)
                    ? checkPrimaryIds.Item1[v]
                    : null)
                .Where(v=> v?.StatParamFuturesId != null)
                .Select(v => v.StatParamFuturesId.Value)
                .PrepareBatch(100,
                    batch => new NccStatParamsFuturesFilterRequest { StatFuturesParamsIds = batch.ToArray() }.AsArray()
                )
                .FetchAsync(rq => _moexApi.NccStatParamsFuturesAsync(rq))
                .ValueOrThrow($"{nameof(GetNccStatParamsFuturesAsync)}");


            // Results are grouped to codes by GetRealPrimaryId, using the ISIN as part of the key
            // only when the row says the request was made by ISIN. Within a group the row with the
            // latest StatParamsEndDate wins, and a missing end date counts as 0 ticks. Codes
            // without any row are dropped; the rest are joined to the requested codes by Id and
            // tagged through UpdateRequestedCodes.
            var d = allBaseFutList
                .GroupJoin(allStatParamFutures ?? Enumerable.Empty<NccStatParamsFuturesFieldsEx>(),
                    v => v.GetRealPrimaryId(),
                    outer => (outer.SecId, outer.RequestIsIsin == true ? outer.Isin : null).GetRealPrimaryId(),
                    (inner, outer) => new
                    {
                        OriginalId = inner(),
                        Item = outer.GetMaxItem(i=> i.StatParamsEndDate?.Ticks ?? 0),
                        FintoolId = inner
                    })
                .Where(v => v.Item != null)
                .Join(fintoolIdsMap,
                    v => v.FintoolId.GetRealPrimaryId(),
                    out1 => out1.Item2.Id,
                    (v, map) => (new TypedId(v.OriginalId.Id, v.OriginalId.Type), v.Item)
                )
                .UpdateRequestedCodes(_fintoolCache, instrumentTypedIds, instruments);

            return d.MapTo<NccStatParamsFuturesFieldsEx>(_mapper);
        }

        /// <summary>
        /// Lists stocks filtered by requested instruments, primary boards, trading flag, instrument
        /// types and board groups, then adds the issuer sector and board details.
        /// </summary>
        public async Task<IEnumerable<StocksFieldsEx>> GetStocksAsync(TypedId[] instrumentTypedIds, TypedId[] primaryBoardIds, bool? isTraded, TypedId[] instrumentTypes, TypedId[] instrumentBoardGroupIds)
        {
            var instruments = _fintoolCache.FindItems(instrumentTypedIds);
            // Each validator returns an empty sequence for no input, throws when none of the given
            // values is valid, and otherwise logs a warning listing the invalid ones.
            var correctInstrumentTypes = ValidateInstrumetTypes(instrumentTypes);
            var correctBoardGroupIds = await ValidateBoardGroupsAsync(instrumentBoardGroupIds);
            var correctPrimaryBoardIds = await ValidatePrimaryBoardsAsync(primaryBoardIds);
            // The trading flag and the validated types, groups and primary boards are the only
            // filter parts here; the currency, primary and listing arguments are passed as null.
            var filterMain = GetMainStocksFilter(isTraded, null, null, null, null, correctInstrumentTypes, correctBoardGroupIds, correctPrimaryBoardIds);
            // With no resolved instrument ids, the private overload sends a single request that
            // carries only the filter.
            var answer = (await GetStocksAsync(instruments.GetPrimaryIds(), filterMain))
                .ToArray();
            
            // Boards are keyed by BOARDID, one entry per id, to look up each row's primary board.
            var boardByBoardId = (await _moexProvider.GetBoardsAsync())
                .ToDistinctDictionary(key => key.BOARDID, value => value);

            // The issuer sector is looked up in the fintool cache for every returned fintoolId.
            var emitentSectorByFintoolId = _fintoolCache.FindItems(answer.Select(r=> r.fintoolId).ToTypedIds())
                .Item1.Values.ToDistinctDictionary(key => key.fintoolid, value => value.issuersector);

            var d = answer.MapTo<StocksFieldsEx>(_mapper)
                .ForEach(r =>
                {
                    // Rows whose primary board or fintool is not found get null in the related
                    // fields.
                    r.EmitentSector = emitentSectorByFintoolId.GetValueOrDefault(r.fintoolId);
                    var moexBoard = boardByBoardId.GetValueOrDefault(r.primary_boardid);
                    r.EngineName = moexBoard?.ENGINE_NAME;
                    r.MarketName = moexBoard?.MARKET_NAME;
                    r.BoardsGroup = moexBoard?.BOARD_GROUP;
                });

            // Requested-code tagging is applied only when the caller passed instrument codes;
            // otherwise the mapped rows are returned as they are.
            return instrumentTypedIds.HasAny()
                ? d.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, instruments)
                : d;
        }

        /// <summary>
        /// Lists stock boards for the given instruments, filtered by primary flag, listing period,
        /// trading flag and currencies, and adds issuer sector, board group and instrument type.
        /// </summary>
        public async Task<IEnumerable<StockBoardsFieldsEx>> GetStockBoardsAsync(TypedId[] instrumentTypedIds, bool? isPrimary, DateTime? listedFrom, DateTime? listedTo, bool? isTraded, TypedId[] currencyIds)
        {
            // The listing period goes through SettingsValidator before any lookup or request is
            // made.
            SettingsValidator.EnsureValidPeriod((listedFrom, listedTo));
            
            var instruments = _fintoolCache.FindItems(instrumentTypedIds);

            var validCurrencies = ValidateCurrencies(currencyIds);
            var fintoolIds = instruments.GetPrimaryIds();
            var filterMain = GetMainStocksFilter(isTraded, validCurrencies, isPrimary, listedFrom, listedTo);
            
            // Requests go out 20 fintool ids at a time. Rows without a fintoolId are dropped, one
            // row per fintoolId is kept (the first in response order), and the result is sorted by
            // listed_from.
            async Task<IEnumerable<StockBoardsFields>> GetStockBoardsByFintoolIds() => (await 
                    fintoolIds.PrepareBatch(20, batch =>
                        new StockBoardsRequest
                        {
                            Filter = CreateStocksAndBoardsFilter(batch, filterMain)
                        }
                    )
                    .FetchAsync(rq => _moexApi.StockBoardsAsync(rq))
                    .ValueOrThrow(nameof(GetStockBoardsAsync) + ".1")
                )
                .Where(v => v.fintoolId != null)
                .DistinctBy(v => v.fintoolId)
                .OrderBy(v => v.listed_from);

            var answer = await GetStockBoardsByFintoolIds();
            // The id list is rebuilt from the returned boards, so the later cache and stock
            // lookups cover only instruments that actually have boards.
            fintoolIds = answer.Where(v => v.fintoolId != null).Select(v=>v.fintoolId.Value).Distinct().ToArray();
            
            var instrDict = _fintoolCache.FindItems(fintoolIds.Select(v => new TypedId(v))).Item1.ToPrimaryIdDictionary();

            // Stock details are fetched with only the trading flag, not the board filter, to fill
            // in the board group and the instrument type.
            var stocksByFintoolId = (await GetStocksAsync(fintoolIds, GetMainStocksFilter(isTraded)))
                .ToDistinctDictionary(key => key.fintoolId, value => value);

            var d = answer.MapTo<StockBoardsFieldsEx>(_mapper)
                .ForEach(r =>
                {
                    // A board row without a fintoolId looks up key 0; when no stock data is found,
                    // the group and type stay null.
                    var stock = stocksByFintoolId.GetValueOrDefault(r.fintoolId ?? 0);
                    r.EmitentSector = instrDict?.GetValueOrDefault(r.fintoolId).Item2?.issuersector;
                    r.BoardsGroup = stock?.grp;
                    r.InstrumentType = stock?.type;
                });

            return instrumentTypedIds.HasAny()
                ? d.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, instruments)
                : d;
        }

        /// <summary>
        /// Акции по идентификаторам инструментов (партиями по 20) с общим фильтром; без
        /// идентификаторов - все акции, проходящие фильтр.
        /// </summary>
        private async Task<IEnumerable<StocksFields>> GetStocksAsync(IEnumerable<long> fintoolIds, string filterMain)
        {
            // Each batch of 20 ids gets its own fintoolid IN clause joined with the shared filter.
            var requests = fintoolIds.HasAny()
                ? fintoolIds.PrepareBatch(20, batch => new StocksRequest { Filter = CreateStocksAndBoardsFilter(batch, filterMain) })
                : new[] { new StocksRequest { Filter = filterMain } };
            return await requests.FetchAsync(rq => _moexApi.StocksAsync(rq)).ValueOrThrow(nameof(GetStocksAsync));
        }

        /// <summary>
        /// Builds the shared stock and board filter by appending one condition for each argument
        /// that is set, in a fixed order, joined with AND. For example, isTraded true and isPrimary
        /// false give is_traded=1 AND is_primary=0. With no conditions the list is empty, and the
        /// result is whatever Join returns for an empty list.
        /// </summary>
        private static string GetMainStocksFilter(bool? isTraded, IEnumerable<string> validCurrencies = null, bool? isPrimary = null, DateTime? listedFrom = null, DateTime? listedTo = null,
            IEnumerable<TypedId> correctInstrumentTypes = null, IEnumerable<TypedId> correctBoardGroupIds = null, IEnumerable<TypedId> correctPrimaryBoardIds = null)
        {
            List<string> filter = new List<string>();
            if (correctInstrumentTypes.HasAny()) (filter ??= new List<string>())
                .Add($"type in ({correctInstrumentTypes.GetIds().ToQuotedList()})");
            if (correctBoardGroupIds.HasAny()) (filter ??= new List<string>())
                .Add($"grp in ({correctBoardGroupIds.GetIds().ToQuotedList()})");
            if (isTraded == true) (filter ??= new List<string>()).Add("is_traded=1");
            else if (isTraded == false) (filter ??= new List<string>()).Add("is_traded=0");
            if (validCurrencies.HasAny()) (filter ??= new List<string>()).Add($"currencyid in ({validCurrencies.ToQuotedList()})");
            if (isPrimary == true) (filter ??= new List<string>()).Add("is_primary=1");
            else if (isPrimary == false) (filter ??= new List<string>()).Add("is_primary=0");
            if (listedFrom != null) (filter ??= new List<string>()).Add($"listed_from >= {listedFrom.ToSqlDate()}");
            if (listedTo != null) (filter ??= new List<string>()).Add($"listed_till <= {listedTo.ToSqlDate()}");
            if (correctPrimaryBoardIds.HasAny()) (filter ??= new List<string>())
                .Add($"primary_boardid in ({correctPrimaryBoardIds.GetIds().ToQuotedList()})");
            
            var boardsPart = filter.Join(" AND ");
            return boardsPart;
        }

        /// <summary>
        /// Puts the id list in front of the main filter. For example, ids 10 and 11 with the filter
        /// is_traded=1 give fintoolid in (10,11) and is_traded=1.
        /// </summary>
        private static string CreateStocksAndBoardsFilter(IEnumerable<long> ids, string filterMain)
        {
            var result = new[]
            {
                $"fintoolid in ({ids.Select(id => id.ToString()).Join(",")})",
                filterMain
            }.Join(" and ");

            return result;
        }

        /// <summary>
        /// Keeps only the type ids present in _instrTypes; an empty input yields an empty result,
        /// and input in which every id is invalid throws.
        /// </summary>
        private IEnumerable<TypedId> ValidateInstrumetTypes(IEnumerable<TypedId> instrumentTypes)
        {
            if (instrumentTypes.HasNothing())
            {
                return Enumerable.Empty<TypedId>();
            }
            var invalidTypes = instrumentTypes.Where(v => !_instrTypes.Contains(v.Id));
            var validTypes = instrumentTypes.Where(v => _instrTypes.Contains(v.Id)).ToArray();

            if (validTypes.HasNothing())
            {
                throw new ArgumentException("Не задано ни одного корректного типа инструментов", nameof(instrumentTypes));
            }
            
            if (invalidTypes.HasAny())
            {
                _logger.Warning($"Следующие типы инструментов не найдены: {invalidTypes.GetIds().Join(", ")}");
            }

            return validTypes;
        }

        /// <summary>
        /// Applies the same rule as the type validator, against the fixed board group set _grp.
        /// </summary>
        private async Task<IEnumerable<TypedId>> ValidateBoardGroupsAsync(IEnumerable<TypedId> instrumentBoardGroupIds)
        {
            if (instrumentBoardGroupIds.HasNothing())
            {
                return Enumerable.Empty<TypedId>();
            }
            var bgHashset = _grp;
            var invalidBgs = instrumentBoardGroupIds.Where(v => !bgHashset.Contains(v.Id));
            var validBgs = instrumentBoardGroupIds.Where(v => bgHashset.Contains(v.Id)).ToArray();

            if (validBgs.HasNothing())
            {
                throw new ArgumentException("Не задано ни одной корректной группы бордов", nameof(instrumentBoardGroupIds));
            }
            
            if (invalidBgs.HasAny())
            {
                _logger.Warning($"Следующие группы бордов не найдены: {invalidBgs.GetIds().Join(", ")}");
            }

            return validBgs;
        }

        /// <summary>
        /// Resolves currency ids through the currencies cache and returns their code values, not
        /// the requested ids, for use in the currencyid condition.
        /// </summary>
        private IEnumerable<string> ValidateCurrencies(IEnumerable<TypedId> currencyIds)
        {
            if (currencyIds.HasNothing())
            {
                return Enumerable.Empty<string>();
            }

            var (checkFintoolIdsMap, notFoundCurrencyids) = _currenciesCache.FindItems(currencyIds);

            var validCurrencies = checkFintoolIdsMap.Values.Select(c=> c.code).ToArray();
            
            if (checkFintoolIdsMap.HasNothing())
            {
                throw new ArgumentException("Не задано ни одной корректной валюты", nameof(currencyIds));
            }
            
            if (notFoundCurrencyids.HasAny())
            {
                _logger.Warning($"Следующие валюты не найдены: {notFoundCurrencyids.Keys.GetIds().Join(", ")}");
            }

            return validCurrencies;
        }
        
        /// <summary>
        /// Builds a board cache from the markets tree on every call and returns the keys found
        /// there, logging the boards that are not found.
        /// </summary>
        private async Task<IEnumerable<TypedId>> ValidatePrimaryBoardsAsync(IEnumerable<TypedId> primaryBoardIds)
        {
            if (primaryBoardIds.HasNothing())
            {
                return Enumerable.Empty<TypedId>();
            }

            var (checkPrimaryBoardsMap, notFoundPrimaryBoards) = 
                    SimpleCacheFactory.CreateMoexBoardsCache(await _moexProvider.GetMarketsTreeAsync())
                        .FindItems(primaryBoardIds);

            var validBoards = checkPrimaryBoardsMap.Keys.ToArray();
            
            if (checkPrimaryBoardsMap.HasNothing())
            {
                throw new ArgumentException("Не задано ни одной корректной основной площадки", nameof(primaryBoardIds));
            }
            
            if (notFoundPrimaryBoards.HasAny())
            {
                _logger.Warning($"Следующие площадки не найдены: {notFoundPrimaryBoards.Keys.GetIds().Join(", ")}");
            }

            return validBoards;
        }
        
        /// <summary>
        /// Returns the stored base futures list when local storage already has it. Otherwise it
        /// fetches the list from the info API, starts saving it in the background and returns the
        /// fetched data without waiting for the save.
        /// </summary>
        public async Task<IEnumerable<BaseFuturesListFieldsEx>> GetBaseFuturesListAsync()
        {
            var repo = _localStorage.BaseFuturesListRepository;
            if (repo.HasData())
            {
                return repo.GetData();
            }
            
            var answer = await _infoApi.BaseFuturesListAsync()
                .ValueOrThrow();
            repo.SaveDataInBackground(answer);

            return answer;
        }

        /// <summary>
        /// Classifies a derivative code by trying the validator's checks in a fixed order (future,
        /// spread, call on future, call on share, put on future, put on share) and returning the
        /// first match, or Unknow when none match.
        /// </summary>
        public DerivativeType ValidatePfiCode(string code)
        {
            // The first call blocks on Task.Run(...).Result while the underlying-asset list loads.
            // The validator then stays in the static field, so later calls reuse that list without
            // reloading it.
            _pfiValidator ??= new PfiValidator(Task.Run(async () => await _moexProvider.GetDerivativeUnderlyingAssetsAsync()).Result);

            if (_pfiValidator.IsFutureCode(code))
            {
                return DerivativeType.FutureAsset;
            }

            if (_pfiValidator.IsSpreadCode(code))
            {
                return DerivativeType.SpreadAsset;
            }

            if (_pfiValidator.IsOptionCallFuture(code))
            {
                return DerivativeType.OptionCallFutureAsset;
            }

            if (_pfiValidator.IsOptionCallShare(code))
            {
                return DerivativeType.OptionCallAsset;
            }

            if (_pfiValidator.IsOptionPutFuture(code))
            {
                return DerivativeType.OptionPutFutureAsset;
            }

            if (_pfiValidator.IsOptionPutShare(code))
            {
                return DerivativeType.OptionPutAsset;
            }

            return DerivativeType.Unknow;
        }
    }
}
