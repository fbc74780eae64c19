/*
 * Post-processes per-instrument price histories and fetches archive data for a mixed list of
 * instrument codes. ExtendLastPrice forward-fills missing prices within each instrument, and
 * MakeFilterByPrice drops dates whose points lack requested prices. GetByTwoCodeTypesAsync splits
 * the codes into numeric id_iss codes, queried directly, and other codes, which are resolved
 * through the fin-tool cache to an ISIN or id_iss first. Both paths send each request through
 * GetUpdatedData, which marks every response with the code it was requested under. The results are
 * then regrouped in the order of the cleaned input codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DataHubAdapter;
using Efir.DataHub.Models.Models.Archive;
using Efir.DataHub.Models.Requests.V2.Archive;
using RennoTra.Caches;
using RennoTra.Models;
using Common;
using Requests = Efir.DataHub.Models.Requests;
using Models = Efir.DataHub.Models.Models;

namespace RennoTra.Providers
{
    #region InstrForwardYield

    /// <summary>
    /// Adds the Code and Error members that ICodeError needs, so bond-yield requests can serve as
    /// the TRequest of the generic fetch helpers.
    /// </summary>
    class BondYieldsRequestEx : BondYieldsRequest, ICodeError
    {
        public TypedId Code { get; set; }
        public string Error { get; set; }
    }

    #endregion

    public static class ArchiveComProviderExt
    {
        /// <summary>
        /// When isExtend is true, fills each null price with the last non-null value seen earlier
        /// in time within the same group, changing the history items in place. For example, bid
        /// values null, 10, null, 12 become null, 10, 10, 12: a leading null stays null because
        /// nothing precedes it.
        /// </summary>
        public static IEnumerable<MultiHistoryGroupEx> ExtendLastPrice(this IEnumerable<MultiHistoryGroupEx> data, bool isExtend)
        {
            if (!isExtend)
                return data;

            data = data.ForEach(group =>
            {
                // The carry-over values are created fresh for each group, so a price never leaks
                // from one instrument into the next.
                var prev = new Dictionary<ExtendableFields, decimal?>
                {
                    {ExtendableFields.bid, null},
                    {ExtendableFields.ask, null},
                    {ExtendableFields.last, null},
                    {ExtendableFields.avge_prce, null},
                    {ExtendableFields.high, null},
                    {ExtendableFields.low, null},
                    {ExtendableFields.lclose, null}
                };

                // Filling follows time order rather than stored order, so "previous" means the
                // nearest earlier time.
                foreach (var historyFieldsEx in group.History.OrderBy(f => f.time))
                {
                    if (!historyFieldsEx.bid.HasValue)
                        historyFieldsEx.bid = prev[ExtendableFields.bid];
                    else
                        prev[ExtendableFields.bid] = historyFieldsEx.bid;

                    if (!historyFieldsEx.ask.HasValue)
                        historyFieldsEx.ask = prev[ExtendableFields.ask];
                    else
                        prev[ExtendableFields.ask] = historyFieldsEx.ask;

                    if (!historyFieldsEx.last.HasValue)
                        historyFieldsEx.last = prev[ExtendableFields.last];
                    else
                        prev[ExtendableFields.last] = historyFieldsEx.last;

                    if (!historyFieldsEx.avge_prce.HasValue)
                        historyFieldsEx.avge_prce = prev[ExtendableFields.avge_prce];
                    else
                        prev[ExtendableFields.avge_prce] = historyFieldsEx.avge_prce;

                    if (!historyFieldsEx.high.HasValue)
                        historyFieldsEx.high = prev[ExtendableFields.high];
                    else
                        prev[ExtendableFields.high] = historyFieldsEx.high;

                    if (!historyFieldsEx.low.HasValue)
                        historyFieldsEx.low = prev[ExtendableFields.low];
                    else
                        prev[ExtendableFields.low] = historyFieldsEx.low;

                    if (!historyFieldsEx.lclose.HasValue)
                        historyFieldsEx.lclose = prev[ExtendableFields.lclose];
                    else
                        prev[ExtendableFields.lclose] = historyFieldsEx.lclose;
                }
            });

            return data;
        }

        /// <summary>
        /// Member names are matched as text against requested field names through Enum.GetName in
        /// MakeFilterByPrice, so renaming a member changes which fields count as requested.
        /// </summary>
        public enum ExtendableFields
        {
            bid,
            ask,
            last,
            avge_prce,
            high,
            low,
            lclose,
        }

        /// <summary>
        /// Фильтр инструментов по наличию цены <br/>
        /// исключает отдельные значения дат для инструментов, которые не содержат ценовых показателей
        /// </summary>
        /// <param name="data"> массив с данными по инструменту </param>
        /// <param name="filterByPrice"> фильтр по цене <see cref="FilterByPrice"/></param>
        /// <param name="fields">необходимые поля</param>
        /// <returns>Отфильтрованые данные</returns>
        public static IEnumerable<MultiHistoryGroupEx> MakeFilterByPrice(this IEnumerable<MultiHistoryGroupEx> data, FilterByPrice filterByPrice, string[] fields)
        {
            if (filterByPrice == FilterByPrice.TakeAll || !data.HasAny())
                return data;

            // A null fields array means every field is requested. lclose is never checked, so a
            // close price alone does not keep a date.
            bool IsRequested(ExtendableFields field) =>
                fields == null || fields.ContainsInvariant(Enum.GetName(typeof(ExtendableFields), field));

            var checkBid = IsRequested(ExtendableFields.bid);
            var checkAsk = IsRequested(ExtendableFields.ask);
            var checkLast = IsRequested(ExtendableFields.last);
            var checkAvgePrice = IsRequested(ExtendableFields.avge_prce);
            var checkHigh = IsRequested(ExtendableFields.high);
            var checkLow = IsRequested(ExtendableFields.low);

            //значения имеют один и тот же тип (один и тоже массив)
            var periods = new Dictionary<DateTime, List<MultiHistoryFields>>();
            //составляем список дат для каждого инструмента
            data.ForEach(instr =>
                instr.History.ForEach(p =>
                {
                    // Points without a time take no part in the per-date checks, and the final
                    // filter removes them.
                    if (!p.time.HasValue) return;

                    var time = p.time.Value;
                    if (periods.ContainsKey(time))
                        periods[time].Add(p);
                    else
                        periods[time] = new List<MultiHistoryFields> {p};
                })
            );


            //обработка случая "Значения инструментов равны null"
            if (filterByPrice == FilterByPrice.TakeOnlyAllWithPrice)
            {
                //Если у какого-либо инструмента нет значений, возвращаем массив инструментов с нулевыми значениями
                if (data.Where(r => r.History.HasNothing()).HasAny())
                    return data.ForEach(instr => instr.History = null);
            }

            //для дат проверяем непустоту
            var isTake = new Dictionary<DateTime, bool>();
            foreach (var period in periods.Keys)
            {
                // TakeOnlyAllWithPrice keeps a date only if every point recorded on it has at
                // least one requested price. With A bid=1 and B bid=null on the same date, the
                // date is dropped for both instruments. Instruments with no point on that date are
                // not considered.
                if (filterByPrice == FilterByPrice.TakeOnlyAllWithPrice)
                    isTake[period] = periods[period].All(multiHistoryFields =>
                        (checkBid && multiHistoryFields.bid.HasValue) ||
                        (checkAsk && multiHistoryFields.ask.HasValue) ||
                        (checkLast && multiHistoryFields.last.HasValue) ||
                        (checkAvgePrice && multiHistoryFields.avge_prce.HasValue) ||
                        (checkHigh && multiHistoryFields.high.HasValue) ||
                        (checkLow && multiHistoryFields.low.HasValue)
                    );

                // TakeOnlyWithPrice keeps the date if any instrument has a requested price on it,
                // so the A/B example above keeps the date for both.
                if (filterByPrice == FilterByPrice.TakeOnlyWithPrice)
                    isTake[period] = periods[period].Any(multiHistoryFields =>
                        (checkBid && multiHistoryFields.bid.HasValue) ||
                        (checkAsk && multiHistoryFields.ask.HasValue) ||
                        (checkLast && multiHistoryFields.last.HasValue) ||
                        (checkAvgePrice && multiHistoryFields.avge_prce.HasValue) ||
                        (checkHigh && multiHistoryFields.high.HasValue) ||
                        (checkLow && multiHistoryFields.low.HasValue)
                    );
            }

            // Every instrument is trimmed to the same set of kept dates, which keeps the series
            // aligned across instruments.
            return data.ForEach(instr =>
                instr.History = instr.History
                    .Where(p => p.time.HasValue && isTake[p.time.Value])
                    .ToArray());
        }

        /// <summary>
        /// Requests are created through createRequest with either an ISIN, an id_iss or an error
        /// text. The result is ordered by the cleaned codes, with all responses for one code kept
        /// together.
        /// </summary>
        internal static async Task<IEnumerable<TResponse>> GetByTwoCodeTypesAsync<TRequest, TResponse>(
            this TypedId[] instrumentTypedIds,
            IFinToolCache fintoolCache,
            Func<TypedId, string, long?, string, TRequest> createRequest,
            Func<TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> query
        )
            where TRequest : class, ICodeError
            where TResponse : IRequestedCode, new()
        {
            // Codes whose Id fails the Is check are dropped before the cache fills in their types.
            // Duplicates are then removed so that no code is requested twice.
            var cleaned = fintoolCache
                .FillIdsTypes(instrumentTypedIds.Where(v => v.Id.Is()))
                .Distinct()
                .ToArray();

            // Only codes typed id_iss whose Id parses as a long go the direct route. An id_iss
            // code with non-numeric text falls through to the cache lookup with the others.
            var idIssArrayed = cleaned.Where(v => v.Type.EqualsInvariant("id_iss") && long.TryParse(v.Id, out _)).ToArray();
            var others = cleaned.Except(idIssArrayed);

            // The two groups are awaited one after the other, id_iss first.
            var data1 = await GetByIdIss(idIssArrayed, createRequest, query);
            var data2 = await GetByIsin(others, fintoolCache, createRequest, query);
            // The lookup uses TypedIdComparer to match responses back to the cleaned codes. A code
            // that produced no request gets an empty group and adds nothing.
            var dataDict = data1.Concat(data2).ToLookup(v => v.GetTypedId(), new TypedIdComparer());
            return cleaned.SelectMany(v => dataDict[v]);
        }

        private static async Task<IEnumerable<TResponse>> GetByIsin<TRequest, TResponse>(
            IEnumerable<TypedId> others,
            IFinToolCache fintoolCache,
            Func<TypedId, string, long?, string, TRequest> createRequest,
            Func<TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> query)
            where TRequest : class, ICodeError
            where TResponse : IRequestedCode, new()
        {
            if (!others.Any())
                return Enumerable.Empty<TResponse>();

            // The cache splits the codes into found entries and notFound entries with a reason.
            var (found, notFound) = fintoolCache.FindItems(others);

            var data = await AllPagesFetcher.FetchAsync(
                    others.Select(v =>
                    {
                        // A cached ISIN is preferred over a cached id_iss. If neither is present,
                        // an error request is built, so the caller still gets an empty row that
                        // explains why.
                        if (found.TryGetValue(v, out var cached))
                            return cached.isincode.Is()
                                ? createRequest(v, cached.isincode, null, null)
                                : cached.id_iss != null
                                    ? createRequest(v, null, cached.id_iss, null)
                                    : createRequest(v, null, null, $"У инструмента {v} нет кода ISIN или id_iss");

                        if (notFound.TryGetValue(v, out var result))
                            return createRequest(v, null, null, result.GetEnumDescription());

                        // A code in neither dictionary gives null, which NoNulls removes. This
                        // relies on the class constraint that makes default null.
                        return default;
                    })
                    .NoNulls(),
                    r => GetUpdatedData(r, query))
                .ValueOrThrow("GetByIsin");

            return data.SelectMany(v => v);
        }

        /// <summary>
        /// long.Parse here relies on the caller having passed only codes that already passed
        /// long.TryParse.
        /// </summary>
        private static async Task<IEnumerable<TResponse>> GetByIdIss<TRequest, TResponse>(IEnumerable<TypedId> idIss, Func<TypedId, string, long?, string, TRequest> createRequest,
            Func<TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> query)
            where TRequest : ICodeError
            where TResponse : IRequestedCode, new()
        {
            if (!idIss.Any())
                return Enumerable.Empty<TResponse>();

            var idissData = await AllPagesFetcher.FetchAsync(
                    idIss.Select(code => createRequest(code, null, long.Parse(code.Id), null)),
                    r => GetUpdatedData(r, query))
                .ValueOrThrow("GetByIdIss");

            return idissData.SelectMany(v => v);
        }

        /// <summary>
        /// Runs one request and guarantees at least one response for it, marked with the requested
        /// code and type.
        /// </summary>
        private static async Task<IQueryResult<IEnumerable<TResponse>>> GetUpdatedData<TRequest, TResponse>(TRequest r, Func<TRequest, Task<IQueryResult<IEnumerable<TResponse>>>> query)
            where TRequest : ICodeError
            where TResponse : IRequestedCode, new()
        {
            // A request that already carries an error is never queried. It yields a single IsEmpty
            // response that holds the error text.
            if (r.Error.Is())
            {
                var empty = new TResponse[1]
                {
                    new TResponse
                    {
                        RequestedCode = r.Code.Id,
                        RequestedType = r.Code.Type,
                        RequestedCodeError = r.Error,
                        IsEmpty = true
                    }
                };
                return empty.FromResult();
            }

            // An empty query result is replaced by one IsEmpty placeholder, so a code with no data
            // still appears in the output.
            var data = await query(r).ValueOrThrow();
            if (data.HasNothing())
                data = new TResponse[1] { new TResponse { IsEmpty = true } };

            return data
                .ForEach(v =>
                {
                    // Every response is stamped with the code and type it was requested under,
                    // even if the service reports it under a different identifier.
                    v.RequestedCode = r.Code.Id;
                    v.RequestedType = r.Code.Type;
                })
                .FromResult();
        }
    }

}
