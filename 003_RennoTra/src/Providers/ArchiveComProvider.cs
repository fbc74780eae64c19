/*
 * Answers archive and risk-service queries for end-of-day quotes, currency rates, fair values,
 * bond yields, price history and grouped multi-history. Each public method first defaults and
 * checks its dates. It then resolves the caller's codes through the injected caches into
 * identifiers the services take, such as ISIN, id_iss or fintool id, and calls the archive or risk
 * API. Finally it stamps the requested code and type back onto each returned row, so callers can
 * match rows to inputs. The constructor stores the collaborators, and the methods only read them
 * afterwards. Several methods return a placeholder row carrying an error text for an unresolved
 * code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Caches;
using RennoTra.Log;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public class ArchiveComProvider : IArchiveComProvider
    {
        /// <summary>
        /// Date-type values for GetEndOfDayAsync, which passes dateType both to
        /// CorrectDateForEndOfDay and into the request; DATETYPE_ACTUAL is the default.
        /// </summary>
        public const string DATETYPE_ACTUAL = "ACTUAL";

        public const string DATETYPE_LAST_TRADE = "LAST_TRADE_DATE";

        public const string DATETYPE_LAST_SESSION = "LAST_SESSION_DATE";

        /// <summary>
        /// Default priceType sent with each fair value request.
        /// </summary>
        public const string DEFAULT_PRICETYPE = "any";

        /// <summary>
        /// Default quoted currency for both currency-rate methods.
        /// </summary>
        public const string DEFAULT_CURRENCY_TO = "RUB";

        /// <summary>
        /// Default depth sent with each fair value request.
        /// </summary>
        public const int DEFAULT_DEPTH = 90;

        private readonly IWorkingDaysProvider _workingDaysProvider;

        private readonly IArchiveApi _archiveApi;

        private readonly IRiskApi _riskApi;

        private readonly IAddInLogger _logger;

        private readonly ICurrenciesCache _currenciesCache;

        private readonly IFinToolCache _fintoolCache;

        private readonly ITradingInstrumentsCache _tradingInstrumentsCache;

        private readonly ITradingInstrumentsProvider _tradingInstrumentsProvider;

        public ArchiveComProvider(
            IWorkingDaysProvider workingDaysProvider,
            IArchiveApi archiveApi,
            IRiskApi riskApi,
            ICurrenciesCache currenciesCache,
            IFinToolCache finToolCache,
            ITradingInstrumentsCache tradingInstrumentsCache,
            ITradingInstrumentsProvider tradingInstrumentsProvider,
            IAddInLogger logger)
        {
            _workingDaysProvider = workingDaysProvider;
            _archiveApi = archiveApi;
            _riskApi = riskApi;
            _currenciesCache = currenciesCache;
            _fintoolCache = finToolCache;
            _tradingInstrumentsCache = tradingInstrumentsCache;
            _tradingInstrumentsProvider = tradingInstrumentsProvider;
            _logger = logger;
        }

        public async Task<IEnumerable<EndOfDayOnExchangeFieldsEx>> EndOfDayOnExchangesAsync(
            TypedId[] instrumentCodes,
            int[] tradeSites = null,
            string[] boardIds = null,
            DateTime? dateFrom = null,
            DateTime? dateTo = null,
            string[] fields = null,
            bool official = false)
        {
            // A missing bound defaults to the working day before today, while a given bound is
            // kept; e.g. a given dateFrom with a null dateTo gives dateTo = previous working day.
            if (!dateFrom.HasValue || !dateTo.HasValue)
            {
                var previousWorkingDay = await _workingDaysProvider.GetPreviousWorkingDayAsync(DateTime.Today.ToUnspecified());
                dateFrom ??= previousWorkingDay;
                dateTo ??= previousWorkingDay;
            }

            SettingsValidator.EnsureValidPeriod((dateFrom, dateTo));

            // Requested field names must be public property names of EndOfDayOnExchangeFieldsEx;
            // any others are listed in the exception text.
            var allowedFields = typeof(EndOfDayOnExchangeFieldsEx).GetProperties().Select(p => p.Name);
            var notSupportedFields = fields?.NotIn(allowedFields);
            if (notSupportedFields.HasAny())
            {
                throw new ArgumentException(@"Ошибка в аргументе fields. Указанные поля не поддерживаются: " + notSupportedFields.Join(", "));
            }

            // Splits the codes into id_iss values and other ids for the archive call;
            // findResultAll is kept so the rows can later be stamped with the codes the caller
            // sent.
            var (issIds, otherIds, findResultAll) = _tradingInstrumentsCache.GetIssIdsAndOtherIds(instrumentCodes);

            // Task.WaitAll blocks the calling thread until both validations end, and it throws an
            // AggregateException if either of them fails.
            Task.WaitAll(
                _tradingInstrumentsProvider.ValidateExchangeBoardsAsync(tradeSites?.Select(s => s.ToString()), nameof(tradeSites)),
                _tradingInstrumentsProvider.ValidateExchangeBoardsAsync(boardIds, nameof(boardIds)));

            // запрос в архив
            var archiveResults = await _archiveApi.EndOfDayOnExchangesAsync(
                issIds,
                otherIds,
                tradeSites,
                boardIds,
                dateFrom,
                dateTo,
                fields,
                official).ValueOrThrow();

            // сортируем по порядку в запросе
            var codesOrder = instrumentCodes.Select((v, i) => (v, i)).ToDistinctDictionary(key => key.v, value => (int?)value.i);
            // Rows follow the position of their code in instrumentCodes, tried first as the typed
            // id and then as an untyped RequestedCode. A row matching neither gets a null key,
            // which sorts before every position; ties are ordered by tradeSite and then by time.
            return archiveResults
                .UpdateRequestedCodesDistinct(_tradingInstrumentsCache, instrumentCodes, findResultAll)
                .OrderBy(v => codesOrder.GetValueOrDefault(v.GetTypedId()) ?? codesOrder.GetValueOrDefault(new TypedId(v.RequestedCode)))
                .ThenBy(v => v.tradeSite)
                .ThenBy(v => v.time);
        }

        public async Task<IEnumerable<CurrencyRateHistoryFieldsEx>> RatesToCurOnPeriodAsync(
            TypedId[] curFrom,
            string curTo = DEFAULT_CURRENCY_TO,
            DateTime? dateFrom = null,
            DateTime? dateTo = null
        )
        {

            // dateTo defaults to today and is capped at tomorrow. When it is capped, a missing
            // dateFrom becomes today; otherwise a missing dateFrom equals dateTo, a one-day range.
            // E.g. dateTo = today + 5 with no dateFrom gives today..tomorrow and logs a warning.
            dateTo = dateTo ?? DateTime.Today.ToUnspecified();
            if (dateTo > DateTime.Today.ToUnspecified().AddDays(1))
            {
                dateTo = DateTime.Today.ToUnspecified().AddDays(1);
                _logger.Warn("RatesToCurOnPeriod: значение dateTo было ограничено завтрашним числом");
                dateFrom = dateFrom ?? DateTime.Today.ToUnspecified();
            }
            else
            {
                dateFrom = dateFrom ?? dateTo;
            }
            SettingsValidator.EnsureValidPeriod((dateFrom, dateTo));

            // The quoted currency must be known to the currency cache, or the call fails; unknown
            // base currencies, by contrast, only produce a warning.
            if (!_currenciesCache.TryFindItem(curTo, out var cur))
            {
                throw new ArgumentException($"Значение \"{curTo}\" не является кодом валюты.", nameof(curTo));
            }

            var (found, notFoundTypedIds) = _currenciesCache.FindItems(curFrom);
            if (notFoundTypedIds.Any())
            {
                _logger.Warn($"RatesToCurOnPeriod: Значения аргумента {nameof(curFrom)} не являются кодами валют: {notFoundTypedIds.Keys.ToCommaDelimitedText()}.");
            }

            found = found.Untyped();

            // One paged archive request runs per resolved base currency, each covering the whole
            // period against curTo.
            var results = await AllPagesFetcher.FetchAsync(found.Values, v => _archiveApi.CurrencyRateHistoryAsync(new CurrencyRateHistoryRequest { BaseCurrency = v.code, QuotedCurrency = curTo, DateFrom = dateFrom.Value, DateTo = dateTo.Value }))
                .ValueOrThrow(nameof(RatesToCurOnPeriodAsync));

            // Rows are grouped by base currency code, so each input below can take its own block
            // of rows.
            var resultsLookup = results.ToLookup(v => v.CurFrom, v => v);

            // Output follows curFrom, including duplicates and unknown codes. A currency without
            // rows yields one row holding only CurFrom and CurTo; otherwise its rows come newest
            // first.
            return curFrom.SelectMany(cFrom =>
            {
                var code = found.GetValueOrDefault(cFrom)?.code;
                if (!resultsLookup.Contains(code))
                {
                    return new[] { new CurrencyRateHistoryFieldsEx { CurFrom = cFrom.Id, CurTo = curTo } };
                }

                return resultsLookup[code].OrderByDescending(v => v.dt).ToArray();
            });
        }

        /// <summary>
        /// One row per currency in the order of curFrom; a rate the service could not give leaves
        /// the row empty.
        /// </summary>
        public async Task<IEnumerable<CurrencyRateResponseEx>> RatesToCurOnDateAsync(string[] curFrom, string curTo = DEFAULT_CURRENCY_TO, DateTime? date = null)
        {
            var onDate = date ?? DateTime.Today.ToUnspecified();
            // Only one request is sent per distinct currency. A failed or null answer becomes an
            // empty response, which is still stamped with from, to and date so that every currency
            // keeps a row.
            var rates = await curFrom.Distinct().FetchAsync(async from =>
            {
                var result = await _archiveApi.CurrencyRateAsync(new CurrencyRateRequest { date = onDate, from = from, to = curTo });
                var rate = result.Unsuccessful(_logger, nameof(RatesToCurOnDateAsync)) || result.Value == null ? new CurrencyRateResponseEx() : result.Value;
                rate.from = from;
                rate.to = curTo;
                rate.date = onDate;
                return rate;
            });

            var byCurrency = rates.ToDistinctDictionary(v => v.from, v => v);
            // Rows are re-expanded in curFrom order, so duplicates repeat; e.g.
            // ["USD","EUR","USD"] makes two requests and returns three rows.
            return curFrom.Select(v => byCurrency[v]).ToList();
        }

        /// <summary>
        /// Fair value of each code on the date; instruments found in the cache are asked by their
        /// ISIN, other codes as given.
        /// </summary>
        public async Task<IEnumerable<FairValueResponseEx>> FairValueOnDateAsync(TypedId[] codes,
            DateTime date, string priceType = DEFAULT_PRICETYPE, bool isCloseRegister = false,
            bool isPercent = false, bool ignoreAccruedInt = false, int depth = DEFAULT_DEPTH)
        {
            // The fintool cache lookup picks the ISIN and fintool id for codes it knows; other
            // codes are sent as their raw Id with fintoolId 0.
            var found = _fintoolCache.FindItems(codes).Item1.Untyped();
            var values = await codes.Distinct().FetchAsync(async code =>
            {
                found.TryGetValue(code, out var fintool);
                var fintoolId = fintool?.GetPrimaryId() ?? 0;
                var result = await _riskApi.FairValueAsync(new FairValueRequestEx
                {
                    symbol = fintool?.isincode ?? code.Id,
                    date = date,
                    priceType = priceType,
                    isCloseRegister = isCloseRegister,
                    isPercent = isPercent,
                    ignoreAccruedInt = ignoreAccruedInt,
                    depth = depth,
                    fintoolId = fintoolId,
                    TypedId = code
                });
                // A failed call or a null value yields an IsEmpty row carrying the exception
                // message, if any. Every row is then tagged with the requested code, type and
                // fintool id.
                var value = result.Success && result.Value != null
                    ? result.Value
                    : new FairValueResponseEx { IsEmpty = true, RequestedCodeError = result.Exception?.Message };
                value.RequestedCode = code.Id;
                value.RequestedType = code.Type;
                value.fintoolId = fintoolId;
                return value;
            });

            // Rows are keyed by typed id, so the result has one row per distinct code in input
            // order. This differs from RatesToCurOnDateAsync, which repeats duplicates.
            var byCode = values.ToDistinctDictionary(v => v.GetTypedId(), v => v, new TypedIdComparer());
            return codes.Distinct().Select(v => byCode[v]).ToList();
        }

        /// <summary>
        /// For each code, the shared helper supplies its code, ISIN, id_iss and any lookup error to
        /// the request builder, then sends each request through BondYieldsAsync.
        /// </summary>
        public Task<IEnumerable<BondYieldsFieldsEx>> GetBondYieldsAsync(TypedId[] instrumentTypedIds, DateTime date) =>
            instrumentTypedIds.GetByTwoCodeTypesAsync<BondYieldsRequestEx, BondYieldsFieldsEx>(_fintoolCache,
                (code, isin, issId, error) => new BondYieldsRequestEx { Code = code, isin = isin, issId = issId, date = date, mode = 3, Error = error },
                request => _archiveApi.BondYieldsAsync(request));

        /// <summary>
        /// End-of-day values on the date; trade sites, when given, go with the instruments by
        /// position.
        /// </summary>
        public Task<IEnumerable<EndOfDayFieldsEx>> GetEndOfDayAsync(TypedId[] instrumentTypedIds, DateTime date, string dateType = DATETYPE_ACTUAL, bool official = false, TypedId[] tradeSites = null)
        {
            // Trade sites pair with instruments by position through Zip, so extra entries on
            // either side are dropped. An instrument without a pair gets a null tradeSite; e.g.
            // three codes and one site give a site only to the first code.
            var tradeSiteByCode = tradeSites.HasAny()
                ? instrumentTypedIds.Zip(tradeSites, (code, site) => (code.Id, site.Id)).ToDistinctDictionary(v => v.Item1, v => v.Item2)
                : new Dictionary<string, string>();

            return instrumentTypedIds.GetByTwoCodeTypesAsync<DataHubAdapter.EndOfDayRequestEx, EndOfDayFieldsEx>(_fintoolCache,
                (code, isin, issId, error) => new DataHubAdapter.EndOfDayRequestEx
                {
                    Code = code,
                    isin = isin,
                    issId = issId,
                    date = date.CorrectDateForEndOfDay(dateType),
                    dateType = dateType,
                    official = official,
                    tradeSite = tradeSiteByCode.GetValueOrDefault(code.Id),
                    Error = error
                },
                _archiveApi.EndOfDayAsync);
        }

        public async Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryAsync(string code, string tradeSite, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial)
        {
            // Looks up the single code in the fintool cache; an unknown code returns one row
            // carrying the not-found error instead of calling the archive.
            var (found, _) = _fintoolCache.FindItems(new[] { new TypedId(code) });
            if (found.HasNothing())
            {
                return new[]
                {
                    new HistoryFullFieldsEx
                    {
                        RequestedCode = code,
                        RequestedCodeError = FindResult.NotFound.GetErrorText(_fintoolCache.CacheType, null),
                    }
                };
            }

            // The request sends the code exactly as given, together with the fintool id of the
            // matched cache entry.
            var archiveResults = await _archiveApi.HistoryAsync(new HistoryRequestEx
            {
                isin = code,
                tradeSite = tradeSite,
                dateFrom = dateFrom,
                dateTo = dateTo,
                step = step,
                official = isOfficial,
                FintoolId = found.First().Value.fintoolid,
            }).ValueOrThrow();
            var resultsList = archiveResults.ToList();
            // An empty answer is replaced by one blank row, so the caller still gets a row stamped
            // with the requested code.
            if (resultsList.HasNothing())
            {
                resultsList.Add(new HistoryFullFieldsEx());
            }

            // Rows are stamped with the cache's key for the match, which may differ from the code
            // text the caller passed.
            var foundKey = found.First().Key;
            return resultsList.AsEnumerable().ForEach(r =>
            {
                r.RequestedCode = foundKey.Id;
                r.RequestedType = foundKey.Type;
            });
        }

        public async Task<IEnumerable<HistoryFullFieldsEx>> GetHistoryByIdIssAsync(long idIss, DateTime dateFrom, DateTime dateTo, string step, bool isOfficial)
        {
            // The code type is the upper-cased form, used both for the cache lookup and for the
            // stamped RequestedType.
            string idissCodeName = "id_iss".ToUpperInvariant();
            var (found, _) = _tradingInstrumentsCache.FindItems(new[] { new TypedId(idIss, idissCodeName) });
            if (found.HasNothing())
            {
                return new[]
                {
                    new HistoryFullFieldsEx
                    {
                        RequestedCode = idIss.ToString(),
                        RequestedType = idissCodeName,
                        RequestedCodeError = FindResult.NotFound.GetErrorText(_tradingInstrumentsCache.CacheType, null),
                    }
                };
            }

            // Unlike GetHistoryAsync, this request is keyed by issId alone, with no ISIN and no
            // trade site.
            var requestEx = new HistoryRequestEx()
            {
                issId = idIss,
                dateFrom = dateFrom,
                dateTo = dateTo,
                step = step,
                official = isOfficial
            };
            var archiveResults = await _archiveApi.HistoryAsync(requestEx).ValueOrThrow();
            var resultsList = archiveResults.ToList();
            if (resultsList.HasNothing())
            {
                resultsList.Add(new HistoryFullFieldsEx());
            }

            return resultsList.AsEnumerable().ForEach(r =>
            {
                r.RequestedCode = idIss.ToString();
                r.RequestedType = idissCodeName;
            });
        }

        public async Task<IEnumerable<BondYieldsFieldsEx>> GetBondYieldsAsync(DateTime date, long issId, TypedId instrumentTypedId)
        {
            // At least one of the two identifiers is required, and an issId of 0 counts as absent.
            if (instrumentTypedId.Id == null && issId == 0)
            {
                throw new ArgumentException("Должен быть указан либо issId, либо instrumentTypedId");
            }

            var request = new BondYieldsRequest { date = date, mode = 3, issId = issId != 0 ? issId : (long?)null };
            // The reported code starts as the id_iss pair when issId is given, and as the
            // instrument code otherwise.
            var code = issId == 0 ? instrumentTypedId : new TypedId(issId, "id_iss");
            // The fintool cache is tried with instrumentTypedId even when issId is given; the
            // trading-instruments cache is tried with the chosen code as a fallback. Either match
            // replaces code with the cache's key.
            if (_fintoolCache.TryFindItem(instrumentTypedId, out var fintool))
            {
                code = fintool.Item1;
                request.isin = fintool.Item2.isincode;
            }
            else if (_tradingInstrumentsCache.TryFindItem(code, out var tradingItem))
            {
                code = tradingItem.Item1;
                request.isin = tradingItem.Item2.isin;
            }
            else
            {
                return new[]
                {
                    new BondYieldsFieldsEx
                    {
                        RequestedCode = code.Id,
                        RequestedType = code.Type,
                        RequestedCodeError = FindResult.NotFound.GetErrorText(_tradingInstrumentsCache.CacheType, null),
                        IsEmpty = true
                    }
                };
            }

            // When issId is given, the ISIN is cleared so the request is keyed by issId only.
            // Otherwise an ISIN is required; e.g. issId 0 and a fintool with an empty isincode
            // returns an error row and makes no call.
            if (issId != 0)
            {
                request.isin = null;
            }
            else if (request.isin.IsNone())
            {
                return new[]
                {
                    new BondYieldsFieldsEx
                    {
                        RequestedCode = code.Id,
                        RequestedType = code.Type,
                        RequestedCodeError = "У инструмента нет кода ISIN",
                        IsEmpty = true
                    }
                };
            }

            var archiveResults = await _archiveApi.BondYieldsAsync(request).ValueOrThrow();

            return archiveResults
                .ForEach(v =>
                {
                    v.RequestedCode = code.Id;
                    v.RequestedType = code.Type;
                });
        }

        public async Task<IEnumerable<MultiHistoryGroupEx>> GetMultiHistoryAsync(
            TypedId[] typedIds,
            string step = "1D",
            GroupingType groupingType = GroupingType.Isin,
            bool sortTimeAscending = true,
            FilterByPrice filterByPrice = FilterByPrice.None,
            FilterByTime filterByTime = FilterByTime.None,
            DateTime? startDate = null,
            DateTime? endDate = null,
            bool isExtend = false,
            string[] fields = null
        )
        {
            // An empty code list is rejected before any lookup or period check.
            if (typedIds.HasNothing())
            {
                throw new ArgumentException("Коды инструментов не заданы", nameof(typedIds));
            }

            SettingsValidator.EnsureValidPeriod((startDate, endDate));

            var findResult = _fintoolCache.FindItems(typedIds);

            // Fintools are de-duplicated by id_iss, else regcode, else ISIN, so two codes
            // resolving to the same instrument are requested once. Missing dates default to
            // DateTime.Now, local time including the clock, unlike the Today-based defaults
            // elsewhere.
            var result = await _archiveApi.MultiHistoryAsync(
                findResult.found.Values.Distinct(v => v.id_iss?.ToString() ?? v.regcode ?? v.isincode).ToArray(),
                step,
                groupingType,
                sortTimeAscending ? ListSortDirection.Ascending : ListSortDirection.Descending,
                fields,
                filterByTime,
                startDate ?? DateTime.Now,
                endDate ?? DateTime.Now
            ).ValueOrThrow();

            // Groups that came back without history are indexed by Id and by SecCode, so that
            // empty result rows can borrow their descriptive fields below.
            var noHistoryIds = result.Where(v => v.History.HasNothing()).ToDistinctDictionary(v => v.Id, v => v);
            var noHistorySec = result.Where(v => v.History.HasNothing()).ToDistinctDictionary(v => v.SecCode, v => v);

            // Only groups with history reach the pipeline; if ExtendLastPrice returns null, the
            // whole result is null. The remaining rows are mapped back to the requested codes and
            // then filtered by price.
            return result
                .Where(v => v.History.HasAny())
                .ExtendLastPrice(isExtend)
                ?.UpdateRequestedCodesDistinct(_fintoolCache, typedIds, findResult)
                .MakeFilterByPrice(filterByPrice, fields)
                .ForEach(r =>
                {
                    // Id is overwritten with the requested code. A row marked IsEmpty copies
                    // IdIss, IdTradeSite, Name and SecCode from a history-less group whose Id, or
                    // failing that SecCode, equals that code.
                    r.Id = r.RequestedCode;
                    if (r.IsEmpty && (noHistoryIds.TryGetValue(r.RequestedCode, out var value) || noHistorySec.TryGetValue(r.RequestedCode, out value)))
                    {
                        r.IdIss = value.IdIss;
                        r.IdTradeSite = value.IdTradeSite;
                        r.Name = value.Name;
                        r.SecCode = value.SecCode;
                    }
                });
        }
    }
}
