/*
 * Answers bond queries by combining several remote data APIs (bond, dictionary, accrued interest,
 * indicator) with local caches. Most public methods follow the same steps: check the arguments,
 * turn the requested TypedIds into primary instrument ids through the fintool cache, call an API
 * and unwrap the result with ValueOrThrow, reshape or sort the rows, then pass them through
 * UpdateRequestedCodes or UpdateRequestedCodesDistinct with the same cache and ids. The only state
 * is the injected dependencies, set once in the constructor. The G-curve path combines holidays
 * from the working-days provider with GetPeriod's end-of-day points and fills holiday points by
 * copying the nearest earlier curve row.
 */
using BondCalculator.AccruedInterest.Models;
using Common;
using DataHubAdapter;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Models.BridaZo;
using Efir.DataHub.Models.Requests.V2.Bond;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RennoTra.Providers
{
    /// <summary>
    /// Stateless apart from the injected services, so one instance can serve calls in any order.
    /// </summary>
    public class BondComProvider : IBondComProvider
    {
        private readonly IBondApi _bondApi;
        /// <summary>
        /// Used only by GetDateOffersAsync, to load the operation-type liter list.
        /// </summary>
        private readonly IDictionaryApi _dictionaryApi;
        private readonly IAccruedInterestApi _accruedInterestApi;
        /// <summary>
        /// Used only by GetCurveRatesExtAsync.
        /// </summary>
        private readonly IIndicatorApi _indicatorApi;
        /// <summary>
        /// Used only by GetGCurvePeriodAsync, to learn which days in the period are holidays.
        /// </summary>
        private readonly IWorkingDaysProvider _workingDaysProvider;
        /// <summary>
        /// Maps between requested TypedIds and primary fintool ids in both directions, and also
        /// supplies fintool details used to enrich API rows; most methods rely on it.
        /// </summary>
        private readonly IFinToolCache _fintoolCache;
        /// <summary>
        /// Used only to check that a typeCurrency value is a known currency code in
        /// GetAccruedInterestFloatersOnPeriodAsync.
        /// </summary>
        private readonly ICurrenciesCache _currenciesCache;
        private readonly IEfirMapper _mapper;

        /// <summary>
        /// Stores each dependency as passed, with no null checks.
        /// </summary>
        public BondComProvider(IBondApi bondApi,
            IDictionaryApi dictionaryApi,
            IAccruedInterestApi accruedInterestApi,
            IIndicatorApi indicatorApi,
            IWorkingDaysProvider workingDaysProvider,
            IFinToolCache finToolCache,
            ICurrenciesCache currenciesCache,
            IEfirMapper mapper)
        {
            _bondApi = bondApi;
            _dictionaryApi = dictionaryApi;
            _accruedInterestApi = accruedInterestApi;
            _indicatorApi = indicatorApi;
            _workingDaysProvider = workingDaysProvider;
            _fintoolCache = finToolCache;
            _currenciesCache = currenciesCache;
            _mapper = mapper;
        }

        public async Task<IEnumerable<AuctionDataFieldsEx>> AuctionDataAsync(DateTime beginDate, DateTime? endDate = null)
        {
            // A period that fails validation is rejected here, before any remote call.
            SettingsValidator.EnsureValidPeriod((beginDate, endDate));
            var res = await _bondApi.AuctionDataAsync(beginDate, endDate).ValueOrThrow();
            // Ids are tagged as "FINTOOLID" so the cache treats them as primary ids; Item1 holds
            // only the ids it found, keyed by primary id.
            var fintools = _fintoolCache.FindItems(res.Select(v => v.id_fintool).ToTypedIds("FINTOOLID")).Item1.ToPrimaryIdDictionary();
            // Rows whose id_fintool is found get fields from the cached fintool through
            // MapFromFintool; rows it does not know are returned unchanged. The sort is lazy LINQ
            // and runs when the caller enumerates the result.
            return res.OrderBy(v => v.enddist_date).ThenBy(v => v.id_fintool).Select(v => fintools.TryGetValue(v.id_fintool, out var orig) ? v.MapFromFintool(orig.Item2) : v);
        }

        public async Task<IEnumerable<CovenantCom>> GetCovenantsAsync(TypedId[] instrumentsTypedIds, int[] covenantTypes, int[] covenantIds)
        {
            // Each array becomes an IN clause on its own column; NoNulls below drops any clause
            // that came back null before the rest are joined with AND.
            var typesFilter = covenantTypes.CreateInFilter("type");
            var idsFilter = covenantIds.CreateInFilter("id");
            string filter = new[] { typesFilter, idsFilter }.NoNulls().Join(" AND ");
            // Each returned record holds several covenants; they are flattened into one
            // CovenantCom per covenant, each carrying its parent fintoolId, and then matched back
            // to the requested codes.
            return (await _bondApi.CovenantsAsync(_fintoolCache.GetPrimaryIds(instrumentsTypedIds), filter).ValueOrThrow())
                .SelectMany(r => r.Covenants.Select(q => new CovenantCom(q, r.fintoolId)))
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentsTypedIds);
        }

        public async Task<IEnumerable<BondProgramsEx>> GetProgramsAsync(TypedId instrumentCode)
        {
            // A missing instrument id is an argument error, but an id the cache does not know only
            // gives an empty result (next check).
            if (instrumentCode.Id.IsNone())
            {
                throw new ArgumentException("Не указан код инструмента");
            }

            if (!_fintoolCache.TryFindItem(instrumentCode, out var info))
            {
                return Enumerable.Empty<BondProgramsEx>();
            }

            // The instrument is known but has no program id, so there is nothing to query.
            if (info.Item2.progfintoolid == null)
            {
                throw new Exception($"Для инструмента {instrumentCode} не удалось найти программу облигации");
            }

            // Only one program id is ever queried, but the result is still handled as a
            // collection.
            var programsQueryResult = await _bondApi.ProgramsAsync($"id={info.Item2.progfintoolid}").ValueOrThrow();

            // Loads emission documents for all program ids in one IN query; an empty program list
            // skips the call so no empty IN () is sent.
            async Task<IEnumerable<EmissionDocsFields>> GetDocsAsync()
            {
                var fintoolids = programsQueryResult.Select(p => p.id);
                if (!fintoolids.Any())
                {
                    return Enumerable.Empty<EmissionDocsFields>();
                }

                return await _bondApi.EmissionDocsAsync($"id_fintool in ({string.Join(",", fintoolids)})").ValueOrThrow();
            }

            // GroupJoin keeps programs that have no documents, and GetRows turns each pair into
            // rows. A program with two documents gives two rows, and one with none gives a single
            // row with null link and caption.
            return programsQueryResult
                .GroupJoin(
                    await GetDocsAsync(),
                mainID => mainID.id,
                extraID => extraID.id_fintool,
                (program, emissionDoc) => GetRows(program, emissionDoc))
                .SelectMany(rows => rows);
        }

        /// <summary>
        /// Считает теоретическую кривую ОФЗ
        /// </summary>
        /// <param name="beginDateNullable">Начальная дата</param>
        /// <param name="endDateNullable">Конечная дата</param>
        public async Task<IEnumerable<GCurveOFZResponseEx>> GetGCurvePeriodAsync(DateTime? beginDateNullable = null, DateTime? endDateNullable = null)
        {
            // The resolved dates are date-only, because GetPeriod and the holiday points are built
            // from midnight of each day.
            DateTime beginDate;
            DateTime endDate;

            // Both ends given: use their date parts.
            if (beginDateNullable != null && endDateNullable != null)
            {
                beginDate = beginDateNullable.Value.Date;
                endDate = endDateNullable.Value.Date;
            }
            else if (endDateNullable == null && beginDateNullable == null)
            {
                // Neither given: the period is today only.
                beginDate = DateTime.Today.ToUnspecified();
                endDate = DateTime.Today.ToUnspecified();
            }
            else if (beginDateNullable != null)
            {
                // Only the start given: a one-day period on that date.
                beginDate = beginDateNullable.Value.Date;
                endDate = beginDate;
            }
            else
            {
                // Only the end given: a one-day period on that date.
                endDate = endDateNullable.Value.Date;
                beginDate = endDate;
            }

            SettingsValidator.EnsureValidPeriod((beginDate, endDate));

            // As the calendar's points: the ends of the holidays (GetPeriod).
            var holidays = (await _workingDaysProvider.GetHolidays(beginDate, endDate)).Select(d => d.Date.AddDays(1).AddSeconds(-1)).ToList();
            // GetPeriod is lazy, so calendar is enumerated again by each First() call, by Except
            // and by the final Select.
            var calendar = GetPeriod(beginDate, endDate);

            // The first point is kept even on a holiday so the API returns a row for it; later
            // holiday points are then filled from an earlier row by CreateClone.
            if (holidays.Contains(calendar.First()))
            {
                holidays.Remove(calendar.First());
            }

            // Only non-holiday points are sent to the API; holiday points are filled in below.
            var response = await _bondApi.GCurveOfzAsync(calendar.Except(holidays)).ValueOrThrow();
            // Ascending order puts the earliest returned row first.
            var gcurves = response.OrderBy(v => v.dt ).ToList();

            // The earliest row gets the first calendar point as its timestamp, so the exact-match
            // lookup below finds it and later holiday points have a predecessor.
            gcurves[0].dt = calendar.First();

            // Newest first, so First(v => v.dt < holiday) in CreateClone picks the nearest earlier
            // row.
            gcurves = gcurves.OrderByDescending(v => v.dt).ToList();

            // Every calendar point gets one row, either the exact match or a copy. With Fri, Sat,
            // Sun and Mon points and Sat and Sun as holidays, both Sat and Sun get copies of Fri's
            // row with dt set to their own point.
            return calendar.Select(d => gcurves.FirstOrDefault(v => v.dt == d) ?? CreateClone(d));

            GCurveOFZResponseEx CreateClone(DateTime holiday)
            {
                // First throws InvalidOperationException if no returned row is earlier than the
                // point; the relabelling of gcurves[0] above gives every point after the first a
                // predecessor. The copy is shallow, and only dt is changed.
                var clone = gcurves.First(v => v.dt < holiday).CreateShallowClone();
                clone.dt = holiday;
                return clone;
            }
        }

        /// <summary>
        /// Получить период времени с часовым интервалом
        /// </summary>
        /// <param name="beginDate">Дата начала и часов расчета		</param>
        /// <param name="endDate">Дата окончания расчета			</param>
        public static IEnumerable<DateTime> GetPeriod(DateTime beginDate, DateTime endDate)
        {
            var today = DateTime.Today.ToUnspecified();
            // A past end moves to 23:59:59 of its day; today's end becomes DateTime.Now so no
            // point lies in the future.
            endDate = endDate.Date == today ? DateTime.Now : endDate.AddDays(1).AddSeconds(-1);

            // Assumes beginDate is at midnight, so this is the last second of the first day.
            DateTime current = beginDate.AddDays(1).AddSeconds(-1);
            // For Mon to Wed in the past this yields Mon, Tue and Wed at 23:59:59, and then
            // current is Thu 23:59:59.
            while (current <= endDate)
            {
                yield return current;
                current = current.AddDays(1);
            }

            // Adds the partial last day only when the loop stopped short of endDate. For Mon to
            // today (Wed) at 14:30 the loop yields Mon and Tue, and then Wed 14:30 is added. For
            // today alone, only the current time is yielded.
            if (current.AddDays(-1) < endDate)
            {
                yield return endDate;
            }
        }

        /// <summary>
        /// Образует строку
        /// </summary>
        /// <param name="program">Дополнительные параметры для наполнения</param>
        /// <param name="doc">Объект</param>
        /// <returns>Возвращает строку</returns>
        private BondProgramsEx GetExtendedRow(ProgramsFields program, EmissionDocsFields doc)
        {
            // Maps the program fields, then takes link and caption from the document; a null
            // document leaves both null.
            var rowValues = _mapper.Map<BondProgramsEx>(program);
            rowValues.link = doc?.link;
            rowValues.caption = doc?.caption;
            return rowValues;
        }

        /// <summary>
        /// Зачем-то собирает объекты в список
        /// </summary>
        /// <returns>Строки программы</returns>
        private IEnumerable<BondProgramsEx> GetRows(ProgramsFields program, IEnumerable<EmissionDocsFields> emissionDoc)
        {
            // The Select is lazy: Any() runs the mapping for the first document, and enumerating
            // the result maps again.
            var list = emissionDoc.Select(doc => GetExtendedRow(program, doc));
            return
                list.Any() ?
                list :
                new List<BondProgramsEx>
                {
                    GetExtendedRow(program, null)
                };
        }


        /// <summary>
        /// Getarchfloaterdata
        /// </summary>
        public async Task<IEnumerable<BondFloaterData>> GetFloaterDataAsync(TypedId[] instrumentIds, DateTime date, bool showFuturePeriods = true)
        {
            // Unknown instruments skip the API but still pass an empty sequence through the same
            // requested-code step as a real result.
            if (!_fintoolCache.TryFindItems(instrumentIds, out var findResult))
            {
                return Enumerable.Empty<BondFloaterData>().UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult);
            }
            var res = await _bondApi
                .FloaterDataAsync(findResult.Item1.GetPrimaryIds(), date, showFuturePeriods)
                .ValueOrThrow();

            // A record with no bases becomes one row mapped from the record itself. A record with
            // three bases becomes three rows, each mapped from its base and given the parent's id,
            // period and publication and fixing settings.
            return res.SelectMany(v => !v.Bases.Any() ? new[] { _mapper.Map<BondFloaterData>(v) }
            : v.Bases.Select(b =>
            {
                var r = _mapper.Map<BondFloaterData>(b);
                r.fintoolId = v.fintoolId;
                r.beg_period = v.beg_period;
                r.end_period = v.end_period;
                r.start_point = v.start_point;
                r.model_type = v.model_type;
                r.date_pub_n = v.date_pub_n;
                r.date_pub_type = v.date_pub_type;
                r.date_fix_n = v.date_fix_n;
                r.date_fix_type = v.date_fix_type;
                return r;
            })
            ).OrderBy(v => v.model_type).ThenBy(v => v.fintoolId).ThenBy(v => v.beg_period).ThenBy(v => v.base_no)
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult);
        }

        /// <summary>
        /// Возвращает Таблицу фактических дефолтных выплат по инструментам
        /// </summary>
        /// <param name="instrumentIds">Идентификаторы ценных бумаг</param>
        /// <param name="startDate">Дата с которой выводятся дефолты</param>
        /// <param name="endDate">Дата по которую выводятся дефолты</param>
        /// <returns>Возвращает Таблицу фактических дефолтных выплат по инструментам</returns>
        public async Task<IEnumerable<DefaultsTableFieldsEx>> GetDefaultsAsync(TypedId[] instrumentIds, DateTime? startDate = null, DateTime? endDate = null)
        {
            // At least one filter is required: instrument codes, a start date or an end date.
            if (instrumentIds.HasNothing() && startDate == null && endDate == null)
            {
                throw new ArgumentException("Должен быть задан хотя бы один из параметров - коды инструментов или диапазон дат");
            }

            // A missing or future end date becomes today; with endDate set to tomorrow, the query
            // and every row use today.
            endDate = endDate == null || endDate > DateTime.Today.ToUnspecified() ? DateTime.Today.ToUnspecified() : endDate;
            SettingsValidator.EnsureValidPeriod((startDate, endDate));
            // FindItems rather than TryFindItems, so unknown codes do not stop the query and a
            // date-only request still runs.
            var findResult = _fintoolCache.FindItems(instrumentIds);
            // The API is queried by security code: ISIN first, then regcode, then nrdcode.
            // Duplicates and instruments with no code at all are dropped.
            var defaults = await _bondApi.DefaultsTableAsync(findResult.Item1.Values.Select(v => v.isincode ?? v.regcode ?? v.nrdcode).Distinct().NoNulls(), startDate, endDate).ValueOrThrow();

            // A second cache lookup, keyed by the id_fintool of the returned rows, gets fintool
            // details for instruments that were only matched by date.
            var fintoolsDict = _fintoolCache.FindItems(defaults.ToTypedIds(v => v.id_fintool).ToArray()).Item1.Untyped();

            var orderedDefaults = defaults
                .Select(
                    d =>
                    {
                        DefaultsTableFieldsEx rez = d;
                        if (fintoolsDict.TryGetValue(new TypedId(d.id_fintool), out var fintoolEx))
                        {
                            rez = d.MapFromFintool(fintoolEx);
                            // FintoolId is taken from the cache entry and only for rows it found;
                            // other rows keep whatever the API row held.
                            rez.FintoolId = (long)fintoolEx.fintoolid;
                        }
                        // Every row is stamped with the effective end date from the clamping
                        // above.
                        rez.EndDate = endDate.Value;
                        return rez;
                    })
                .OrderByDescending(v => v.pay_date);

            // Requested codes are attached only when codes were given; a date-only query returns
            // the rows as they are.
            return instrumentIds.HasAny() ? orderedDefaults.UpdateRequestedCodes(_fintoolCache, instrumentIds, findResult) : orderedDefaults;
        }

        /// <summary>
        /// Возвращает НКД для указанных инструментов на момент даты расчета
        /// </summary>
        /// <param name="instrumentCodes">Международный идентификационный код ценной бумаги или внутренний код инструмента</param>
        /// <param name="cashFlowCalcDate">Дата расчета денежных обязательств (по умолчанию — текущая дата)</param>
        /// <param name="shiftDays">Срок сдвига даты платежа</param>
        /// <param name="shiftTypeSource">Вариант сдвига даты платежа: Календари, Банковские и/или Рабочие дни</param>
        /// <param name="typeCurrency">Параметр валюты отчета. Элементы: jurisdiction — валюта юрисдикции, типовая для инструмента; FaceValue — валюта учета цены, типовая для инструмента; «строка» — ISO-код валюты</param>
        /// <param name="useRounding">Способ округления (НКД и Номинала): true — округлять по математическим правилам; false — без округления</param>
        /// <returns>Возвращает НКД для указанных инструментов на момент даты расчета</returns>
        public async Task<IEnumerable<AccruedInterestRecordEx>> GetAccruedInterestOnDateAsync(
            TypedId[] instrumentCodes,
            DateTime? cashFlowCalcDate = null,
            int shiftDays = 0,
            CalendarSource shiftTypeSource = CalendarSource.Calendars,
            string typeCurrency = null,
            bool useRounding = true
        )
        {
            if (instrumentCodes.HasNothing())
            {
                throw new ArgumentException("Не заданы коды инструментов", nameof(instrumentCodes));
            }

            // Accepted range is 0 to 31 inclusive.
            if (shiftDays < 0 || shiftDays > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(shiftDays), "Аргумент shiftDays может принимать значения от 0 до 31");
            }

            // Unknown instruments give an empty result before the Workdays check, so that argument
            // error is only raised for known instruments.
            if (!_fintoolCache.TryFindItems(instrumentCodes, out var findResult))
            {
                return Enumerable.Empty<AccruedInterestRecordEx>();
            }

            // Workday shifting needs a currency, so typeCurrency must be given with Workdays.
            if (shiftTypeSource == CalendarSource.Workdays && typeCurrency == null)
            {
                throw new ArgumentException("Использование shiftTypeSource=\"Workdays\" возможно только при наличии значения в аргументе typeCurrency");
            }

            // Duplicate primary ids (two codes for the same instrument) are removed before the
            // call.
            var res = await _accruedInterestApi.AccruedInterestOnDateAsync(findResult.Item1.GetPrimaryIds().Distinct(), cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).ValueOrThrow();
            return res.UpdateRequestedCodes(_fintoolCache, instrumentCodes, findResult);
        }

        /// <summary>
        /// Метод возвращает события по выплатам по инструментам согласно их типу
        /// </summary>
        /// <param name="instrumentCodes">инструменты</param>
        /// <param name="eventTypes">типы событий</param>
        /// <param name="zeroPaymentAfterDefault">установлено ли обнуления выплат после дефолта</param>
        /// <param name="startDate">начальная дата</param>
        /// <param name="endDate">конечная дата</param>
        /// <param name="dateType">Тип даты</param>
        /// <param name="cashFlowDate">дата расчеа выплат, актуально при 1 выплатах</param>
        /// <param name="isShowDefault">флаг показывать ли выплаты по дефолтам</param>
        /// <returns>события по выплатам по инструментам</returns>
        public async Task<IEnumerable<CashFlowCalendarFieldsEx>> GetCashFlowCalendarAsync(TypedId[] instrumentCodes, string[] eventTypes = null, bool zeroPaymentAfterDefault = true, DateTime? startDate = null, DateTime? endDate = null, string dateType = "EventDate", DateTime? cashFlowDate = null, bool isShowDefault = true)
        {
            // The calendar date, event types and default flags come from the outer arguments; only
            // the id and code lists change between calls.
            Task<IQueryResult<IEnumerable<CashFlowCalendarFieldsEx>>> QueryAsync(IEnumerable<long> ids, IEnumerable<string> codes) => _bondApi.CashFlowCalendarAsync(ids, codes, cashFlowDate, eventTypes, isShowDefault, zeroPaymentAfterDefault);

            if (eventTypes.HasAny())
            {
                // NotIn returns the requested types that are not in
                // CalendarEvents.CashFlowCalendar, and all of them are named in the error.
                var wrongEventTypes = eventTypes.NotIn(CalendarEvents.CashFlowCalendar);
                if (wrongEventTypes.Any())
                {
                    throw new ArgumentException("Аргумент eventTypes содержит некорректные значения: " + wrongEventTypes.Join(", "), nameof(eventTypes));
                }
            }

            SettingsValidator.EnsureValidPeriod((startDate, endDate));

            // dateType selects a nullable DateTime property of CashFlowCalendarFields by name
            // (compared with EqualsInvariant); that property's value is used for the date filter
            // below.
            var dateprop = typeof(CashFlowCalendarFields)
                .GetProperties()
                .FirstOrDefault(v => v.PropertyType == typeof(DateTime?) && v.Name.EqualsInvariant(dateType));

            if (dateprop == null)
            {
                throw new ArgumentException("Аргумент dateType имеет некорректное значение: " + dateType, nameof(dateType));
            }

            // The cache result drives two queries through QueryAsync, one with primary ids and
            // null codes and one with codes and null ids.
            var res = await _fintoolCache.FindItems(instrumentCodes).MakeDoubleQueryAsync(ids => QueryAsync(ids, null), codes => QueryAsync(null, codes)).ValueOrThrow();
            return res
                .Where(v =>
                {
                    // The period filter runs on the returned rows and includes both bounds. A row
                    // whose chosen date is null is dropped when either bound is set, because
                    // comparisons with null are false; with no bounds, every row passes.
                    var date = (DateTime?)dateprop.GetValue(v);
                    var isStartDateValid = (date >= startDate && startDate != null) || startDate == null;
                    var isEndDateValid = (date <= endDate && endDate != null) || endDate == null;
                    return isStartDateValid && isEndDateValid;
                }).UpdateRequestedCodesDistinct(_fintoolCache, instrumentCodes);
        }


        /// <summary>
        /// Метод получения данных по поручителям и гарантам на дату
        /// </summary>
        /// <param name="instrumentIds">Id инструментов</param>
        /// <param name="date">Дата на которую получения данных</param>
        /// <returns>Данные по поручителям и гарантам на дату</returns>
        public async Task<IEnumerable<OfferorsGuarantsFieldsEx>> GetOfferorsGuarantsAsync(TypedId[] instrumentIds, DateTime? date = null)
        {
            // Unknown instruments skip the API; the empty sequence still goes through the
            // requested-code step with the find result.
            var datas = _fintoolCache.TryFindItems(instrumentIds, out var findResult)
                ? await _bondApi.OfferorsGuarantsAsync(findResult.Item1.GetPrimaryIds().Distinct(), date).ValueOrThrow()
                : Enumerable.Empty<OfferorsGuarantsFieldsEx>();

            return datas.UpdateRequestedCodesDistinct(_fintoolCache, instrumentIds, findResult);
        }

        /// <summary>
        /// Возвращает рассчитанные параметры на основе данных о НКД на период
        /// </summary>
        /// <param name="instrumentCodes">Международный идентификационный код ценной бумаги или внутренний код инструмента</param>
        /// <param name="endPeriodDate">Дата завершения расчета</param>
        /// <param name="cashFlowCalcDate">Дата расчета (по умолчанию — текущая дата)</param>
        /// <param name="shiftDays">Срок сдвига даты платежа</param>
        /// <param name="shiftTypeSource">Вариант сдвига даты платежа: Календари, Банковские и/или Рабочие дни</param>
        /// <param name="typeCurrency">Параметр валюты отчета. Элементы: jurisdiction — валюта юрисдикции, типовая для инструмента; FaceValue — валюта учета цены, типовая для инструмента; «строка» — ISO-код валюты</param>
        /// <param name="useRounding">Способ округления (НКД и Номинала): true — округлять по математическим правилам; false — без округления</param>
        /// <returns>Возвращает рассчитанные параметры на основе данных о НКД на период</returns>
        public async Task<IEnumerable<AccruedInterestRecordEx>> GetAccruedInterestOnPeriodAsync(
            TypedId[] instrumentCodes,
            DateTime endPeriodDate,
            DateTime? cashFlowCalcDate = null,
            int shiftDays = 0,
            CalendarSource shiftTypeSource = CalendarSource.Calendars,
            string typeCurrency = null,
            bool useRounding = true
        )
        {
            if (instrumentCodes.HasNothing())
            {
                throw new ArgumentException("Не заданы коды инструментов", nameof(instrumentCodes));
            }

            if (shiftDays < 0 || shiftDays > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(shiftDays), "Аргумент shiftDays может принимать значения от 0 до 31");
            }

            // A missing calculation date defaults to today before being checked against
            // endPeriodDate; with endPeriodDate yesterday and no calculation date, the call is
            // rejected.
            cashFlowCalcDate = cashFlowCalcDate ?? DateTime.Today.ToUnspecified();

            if (cashFlowCalcDate > endPeriodDate)
            {
                throw new ArgumentException("Аргумент cashFlowCalcDate должен быть меньше или равен аргументу endPeriodDate");
            }

            // Unknown instruments give an empty result with no API call.
            if (!_fintoolCache.TryFindItems(instrumentCodes, out var findResult))
            {
                return Enumerable.Empty<AccruedInterestRecordEx>();
            }

            var res = await _accruedInterestApi.AccruedInterestOnPeriodAsync(findResult.Item1.GetPrimaryIds().Distinct(), endPeriodDate, cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).ValueOrThrow();
            return res.UpdateRequestedCodesDistinct(_fintoolCache, instrumentCodes, findResult);
        }

        public async Task<IEnumerable<OffersFieldsEx>> GetOffersAsync(TypedId[] instrumentCodes = null, string filter = null)
        {
            // Only a null array takes this path; an empty array goes through the cache path below.
            if (instrumentCodes == null)
            {
                // With no instruments, only offers whose end_offer_date is on or after yesterday
                // are returned, joined with the caller's filter by "and"; run on the 10th, the
                // clause is end_offer_date >= the 9th.
                return await _bondApi.OffersAsync(null, new[] { filter, $"end_offer_date >= {DateTime.Today.ToUnspecified().AddDays(-1).ToSqlDate()}" }.NoNulls().Join(" and ")).ValueOrThrow();
            }

            if (!_fintoolCache.TryFindItems(instrumentCodes, out var findResult))
            {
                return Enumerable.Empty<OffersFieldsEx>().UpdateRequestedCodesDistinct(_fintoolCache, instrumentCodes, findResult);
            }

            var res = await _bondApi.OffersAsync(findResult.Item1.GetPrimaryIds().Distinct(), filter).ValueOrThrow();
            return res.UpdateRequestedCodesDistinct(_fintoolCache, instrumentCodes, findResult);
        }

        public async Task<IEnumerable<BondDateOfferFields>> GetDateOffersAsync(TypedId[] instrumentsTypedIds, DateTime? date, BondDateOffersType dateType, string typeOperation)
        {
            // Loads the liters of type 3, the list of offer operation types.
            var literList = await _dictionaryApi.LiterListAsync("id_litertype=3").ValueOrThrow();
            // The small cache can find a liter by id, litera or shortname_rus, so typeOperation
            // may be any of the three.
            VeryLightCache<LiterListFields> litersCache = new VeryLightCache<LiterListFields>(literList, "id", "litera", "shortname_rus");

            var litersRes = litersCache.FindItems(new[] { typeOperation }.ToTypedIds());
            if (!litersRes.Item1.Any())
            {
                throw new ArgumentException("Указан некорректный аргумент typeOperation: " + typeOperation);
            }
            // The operation is filtered by its Russian short name, the value that operation_type
            // holds in offers.
            string typeOperationShort = litersRes.Item1.First().Value.shortname_rus;

            // The date clause is completed with a column name chosen by dateType below.
            var period = $" >= {date.ToSqlDate()}";
            Func<BondDateOfferFields, DateTime?> fieldSelector;
            // dateType chooses both the SQL column to filter on and the field used for the
            // in-memory sort; any other value uses offer_date.
            if (dateType == BondDateOffersType.EndOrder)
            {
                period = "end_order" + period;
                fieldSelector = a => a.end_order;
            }
            else if (dateType == BondDateOffersType.BeginOrder)
            {
                period = "beg_order" + period;
                fieldSelector = a => a.beg_order;
            }
            else if (dateType == BondDateOffersType.EndOfferDate)
            {
                period = "end_offer_date" + period;
                fieldSelector = a => a.end_offer_date;
            }
            else
            {
                period = "offer_date" + period;
                fieldSelector = a => a.offer_date;
            }

            // Requested instruments the cache cannot resolve add no ids.
            var fintoolIds = _fintoolCache.GetPrimaryIds(instrumentsTypedIds).Distinct();

            // With no resolved ids the API is not called.
            var res = fintoolIds.Any()
                ? await _bondApi.OffersAsync(fintoolIds, $"({period}) and (operation_type = '{typeOperationShort}')").ValueOrThrow()
                : Enumerable.Empty<OffersFieldsEx>();

            // Offers are joined to liters on operation_type equal to shortname_rus to attach liter
            // ids and codes; an offer matching several liters gives several rows.
            var result = res.Join(literList, o => o.operation_type, l => l.shortname_rus,
                    (offer, liter) =>
                    {
                        var offerResult = _mapper.Map<BondDateOfferFields>(offer);
                        offerResult.id_fintool = offer.id_fintool;
                        offerResult.id_offer = offer.id_offer;
                        offerResult.id_liter = liter.id;
                        offerResult.id_litertype = liter.id_litertype;
                        offerResult.litera = liter.litera;
                        offerResult.act_code = liter.act_code;
                        return offerResult;
                    }).OrderBy(fieldSelector)
                    .GroupBy(r => r.id_fintool).Select(r => r.First())
                    .UpdateRequestedCodesDistinct(_fintoolCache, instrumentsTypedIds)
                    .Select(r =>
                    {
                        if (r.id_fintool == 0) //если это запрошенный инструмент
                        {
                            // These rows carry the requested code, so instrument, offer and liter
                            // ids are cleared rather than left at zero or stale values.
                            r.id_fintool = null;
                            r.id_offer = null;
                            r.id_liter = null;
                            r.id_litertype = null;
                        }
                        return r;
                    });

            // Materialising runs the lazy chain once, so the mutations above are not repeated by
            // later enumerations.
            return result
                .ToList();
        }

        /// <summary>
        /// Метод получения похожих инструментов
        /// </summary>
        /// <param name="instrumentTypedIds">код/ид инструмента</param>
        /// <param name="calcDate">дата расчета</param>
        /// <param name="searchParams">параметры поиска</param>
        public async Task<IEnumerable<ListAnalogFieldsEx>> SearchAnalogsAsync(TypedId[] instrumentTypedIds, DateTime? calcDate, Dictionary<string, object> searchParams = null)
        {
            // A missing date means today, and a future date is rejected.
            calcDate ??= DateTime.Today;
            if (calcDate > DateTime.Today)
            {
                throw new ArgumentException("Дата расчета не может быть больше текущей даты", nameof(calcDate));
            }
            var query = _fintoolCache.FindItems(instrumentTypedIds);
            if (query.Item1.HasNothing())
            {
                // No known instruments means no API call; the requested codes are still applied to
                // the empty sequence.
                return Enumerable.Empty<ListAnalogFieldsEx>().UpdateRequestedCodes(_fintoolCache, instrumentTypedIds, query);
            }

            #region разбор параметров похожих инструментов
            // Each enum starts with a placeholder, and EnsureValid then sets it from searchParams
            // or from the default given as its last argument.
            ClassificationEnum[] classifications = null;
            TypeSectorEnum? typeSector = null;
            TypeYieldOrGSpreadEnum? typeYieldOrGSpread = null;
            TypePriceEnum typePrice = default;
            ReqForUseAvgYieldEnum reqForUseAvgYield = default;
            ProcessingEnum processing = default;
            TypeDurationEnum? typeDurationOrTermWa = null;
            TypeSearchEnum typeSearchDurationOrTermWa = default;
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.Classifications), out classifications, null);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.TypeSector), out typeSector, null);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.TypeYieldOrGSpread), out typeYieldOrGSpread, null);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.TypePrice), out typePrice, TypePriceEnum.AnalogsAveragePrice);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.ReqForUseAvgYield), out reqForUseAvgYield, ReqForUseAvgYieldEnum.CalculateAvgMarketYieldForAnalogs);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.AddProcessing), out processing, ProcessingEnum.OnlyAnalogs);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.TypeDurationOrTermWa), out typeDurationOrTermWa, null);
            BaseParamsParser.EnsureValid(searchParams, nameof(SearchAnalogRequest.TypeSearchDurationOrTermWa), out typeSearchDurationOrTermWa, TypeSearchEnum.DifferencesInAbsolutePayments);

            // Every option not in searchParams gets the default shown, for example four analogs, a
            // rating window of -3 to 2 and a duration window of -2.5 to 1.5; double defaults are
            // converted to decimal.
            var request = new SearchAnalogRequest
            {
                FintoolIds = query.Item1.GetPrimaryIds().ToArray(),
                CalcDate = calcDate.Value,
                UseRecommendParams = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseRecommendParams), true),
                MaxNumAnalogs = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.MaxNumAnalogs), 4),
                PriceForCalcYield = BaseParamsParser.Parse<decimal?>(searchParams, nameof(SearchAnalogRequest.PriceForCalcYield), null),
                DateForCalcYield = BaseParamsParser.Parse<DateTime?>(searchParams, nameof(SearchAnalogRequest.DateForCalcYield), null),
                UseSimpleClassification = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseSimpleClassification), false),
                Classifications = classifications,
                TypeSector = typeSector,
                UseListing = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseListing), false),
                NegativeLevelListing = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.NegativeLevelListing), -1),
                PositiveLevelListing = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.PositiveLevelListing), 1),
                UseRating = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseRating), false),
                NegativeLevelRating = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.NegativeLevelRating), -3),
                PositiveLevelRating = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.PositiveLevelRating), 2),
                UseValueAndVolume = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseValueAndVolume), false),
                MinValue = Convert.ToDecimal(BaseParamsParser.Parse<double?>(searchParams, nameof(SearchAnalogRequest.MinValue), 5_000_000D)),
                MinMarketVolToVolume = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.MinMarketVolToVolume), 1),
                UseNumTrades = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseNumTrades), false),
                MinNumTrades = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.MinNumTrades), 100),
                UseNumDealsDays = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseNumDealsDays), false),
                MinNumDealsDays = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.MinNumDealsDays), 5),
                UseBestPrices = BaseParamsParser.Parse(searchParams, nameof(SearchAnalogRequest.UseBestPrices), false),
                MinNumCrossDays = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.MinNumCrossDays), 10),
                MinNearDays = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.MinNearDays), 20),
                TypeYieldOrGSpread = typeYieldOrGSpread,
                TypePrice = typePrice,
                NegativeLevelYieldOrGSpread = BaseParamsParser.Parse<decimal?>(searchParams, nameof(SearchAnalogRequest.NegativeLevelYieldOrGSpread), null),
                PositiveLevelYieldOrGSpread = BaseParamsParser.Parse<decimal?>(searchParams, nameof(SearchAnalogRequest.PositiveLevelYieldOrGSpread), null),
                ReqForUseAvgYield = reqForUseAvgYield,
                AddProcessing = processing,
                DeviationFromAvgYield = BaseParamsParser.Parse<int?>(searchParams, nameof(SearchAnalogRequest.DeviationFromAvgYield), 15),
                TypeDurationOrTermWa = typeDurationOrTermWa,
                TypeSearchDurationOrTermWa = typeSearchDurationOrTermWa,
                NegativeLevelDurationOrTermWa = Convert.ToDecimal(BaseParamsParser.Parse<double?>(searchParams, nameof(SearchAnalogRequest.NegativeLevelDurationOrTermWa), -2.5D)),
                PositiveLevelDurationOrTermWa = Convert.ToDecimal(BaseParamsParser.Parse<double?>(searchParams, nameof(SearchAnalogRequest.PositiveLevelDurationOrTermWa), 1.5D))
            };
            #endregion разбор параметров похожих инструментов

            var res = await _bondApi.SearchAnalogsAsync(request).ValueOrThrow();
            // Each response can cover several instruments; all their rows are flattened into one
            // sequence.
            return res.SelectMany(r => MapAnalogResponse(r))
                .UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, query);
        }

        private IEnumerable<ListAnalogFieldsEx> MapAnalogResponse(SearchAnalogResponse r)
        {
            return r.FintoolAnalogs.SelectMany(MapAnalogFields);
        }

        /// <summary>
        /// Emits the original instrument first, with its weighted averages and a HasAnalogs flag,
        /// then one row per analog linked back by OriginalFintoolId. Three analogs give four rows,
        /// and a null AnalogList gives only the original row.
        /// </summary>
        private IEnumerable<ListAnalogFieldsEx> MapAnalogFields(SearchAnalogFields orig)
        {
            var row = _mapper.Map<ListAnalogFieldsEx>(orig);
            row.HasAnalogs = orig.AnalogList.HasAny();
            row.OriginalFintoolId = orig.Fintoolid;
            row.AnalogsYieldWa = orig.AnalogsYieldWa;
            row.TermWaAnalogsWa = orig.TermWaAnalogsWa;
            row.GSpreadAnalogsWa = orig.GSpreadAnalogsWa;
            return new[] { row }.Concat( orig.AnalogList?.Select(v => MapAnalog(v, orig.Fintoolid)) ?? Enumerable.Empty<ListAnalogFieldsEx>());
        }


        /// <summary>
        /// Links an analog row to the instrument it was found for.
        /// </summary>
        private ListAnalogFieldsEx MapAnalog(ListAnalogFields fa, long originalId)
        {
            var res = _mapper.Map<ListAnalogFieldsEx>(fa);
            res.OriginalFintoolId = originalId;
            return res;

        }

        /// <summary>
        /// Расчет параметров индикативной кривой ОФЗ
        /// </summary>
        /// <param name="date">Дата выпуска</param>
        /// <param name="curveCode">Код кривой</param>
        /// <param name="terms">Сроки инструментов кривой на дату</param>
        /// <param name="numDecimals">Точность округления, знаки после запятой</param>
        /// <param name="pointType">Принудительное определение типа точки. True: принудительное указание; False вычисление</param>
        /// <param name="curveType">Тип принудительного указания. True - Спот; False - Форвард</param>
        /// <param name="dateType">Тип даты выпуска кривой</param>
        /// <returns>Все необходимые параметры для построения кривой</returns>
        public Task<IEnumerable<CurveRatesEx>> GetCurveRatesExtAsync(DateTime date, CurveType curveCode, double[] terms, int numDecimals = 4, bool pointType = true, bool curveType = true, RiskDateType dateType = RiskDateType.CurveDate)
        {
            // Each term must be above 0 and at most 100: 0.5 and 100 pass, while 0 and 100.5 are
            // rejected.
            if (terms.Any(v => v > 100) || terms.Any(v => v <= 0))
            {
                throw new ArgumentException("Срок должен быть больше нуля (от одного дня) и меньше или равно 100 лет", nameof(terms));
            }

            // The API task is returned directly, so this method is not async.
            return _indicatorApi.CurveRatesExtAsync(date, curveCode, terms, numDecimals, pointType, curveType, dateType).ValueOrThrow();
        }

        public async Task<IEnumerable<FloatersOnPeriodRecordEx>> GetAccruedInterestFloatersOnPeriodAsync(TypedId[] instrumentTypedIds, DateTime? beginDate = null, DateTime? endDate = null, DateTime? cashFlowCalcDate = null, int shiftDays = 0,
            CalendarSource shiftTypeSource = CalendarSource.Calendars, string typeCurrency = null, bool useRounding = true)
        {
            // AdjustPeriod takes both dates by ref and may replace them before they are sent.
            SettingsValidator.AdjustPeriod(ref beginDate, ref endDate);

            if (shiftDays < 0 || shiftDays > 31)
            {
                throw new ArgumentOutOfRangeException(nameof(shiftDays), "Аргумент shiftDays может принимать значения от 0 до 31");
            }

            // A null or empty typeCurrency is allowed. Otherwise it must be "jurisdiction",
            // "facevalue" or a currency code known to the currencies cache.
            if (typeCurrency.HasAny() && !typeCurrency.EqualsInvariant("jurisdiction") && !typeCurrency.EqualsInvariant("facevalue") && !_currenciesCache.TryFindItem(typeCurrency, out CurrenciesFieldsEx _))
            {
                throw new ArgumentException("Аргумент typeCurrency может принимать значения \"jurisdiction\", \"facevalue\" или 3х-буквенный код валюты");
            }

            // This overload also supplies the result to return when no instrument is found, so no
            // API call is made.
            if (!_fintoolCache.TryFindItems(instrumentTypedIds, out var findResult, out IEnumerable<FloatersOnPeriodRecordEx> emptyRes))
            {
                return emptyRes;
            }

            var res = await _accruedInterestApi.FloatersOnPeriodAsync(findResult.Item1.GetPrimaryIds(), beginDate, endDate, cashFlowCalcDate, shiftDays, shiftTypeSource, typeCurrency, useRounding).ValueOrThrow();
            return res.UpdateRequestedCodesDistinct(_fintoolCache, instrumentTypedIds, findResult);
        }
    }
}
