/*
 * Wraps a remote bond data service behind IBondApi. Each method builds a request object and posts
 * it through Client with DefaultToken to a named route, getting back an IQueryResult. Single
 * lookups go through the base class AddToCache or AddAllToCache helpers. List endpoints use
 * AllPagesFetcher.FetchAllPages for paged routes, or AllPagesFetcher.FetchAsync to run one call
 * per batched request, with ValueOrFail applied to the combined result. A few methods post-process
 * results by stamping a fintool id onto cloned items, and CalculateBondExAsync fills a field in
 * its caller's request before sending it.
 */
using Efir.DataHub.Models.Models.Bond;
using RennoTra.Caches;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Requests.V2.Bond;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using Efir.DataHub.Models.Requests.V2;
using DataHubAdapter;
using System.Globalization;

namespace DataHubAdapter.GenericAdapters
{
    public class BondApi : BaseAdapter, IBondApi
    {
        /// <summary>
        /// Supplies BaseAdapter with this adapter's controller name.
        /// </summary>
        internal override string Controller => "Bond";
        /// <summary>
        /// Fixed-point with six decimals; combined with the invariant culture it always uses a dot
        /// separator, so 7.5 becomes "7.500000" whatever the thread culture.
        /// </summary>
        private const string SixDecimalsFormat = "F6";

        /// <summary>
        /// All dependencies go straight to BaseAdapter; this class keeps no fields of its own.
        /// </summary>
        public BondApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
        {

        }

        public Task<IQueryResult<IEnumerable<AuctionDataFieldsEx>>> AuctionDataAsync(DateTime beginDate, DateTime? endDate)
        {
            // The begin and end dates are turned into a filter by GetAuctionPeriodFilter; endDate
            // may be null and is passed on as such.
            return AllPagesFetcher
               .FetchAllPages(
                   new AuctionDataRequest { filter = (beginDate, endDate).GetAuctionPeriodFilter() },
                   page => Client.Post<IEnumerable<AuctionDataFieldsEx>>("AuctionData", DefaultToken, page));
        }

        [Cacheable]
        [CacheRequestAll(nameof(CalculateBondExRequest.fields))]
        public Task<IQueryResult<IEnumerable<TResponse>>> CalculateBondExAsync<TResponse>(CalculateBondExRequestExt request) where TResponse : CalculateBondExFields, new()
        {
            // if no coupon forecast is specified, derive it from the new rate
            if (string.IsNullOrEmpty(request.couponForecast))
                request.couponForecast = request.RateNew.HasValue
                                            ? request.RateNew.Value.ToString(SixDecimalsFormat, CultureInfo.InvariantCulture)
                                            : "-1";

            // The couponForecast fill-in above writes into the caller's request object, so
            // AddToCache and the caller both see the filled value.
            return AddToCache<CalculateBondExRequestExt, TResponse>(
                "CalculateBondEx", DefaultToken, request, Client.Post<IEnumerable<TResponse>>);
        }

        public Task<IQueryResult<IEnumerable<TResponse>>> CalculateBondMultiAsync<TResponse>(
            CalculateBondMultiRequest request) where TResponse : CalculateBondMultiResponse, new()
        {
            return AddToCache<CalculateBondMultiRequest, TResponse>(
                "CalculateBondMulti", DefaultToken, request, Client.Post<IEnumerable<TResponse>>);
        }

        [Cacheable]
        public Task<IQueryResult<TResponse>> DateOptionsAsync<TRequest, TResponse>(TRequest request)
            where TRequest : DateOptionsRequest, new()
            where TResponse : DateOptionsResponse, new()
        {
            // Posts to the DateOptions route and returns a single TResponse rather than a
            // sequence.
            return AddToCache<TRequest, TResponse>("DateOptions", DefaultToken, request, Client.Post<TResponse>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<DateOptionsFieldsFields>>> DateOptionsFieldsAsync()
        {
            // Uses AddAllToCache with an empty request, since this call takes no arguments.
            return AddAllToCache<DateOptionsFieldsRequest, IEnumerable<DateOptionsFieldsFields>>(
                "DateOptionsFields",
                DefaultToken,
                new DateOptionsFieldsRequest(),
                Client.Post<IEnumerable<DateOptionsFieldsFields>>);
        }

        [Cacheable]
        public async Task<IQueryResult<IEnumerable<DateParamsTableFieldsEx>>> DateOptionsTableAsync(DateOptionsTableRequestEx request)
        {
            var result = await AddToCache<DateOptionsTableRequestEx, DateParamsTableFieldsEx>(
                "DateOptionsTable", DefaultToken, request, Client.Post<IEnumerable<DateParamsTableFieldsEx>>);

            // On failure the result is returned as is, so no FintoolId stamping happens.
            if (result.Fail)
                return result;

            // Select is deferred, so clones are created each time the returned sequence is
            // enumerated. Only the clone gets FintoolId set; a null request FintoolId becomes 0.
            return QueryResult.FromResult(
                result.Value.Select(v =>
                {
                    var clone = v.CreateShallowClone();
                    clone.FintoolId = request.FintoolId ?? 0;

                    return clone;
                }), result);
        }

        public Task<IQueryResult<IEnumerable<DefaultsTableFieldsEx>>> DefaultsTableAsync(
            IEnumerable<string> ids = null,
            DateTime? startDate = default,
            DateTime? endDate = default)
        {
            // With ids given they are split by Prepare100Batch into one request per batch; with
            // null or empty ids a single request carries only the date range. Each request asks
            // for pages of 500 rows.
            IEnumerable<DefaultsTableRequest> requests = ids.HasAny()
                ? ids.Prepare100Batch(r => new DefaultsTableRequest
                {
                    ids = r,
                    startDate = startDate,
                    endDate = endDate,
                    pageSize = 500
                })
                : new[]
                {
                    new DefaultsTableRequest
                    {
                        startDate = startDate,
                        endDate = endDate,
                        pageSize = 500
                    }
                };

            // Each batched request is paged separately through FetchAllPages, and FetchAsync
            // merges the per-request results.
            return AllPagesFetcher.FetchAsync(requests, r =>
                AllPagesFetcher.FetchAllPages(r, page => Client.Post<IEnumerable<DefaultsTableFieldsEx>>(
                    "DefaultsTable", DefaultToken, page)))
                .ValueOrFail();
        }

        public Task<IQueryResult<IEnumerable<EmissionDocsFields>>> EmissionDocsAsync(string filter)
        {
            return AddToCache<EmissionDocsRequest, EmissionDocsFields>(
                "EmissionDocs", DefaultToken, new EmissionDocsRequest { filter = filter }, Client.Post<IEnumerable<EmissionDocsFields>>);
        }

        public Task<IQueryResult<IEnumerable<ProgramsFields>>> ProgramsAsync(string filter = null)
        {
            return AllPagesFetcher
              .FetchAllPages(
                  new ProgramsRequest { filter = filter },
                  page => Client.Post<IEnumerable<ProgramsFields>>("Programs", DefaultToken, page));
        }

        [Cacheable]
        public async Task<IQueryResult<IEnumerable<CovenantsInfoFieldsEx>>> CovenantInfoAsync(CovenantRequest request)
        {
            // The fintool id is embedded in the route string itself, and the request argument
            // passed to AddToCache is null.
            var result = await AddToCache<
                CovenantRequest, CovenantsInfoFieldsEx>($"{request.fintoolId}/CovenantInfo", DefaultToken, null, Client.Post<IEnumerable<CovenantsInfoFieldsEx>>);

            if (result.Fail)
                return result;

            return QueryResult.FromResult(
                result.Value.Select(v =>
                {
                    var clone = v.CreateShallowClone();
                    // Stamps the requested id onto each clone so merged results from
                    // CovenantsInfoAsync can be told apart by fintool.
                    clone.FintoolId = request.fintoolId;

                    return clone;
                }), result);
        }

        /// <summary>
        /// Runs CovenantInfoAsync once per request, so each id gets its own route and result.
        /// </summary>
        public Task<IQueryResult<IEnumerable<CovenantsInfoFieldsEx>>> CovenantsInfoAsync(IEnumerable<CovenantRequest> requests)
            => AllPagesFetcher.FetchAsync(requests, CovenantInfoAsync).ValueOrFail();

        /// <summary>
        /// Builds placeholder items for ids that were not found, using the enum description of each
        /// FindResult as the message. ToList materialises them at once, and no remote call is made.
        /// </summary>
        public Task<IEnumerable<DateParamsTableFieldsEx>> DateOptionsTableEmptyAsync(IEnumerable<KeyValuePair<TypedId, FindResult>> notFound)
            => Task.FromResult<IEnumerable<DateParamsTableFieldsEx>>(notFound
                .Select(v => v.Key.NewBlancRequestedItem<DateParamsTableFieldsEx>(v.Value.GetEnumDescription(), true))
                .ToList());

        [Cacheable]
        public Task<IQueryResult<IEnumerable<GCurveOFZResponseEx>>> GCurveOfzAsync(IEnumerable<DateTime> dates)
        {
            // One request per date; each call returns a single curve response, and FetchAsync
            // gathers them into one sequence.
            return AllPagesFetcher
                .FetchAsync(dates.Select(d => new GCurveOFZRequest { Date = d }), r => AddToCache<
                GCurveOFZRequest, GCurveOFZResponseEx>("g-curve-ofz", DefaultToken, r, Client.Post<GCurveOFZResponseEx>))
                .ValueOrFail();
        }

        public Task<IQueryResult<IEnumerable<FloaterDataFields>>> FloaterDataAsync(
            IEnumerable<long> fintoolIds, DateTime? date, bool showFuturePeriods)
        {
            // Ids are split with items set to 100. Every batch shares the same date and
            // showFuturePeriods flag.
            return AllPagesFetcher
               .FetchAsync(fintoolIds.PrepareBatch(items: 100,
                 batch => new FloaterDataRequest
                 {
                     FintoolIds = batch,
                     Date = date,
                     ShowFuturePeriods = showFuturePeriods
                 }), batch => AddToCache<
                     FloaterDataRequest, FloaterDataFields>("FloaterData", DefaultToken, batch,
                     Client.Post<IEnumerable<FloaterDataFields>>))
               .ValueOrFail();
        }

        public async Task<IQueryResult<IEnumerable<CashFlowCalendarFieldsEx>>> CashFlowCalendarAsync(IEnumerable<long> fintoolIds = default,
            IEnumerable<string> codes = default, DateTime? cashFlowDate = default, string[] eventTypes = default,
            bool isShowDefault = true, bool zeroPaymentAfterDefault = true)
        {
            // At least one of the two id lists must be non-empty; the message says neither
            // fintoolIds nor codes was given.
            if (fintoolIds.HasNothing() && codes.HasNothing())
                throw new ArgumentException("Не указан аргумент fintoolIds или codes");

            // When both are supplied, fintoolIds wins and codes is ignored. Each batch is then
            // paged separately through FetchAllPages.
            return (await AllPagesFetcher
               .FetchAsync(fintoolIds.HasAny()
                        ? fintoolIds.PrepareBatch(items: 100,
                            batch => GetCashFlowCalendarRequest(ids: batch))
                        : codes.PrepareBatch(items: 100,
                            batch => GetCashFlowCalendarRequest(requestCodes: batch)
                        ), req => AllPagesFetcher.FetchAllPages(req, page =>
                                        Client.Post<IEnumerable<CashFlowCalendarFieldsEx>>("CashFlowCalendar", DefaultToken, page))))
                        .ValueOrFail();

            // The local function captures the outer method's parameters, so every batch carries
            // the same date, event types and flags and differs only in its ids or codes.
            CashFlowCalendarRequest GetCashFlowCalendarRequest(IEnumerable<long> ids = default, IEnumerable<string> requestCodes = default)
            {
                // Event types are upper-cased before sending; a null array stays null.
                return new CashFlowCalendarRequest
                {
                    Codes = requestCodes,
                    FintoolIds = ids,
                    CashFlowDate = cashFlowDate,
                    EventTypes = eventTypes?.Select(v => v.ToUpper()),
                    IsShowDefault = isShowDefault,
                    ZeroPaymentAfterDefault = zeroPaymentAfterDefault
                };
            }
        }

        public Task<IQueryResult<IEnumerable<OfferorsGuarantsFieldsEx>>> OfferorsGuarantsAsync(IEnumerable<long> fintoolIds,
            DateTime? date = default)
        {
            // Batches of 100 ids, each fetched page by page with a page size of 100.
            return AllPagesFetcher
                .FetchAsync(fintoolIds.PrepareBatch(100,
                    batch => new OfferorGuarantsRequest
                    {
                        FintoolIds = batch,
                        Date = date,
                        pageSize = 100
                    }), req =>
                    AllPagesFetcher.FetchAllPages(req, page => Client.Post<IEnumerable<OfferorsGuarantsFieldsEx>>("OfferorsGuarants", DefaultToken, page)))
                .ValueOrFail();
        }

        public async Task<IQueryResult<IEnumerable<CovenantsFields>>> CovenantsAsync(
            IEnumerable<long> fintoolIds, string filter = null)
        {
            // Same batching and paging pattern as OfferorsGuarantsAsync, with the optional filter
            // copied into every batch.
            return (await AllPagesFetcher
                .FetchAsync(fintoolIds.PrepareBatch(100,
                    ids => new CovenantsRequest
                    {
                        FintoolIds = ids,
                        Filter = filter,
                        pageSize = 100
                    }), req =>
                        AllPagesFetcher.FetchAllPages(
                            req, page => Client.Post<IEnumerable<CovenantsFields>>("Covenants", DefaultToken, page))))
                .ValueOrFail();
        }

        public Task<IQueryResult<IEnumerable<OffersFieldsEx>>> OffersAsync(IEnumerable<long> fintoolIds,
            string filter = null)
        {
            // The id list goes into the filter text rather than a field. For example, filter "x"
            // with ids 1 and 2 gives "x and id_fintool in (1,2)", and a null filter leaves just
            // the id clause. With no ids, a single request carries the filter alone.
            IEnumerable<OffersRequest> requests = fintoolIds.HasAny()
                   ? fintoolIds.PrepareBatch(items: 100, batch =>
                         new OffersRequest
                         {
                             filter = new[] { filter, $"id_fintool in ({batch.Select(c => c.ToString()).Join(",")})" }.NoNulls().Join(" and ")
                         })
                   : new[] { new OffersRequest { filter = filter } };

            return AllPagesFetcher.FetchAsync(requests, req => AllPagesFetcher
             .FetchAllPages(req, page => Client.Post<IEnumerable<OffersFieldsEx>>("offers", DefaultToken, page))).ValueOrFail();
        }

        public Task<IQueryResult<IEnumerable<SearchAnalogResponse>>> SearchAnalogsAsync(
             SearchAnalogRequest request)
        {
            // Each batch is a shallow clone of the incoming request with only FintoolIds replaced,
            // so all other search settings carry over. Each clone returns one response, and
            // FetchAsync collects the responses.
            return AllPagesFetcher
              .FetchAsync(request.FintoolIds.Prepare100Batch(batch => request.CreateShallowClone(r => r.FintoolIds = batch)),
             req => Client.Post<SearchAnalogResponse>("search-analogs", DefaultToken, req))
              .ValueOrFail();
        }
    }
}
