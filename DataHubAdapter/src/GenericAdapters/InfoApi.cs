/*
 * Wraps the "Info" controller of a data hub API. Each public method builds or adjusts a request
 * and posts it to a named endpoint through the inherited Client, using DefaultToken unless a
 * caller supplies a token. Some results go through the base-class AddToCache or AddAllToCache
 * helpers, some are read page by page with AllPagesFetcher, and long id lists are split into
 * batches before posting. Several methods reshape what comes back: they upcast rows to a common
 * classification type, filter listings by issuer id, or pass results through WithoutObsoleteRole.
 * A static dictionary shared by all instances keeps organizer rows per fintool id, so later
 * lookups only request ids that have no cached rows.
 */
using RennoTra.SystemEx;
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Dictionary;
using Efir.DataHub.Models.Models.Info;
using Efir.DataHub.Models.Requests.V2.Dictionary;
using Efir.DataHub.Models.Requests.V2.Info;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Models;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DataHubAdapter.GenericAdapters
{
    public class InfoApi : BaseAdapter, IInfoApi
    {
        /// <summary>
        /// Overrides the base-class controller name; the methods below pass only endpoint names
        /// such as "Classification" to Client and the cache helpers.
        /// </summary>
        internal override string Controller => "Info";

        /// <summary>
        /// All three dependencies go straight to BaseAdapter; this class keeps no instance state of
        /// its own.
        /// </summary>
        public InfoApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        { }

        /// <summary>
        /// Client.Post is handed to AddToCache as a method group rather than being called here,
        /// together with the cache name and the request.
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<ClassificationFields>>> ClassificationAsync(ClassificationRequest request)
            => AddToCache("Classification", DefaultToken, request, Client.Post<IEnumerable<ClassificationFields>>);

        #region ClassificationCodes

        /// <summary>
        /// The usage value is wrapped in a new ClassificationCodesRequest, so both the cache helper
        /// and the post receive a request object.
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<ClassificationCodesResponse>> ClassificationCodesAsync(ClassificationCodesUsage usage)
            => AddToCache("ClassificationCodes", DefaultToken, new ClassificationCodesRequest { usage = usage }, Client.Post<ClassificationCodesResponse>);

        #endregion ClassificationCodes

        #region EmissionDocs

        /// <summary>
        /// Posted directly with no cache helper, so each call goes to the server.
        /// </summary>
        public Task<IQueryResult<EmissionDocsResponseEx>> EmissionDocsAsync(EmissionDocsRequest request)
            => Client.Post<EmissionDocsResponseEx>("EmissionDocs", DefaultToken, request);

        #endregion EmissionDocs

        #region EmitentClassification

        /// <summary>
        /// Кэширование EmitentClassificationAsync не производится
        /// </summary>
        /// <param name="request">
        /// Кэширование EmitentClassificationAsync не производится
        /// </param>
        /// <returns>
        /// Кэширование  не производится
        /// </returns>
        public async Task<IQueryResult<IEnumerable<CommonClassificationFields>>> EmitentClassificationAsync(CommonClassificationRequest request)
        {
            // When idCodes has entries, this replaces any filter the caller set and changes the
            // caller's request object; if ToCommaDelimitedText gives "5,7", the filter becomes
            // "id_code in (5,7)".
            if (request.idCodes.HasAny())
                request.filter = $"id_code in ({request.idCodes.ToCommaDelimitedText()})";

            IQueryResult<IEnumerable<EmitentClassFields>> emitentClassificationResponse = await Client.Post<IEnumerable<EmitentClassFields>>("EmitentClassification", DefaultToken, request);
            // On success the rows are upcast lazily with Cast and the source result is passed
            // along; on failure the source error is carried into a result of the new element type.
            return emitentClassificationResponse.Success ? QueryResult.FromResult(emitentClassificationResponse.Value.Cast<CommonClassificationFields>(), emitentClassificationResponse) : QueryResult.FromException<IEnumerable<CommonClassificationFields>>(emitentClassificationResponse);
        }

        #endregion EmitentClassification

        #region FintoolClassification

        /// <summary>
        /// Кэширование FintoolClassificationAsync не производится
        /// </summary>
        /// <param name="request">
        /// Кэширование FintoolClassificationAsync не производится
        /// </param>
        /// <returns>
        /// Кэширование  не производится
        /// </returns>
        public async Task<IQueryResult<IEnumerable<CommonClassificationFields>>> FintoolClassificationAsync(CommonClassificationRequest request)
        {
            if (request.idCodes.HasAny())
                request.filter = $"id_code in ({request.idCodes.ToCommaDelimitedText()})";

            IQueryResult<IEnumerable<FintoolClassFields>> fintoolClassificationResponse = await Client.Post<IEnumerable<FintoolClassFields>>("FintoolClassification", DefaultToken, request);
            // Same conversion as EmitentClassificationAsync: FintoolClassFields rows are exposed
            // as CommonClassificationFields, and failures pass through.
            return fintoolClassificationResponse.Success ? QueryResult.FromResult(fintoolClassificationResponse.Value.Cast<CommonClassificationFields>(), fintoolClassificationResponse) : QueryResult.FromException<IEnumerable<CommonClassificationFields>>(fintoolClassificationResponse);
        }

        #endregion FintoolClassification

        #region EnumValues

        [Cacheable]
        public Task<IQueryResult<IEnumerable<EnumValuesFields>>> EnumValuesAsync(EnumValuesRequest request)
            => AddToCache("EnumValues", DefaultToken, request, Client.Post<IEnumerable<EnumValuesFields>>);

        #endregion EnumValues

        #region Enums

        /// <summary>
        /// count is set to int.MaxValue so that one request asks for every row, and the result is
        /// stored with AddAllToCache under "Enums".
        /// </summary>
        public Task<IQueryResult<IEnumerable<EnumsFields>>> EnumsAsync()
            => AddAllToCache("Enums", DefaultToken, new EnumsRequest { count = int.MaxValue }, Client.Post<IEnumerable<EnumsFields>>);

        #endregion Enums

        #region ExchangeTree

        public Task<IQueryResult<IEnumerable<ExchangeTreeFields>>> ExchangeTreeAsync()
           => FetchExchangeTreeAsync(new ExchangeTreeRequest());

        /// <summary>
        /// Unlike the other AddAllToCache calls, this one also passes the name of the public method
        /// ExchangeTreeAsync as an extra argument.
        /// </summary>
        private Task<IQueryResult<IEnumerable<ExchangeTreeFields>>> FetchExchangeTreeAsync(ExchangeTreeRequest request)
            => AddAllToCache("ExchangeTree", DefaultToken, request, Client.Post<IEnumerable<ExchangeTreeFields>>, nameof(ExchangeTreeAsync));

        #endregion ExchangeTree

        #region Fields

        /// <summary>
        /// The attribute names requestId, parameters and count to be left out of the cache key for
        /// this method.
        /// </summary>
        [Cacheable]
        [CacheExcludeFromKey("requestId", "parameters", "count")]
        public Task<IQueryResult<IEnumerable<FieldsFieldsEx>>> FieldsAsync(FieldsRequest request)
            => AddToCache("Fields", DefaultToken, request, Client.Post<IEnumerable<FieldsFieldsEx>>);

        #endregion Fields

        #region FintoolConvertation

        /// <summary>
        /// Кэширование FintoolConvertationAsync не производится
        /// </summary>
        /// <param name="request">
        /// Кэширование FintoolConvertationAsync не производится
        /// </param>
        /// <returns>
        /// Кэширование  не производится
        /// </returns>
        public async Task<IQueryResult<IEnumerable<FintoolConvertationFields>>> FintoolConvertationAsync(FintoolConvertationRequest request)
            => await AllPagesFetcher.FetchAllPages(request, async page => await Client.Post<IEnumerable<FintoolConvertationFields>>("FintoolConvertation", DefaultToken, page));

        #endregion FintoolConvertation

        #region FintoolListing

        [Cacheable]
        public async Task<IQueryResult<IEnumerable<FintoolListingFieldsEx>>> FintoolListingAsync(FintoolListingRequestEx request)
        {
            // The post happens on every call, before AddToCache is reached.
            IQueryResult<IEnumerable<FintoolListingFieldsEx>> result = await Client.Post<IEnumerable<FintoolListingFieldsEx>>("FintoolListing", DefaultToken, request);

            // A failed result passes through unfiltered. If IdIss is null, every row is kept; if
            // it is 10, only rows with id_iss 10 remain. Where is lazy, so the filter runs when
            // the rows are enumerated.
            IQueryResult<IEnumerable<FintoolListingFieldsEx>> filteredResult = result.Fail
                ? result
                : QueryResult.FromResult(result.Value.Where(r => request.IdIss == null || r.id_iss == request.IdIss), result);

            // The delegate given to AddToCache ignores its arguments and returns the result that
            // was already fetched and filtered above.
            return await AddToCache("FintoolListing", DefaultToken, request, (k, cancellation, r) => Task.FromResult(filteredResult));
        }

        #endregion FintoolListing

        #region Instruments

        /// <summary>
        /// A caller-supplied token takes the place of DefaultToken; null falls back to it.
        /// </summary>
        public Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> InstrumentsAsync(TradingInstrumentsRequest request, CancellationToken? token = null)
            => Client.Post<IEnumerable<InstrumentsFieldsEx>>("Instruments", token ?? DefaultToken, request);

        /// <summary>
        /// Доступ к справочнику
        /// </summary>
        /// <param name="idIss">параметр id из метода FintoolListingAsync в небольшой дополнительной обработкой</param>
        public async Task<IQueryResult<IEnumerable<InstrumentsFieldsEx>>> InstrumentsAsyncByIdIss(IEnumerable<long?> idIss)
        {
            // Duplicates are removed first, then nulls, and the remaining ids are turned into
            // strings; a null idIss makes ids null through ?.
            var ids = idIss?.Distinct().NoNulls().Select(v => v.ToString());
            // When no ids remain, the method returns null instead of an IQueryResult, so callers
            // must check for null.
            if (!ids.HasAny())
                return null;

            // Ids are split into batches of 100, so 250 ids give three InstrumentsRequests, each
            // with an "id" in-filter. All pages of each batch are read, and FetchAsync combines
            // the batches before ValueOrFail.
            return await AllPagesFetcher.FetchAsync(ids.PrepareBatch(100, batch => new InstrumentsRequest { filter = batch.CreateInFilter("id", false) }), async request => await AllPagesFetcher.FetchAllPages(request, async page => await Client.Post<IEnumerable<InstrumentsFieldsEx>>("Instruments", DefaultToken, page))).ValueOrFail();
        }

        #endregion Instruments

        #region ListOrgRoles

        /// <summary>
        /// The type arguments are written out because a null request gives the compiler no type to
        /// infer from; the result then goes through WithoutObsoleteRole.
        /// </summary>
        public Task<IQueryResult<IEnumerable<ListOrgRolesFields>>> ListOrgRolesAsync()
            => AddAllToCache<object, IEnumerable<ListOrgRolesFields>>("ListOrgRoles", DefaultToken, null, Client.Post<IEnumerable<ListOrgRolesFields>>).WithoutObsoleteRole();

        #endregion ListOrgRoles

        #region MoneyFlow

        /// <summary>
        /// CouponForecasts is named by the attribute to be left out of the cache key.
        /// </summary>
        [Cacheable]
        [CacheExcludeFromKey(nameof(MoneyFlowRequestCacheable.CouponForecasts))]
        public Task<IQueryResult<MoneyFlowResponse>> MoneyFlowAsync(MoneyFlowRequestCacheable request)
            => AddToCache("MoneyFlow", DefaultToken, request, Client.Post<MoneyFlowResponse>);

        #endregion MoneyFlow

        #region Organizers

        /// <summary>
        /// TResponse must derive from OrganizersFields and have a parameterless constructor, so the
        /// same endpoint can be read into derived row types; all pages are read before
        /// WithoutObsoleteRole is applied.
        /// </summary>
        public Task<IQueryResult<IEnumerable<TResponse>>> OrganizersAsync<TResponse>(OrganizersRequest request)
            where TResponse : OrganizersFields, new()
            => AllPagesFetcher.FetchAllPages(request, async page => await Client.Post<IEnumerable<TResponse>>("Organizers", DefaultToken, page)).WithoutObsoleteRole();

        #endregion Organizers

        #region OrganizersByFininstId

        /// <summary>
        /// Fininst ids go 50 to a request, and each batch is posted once without paging, unlike
        /// InstrumentsAsyncByIdIss.
        /// </summary>
        public Task<IQueryResult<IEnumerable<OrganizersByFininstIdFieldsEx>>> OrganizersByFininstIdAsync(IEnumerable<long> fininstids)
            => AllPagesFetcher.FetchAsync(fininstids.PrepareBatch(50, batch => new OrganizersByFininstIdRequest { FininstIds = batch }), async request => await Client.Post<IEnumerable<OrganizersByFininstIdFieldsEx>>("OrganizersByFininstId", DefaultToken, request)).ValueOrFail().WithoutObsoleteRole();

        #endregion OrganizersByFininstId

        #region OrganizersByFintoolId

        /// <summary>
        /// Fintool ids go 50 to a request; OrganizersAsync below uses this method for ids with no
        /// cached rows.
        /// </summary>
        public Task<IQueryResult<IEnumerable<OrganizersByFintoolIdEx>>> OrganizersByFintoolIdAsync(IEnumerable<long> fintoolids)
            => AllPagesFetcher.FetchAsync(fintoolids.PrepareBatch(50, batch => new OrganizersByFintoolIdRequest { FintoolIds = batch }), async request => await Client.Post<IEnumerable<OrganizersByFintoolIdEx>>("OrganizersByFintoolId", DefaultToken, request)).ValueOrFail().WithoutObsoleteRole();

        #endregion OrganizersByFintoolId

        #region ProfParticipants

        /// <summary>
        /// pageSize is set to null explicitly before AllPagesFetcher reads the pages.
        /// </summary>
        public Task<IQueryResult<IEnumerable<ProfParticipantsFields>>> ProfParticipantsAsync()
            => AllPagesFetcher.FetchAllPages(new ProfParticipantsRequest { pageSize = null }, async page => await Client.Post<IEnumerable<ProfParticipantsFields>>("ProfParticipants", DefaultToken, page));

        #endregion ProfParticipants

        #region ResidualFaceValue

        [Cacheable]
        public Task<IQueryResult<ResidualFaceValueResponse>> ResidualFaceValueAsync(ResidualFaceValueRequest request)
            => AddToCache("ResidualFaceValue", DefaultToken, request, Client.Post<ResidualFaceValueResponse>);

        /// <summary>
        /// Each request goes through the cached ResidualFaceValueAsync, and only the Values of what
        /// FetchEachAsync returns are kept.
        /// </summary>
        public async Task<IEnumerable<ResidualFaceValueResponse>> GetResidualFaceValueAsync(IEnumerable<ResidualFaceValueRequest> requests, CancellationToken cancellationToken)
            => (await FetchEachAsync<ResidualFaceValueRequest, ResidualFaceValueResponse>(requests, ResidualFaceValueAsync, cancellationToken)).Values;

        #endregion ResidualFaceValue

        #region Securities

        public Task<IQueryResult<IEnumerable<SecuritiesFields>>> SecuritiesAsync()
                    => AllPagesFetcher.FetchAllPages(new SecuritiesRequest(), async page => await Client.Post<IEnumerable<SecuritiesFields>>("Securities", DefaultToken, page));

        #endregion Securities

        #region ShareDividend

        /// <summary>
        /// The cache name includes the Id when there is one: Id 42 gives "ShareDividend/42", and a
        /// null Id gives "ShareDividend".
        /// </summary>
        public Task<IQueryResult<IEnumerable<ShareDividendFields>>> ShareDividendAsync(ShareDividendRequestExt request)
            => AddToCache($"ShareDividend{(request.Id is null ? "" : $"/{request.Id}")}", DefaultToken, request, Client.Post<IEnumerable<ShareDividendFields>>);

        #endregion ShareDividend

        #region TypeTree

        /// <summary>
        /// default(TypeTreeRequest) is passed instead of a new instance; its explicit type lets
        /// AddAllToCache infer its type arguments.
        /// </summary>
        public Task<IQueryResult<IEnumerable<TypeTreeFields>>> TypeTreeAsync()
            => AddAllToCache("TypeTree", DefaultToken, default(TypeTreeRequest), Client.Post<IEnumerable<TypeTreeFields>>);

        #endregion TypeTree

        #region Calendar

        public async Task<IQueryResult<IEnumerable<TimeTableFields>>> CalendarAsync(CalendarRequest request)
        {
            // The endpoint returns a wrapper object, and only its TimeTableFields collection is
            // passed on when the call succeeds.
            IQueryResult<TimeTableResponse> response = await Client.Post<TimeTableResponse>("Calendar", DefaultToken, request);
            // On failure the source error is passed on, whatever its exception type.
            return response.Success ? new QueryResult<IEnumerable<TimeTableFields>>(response.Value.TimeTableFields) : QueryResult.FromException<IEnumerable<TimeTableFields>>(response);
        }

        #endregion Calendar

        #region Calendar V2

        /// <summary>
        /// FetchPagedBatchedRequest gets a getter and a setter for FintoolIds, so it can read the
        /// full id list and write each batch back into the request before posting each page.
        /// </summary>
        public Task<IQueryResult<IEnumerable<TimeTableV2FieldsEx>>> CalendarV2Async(CalendarV2Request request)
            => request.FetchPagedBatchedRequest((r) => r.FintoolIds, (r, batch) => r.FintoolIds = batch, async (page) => await Client.Post<IEnumerable<TimeTableV2FieldsEx>>("CalendarV2", DefaultToken, page));

        /// <summary>
        /// Null id or event-type lists stay null through ?.; updateDate becomes StartDate, and
        /// ValueOrThrow unwraps the result into bare rows.
        /// </summary>
        public async Task<IEnumerable<TimeTableV2FieldsEx>> TimeTableCacheAsync(IEnumerable<long> fintoolIds, IEnumerable<string> eventTypes, DateTime? updateDate)
            => (await CalendarV2Async(new CalendarV2Request
            {
                FintoolIds = fintoolIds?.ToArray(),
                EventTypes = eventTypes?.ToArray(),
                StartDate = updateDate
            })).ValueOrThrow();

        #endregion Calendar V2

        #region FintoolCLassificationHelper

        /// <summary>
        /// Static, so it is shared by every InfoApi instance for the life of the process; it maps
        /// fintool id to organizer rows, and the shown code only adds entries and never removes
        /// them.
        /// </summary>
        private static readonly ConcurrentDictionary<long, IEnumerable<OrganizersFields>> OrganizersCache = new();

        public static readonly int RUSSIA_ID = 262;
        public static readonly int MOEX_FININSTID = 6883;

        /// <summary>
        /// Метод кэширует результат выполнения
        /// </summary>
        public IEnumerable<OrganizersFields> OrganizersByFintoolIds(IEnumerable<long> fintoolIds, IEnumerable<long> roles)
        {
            // Blocks the calling thread until the fetch completes; Task.Run starts the async work
            // on a thread-pool thread instead of the caller's context, and errors come out of
            // .Result wrapped in an AggregateException.
            IEnumerable<OrganizersFields> organizers = Task.Run(async () => await OrganizersAsync(fintoolIds)).Result;
            if (organizers == null)
                return Enumerable.Empty<OrganizersFields>();

            // A null roles list means no role filter. With roles {3}, only rows whose id_org_role
            // is 3 are kept, and rows with a null role are dropped; ToList materializes the rows
            // before returning.
            List<long> roleIds = roles?.ToList();
            return (roleIds == null ? organizers : organizers.Where(r => r.id_org_role.HasValue && roleIds.Contains(r.id_org_role.Value))).ToList();
        }

        private async Task<IEnumerable<OrganizersFields>> OrganizersAsync(IEnumerable<long> fintoolIds)
        {
            List<long> ids = fintoolIds.Distinct().ToList();
            // Collects and flattens the cached rows for every requested id that has a cache entry.
            List<OrganizersFields> cached = ids.Select(id => OrganizersCache.TryGetValue(id, out var r) ? r : null).Where(id => id is not null).SelectMany(id => id).ToList();
            // An id counts as cached only if some cached row has that fintoolid, so an id cached
            // with an empty list is requested again.
            IEnumerable<long> remaining = ids.Except(cached.Where(c => c.fintoolid.HasValue).Select(c => c.fintoolid.Value));

            var fetchResult = await OrganizersByFintoolIdAsync(remaining);

            // A failed fetch also throws away the rows already found in the cache and returns an
            // empty sequence.
            if (fetchResult.Fail)
                return Enumerable.Empty<OrganizersFields>();

            // Rows are grouped by fintoolid, with a null id stored under key 0; ids that returned
            // no rows get no entry and are fetched again next time.
            foreach (var group in fetchResult.Value.GroupBy(g => g.fintoolid ?? 0, (fintoolid, rows) => new KeyValuePair<long, IEnumerable<OrganizersFields>>(fintoolid, rows)))
                OrganizersCache.TryAdd(group.Key, group.Value); // TryAdd so we don't overwrite a result of a concurrent fetch of the same fintoolid

            // Freshly fetched rows come first, followed by the cached rows.
            return fetchResult.Value.Concat(cached);
        }

        #endregion FintoolCLassificationHelper

        #region Holidays

        [Cacheable]
        public Task<IQueryResult<IEnumerable<HolidaysFields>>> HolidaysAsync(HolidaysRequest request)
            => AddToCache("Holidays", DefaultToken, request, Client.Post<IEnumerable<HolidaysFields>>);

        #endregion Holidays

        #region CountryClassification

        [Cacheable]
        public Task<IQueryResult<IEnumerable<CountryClassificationFields>>> CountryClassificationAsync(CountryClassificationRequest request)
            => AddToCache("CountryClassification", DefaultToken, request, Client.Post<IEnumerable<CountryClassificationFields>>);

        #endregion CountryClassification

        #region EmitentCategoryValue

        /// <summary>
        /// The category filter is built by CreateInFilter even when categoryTypeIds keeps its
        /// default of null, and only emitents with a category are requested; all pages are read.
        /// </summary>
        public Task<IQueryResult<IEnumerable<EmitentCategoryValueFields>>> EmitentCategoryValueAsync(IEnumerable<long> fininstIds, IEnumerable<int> categoryTypeIds = null) => AllPagesFetcher.FetchAllPages(new EmitentCategoryValueRequest
        {
            FininstIds = fininstIds,
            FilterOnlySpecifiedCategory = categoryTypeIds.CreateInFilter("id_type_category", false),
            OnlyEmitentsWithCategory = true,
        }, async page => await Client.Post<IEnumerable<EmitentCategoryValueFields>>("emitent-category-value", DefaultToken, page));

        #endregion EmitentCategoryValue

        #region FintoolCategoryValue

        /// <summary>
        /// Same as EmitentCategoryValueAsync, but keyed by fintool ids and posted to the
        /// "fintool-category-value" endpoint.
        /// </summary>
        public Task<IQueryResult<IEnumerable<FintoolCategoryValueFields>>> FintoolCategoryValueAsync(IEnumerable<long> fintoolIds, IEnumerable<int> categoryTypeIds = null) => AllPagesFetcher.FetchAllPages(new FintoolCategoryValueRequest
        {
            FintoolIds = fintoolIds,
            FilterOnlySpecifiedCategory = categoryTypeIds.CreateInFilter("id_type_category", false),
            OnlyFintoolsWithCategory = true,
        }, async page => await Client.Post<IEnumerable<FintoolCategoryValueFields>>("fintool-category-value", DefaultToken, page));

        #endregion FintoolCategoryValue

        #region DeletedSecurities

        public Task<IQueryResult<IEnumerable<DeletedSecuritiesFields>>> DeletedSecuritiesAsync(DateTime deleteDate)
        {
            // The filter string is built by concatenation and asks for rows whose delete_date is
            // on or after the given date, formatted by ToSqlDateTime; no paging or caching is
            // applied.
            var request = new DeletedSecuritiesRequest { filter = "delete_date >= " + deleteDate.ToSqlDateTime() };
            return Client.Post<IEnumerable<DeletedSecuritiesFields>>("DeletedSecurities", DefaultToken, request);
        }

        #endregion DeletedSecurities

        #region BaseFuturesList

        /// <summary>
        /// All pages are read using a default BaseFuturesListRequest.
        /// </summary>
        public Task<IQueryResult<IEnumerable<BaseFuturesListFieldsEx>>> BaseFuturesListAsync()
            => AllPagesFetcher.FetchAllPages(new BaseFuturesListRequest(), async page => await Client.Post<IEnumerable<BaseFuturesListFieldsEx>>("BaseFuturesList", DefaultToken, page));

        #endregion BaseFuturesList
    }
}
