/*
 * Exposes the data hub's Risk endpoints as typed async calls, and nearly every call posts its
 * request through the inherited Client with DefaultToken. Many single-request methods go through
 * AddToCache, passing the endpoint name (often the method name without "Async"), the request and a
 * Client.Post delegate as the fetcher. A few of them shallow-clone the returned value and copy
 * identifiers from the request onto it, so the caller can match answers to questions. Multi-id
 * methods split ids with PrepareBatch and merge the per-batch results with
 * AllPagesFetcher.FetchAsync, and some of them also page within a batch. The Get… wrappers fan a
 * list of requests out to the cached single-request methods through FetchEachAsync or FetchAsync.
 */
using System.Net.Http;
using System;
using System.Threading;
using System.Threading.Tasks;
using DataHubAdapter;
using RennoTra.Models;
using Efir.DataHub.Models.Requests.V2.Risk;
using Efir.DataHub.Models.Models.Risk;
using System.Collections.Generic;
using System.Linq;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// Adapter for the Risk controller; it holds no fields of its own and relies on the client,
    /// cache and token inherited from BaseAdapter.
    /// </summary>
    public class RiskApi : BaseAdapter, IRiskApi
    {
        /// <summary>
        /// Controller name handed to the base class; the endpoint strings below ("OptionValues",
        /// "capital-adequacy-finalized" and others) are passed in addition to it.
        /// </summary>
        internal override string Controller => "Risk";

        /// <summary>
        /// Only forwards the adapter, cache and cancellation source to the base constructor.
        /// </summary>
        public RiskApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) : base(adapter, cache, cancellation)
        {
        }

        [Cacheable]
        public async Task<IQueryResult<OptionValuesFieldsEx>> OptionValuesAsync(OptionValuesRequestEx request)
        {
            // The endpoint answers with a list, so Client.Post is asked for
            // IEnumerable<OptionValuesFieldsEx> while the element type is given to AddToCache; the
            // endpoint name works out to "OptionValues".
            var res = await AddToCache<OptionValuesRequestEx, OptionValuesFieldsEx>(nameof(OptionValuesAsync).Replace("Async", ""), DefaultToken, request, Client.Post<IEnumerable<OptionValuesFieldsEx>>);
            // Unlike PfiParamsAsync and FairValueAsync, a failure here is raised as the stored
            // exception rather than returned as a failed result.
            if (res.Fail)
                throw res.Exception;

            // Only the first row is kept, and an empty list gives null. The row is cloned before
            // Id and IdIss are set, so the object that came back through AddToCache is left
            // unchanged.
            var v = res.Value.FirstOrDefault()?.CreateShallowClone();
            if (v != null)
            {
                v.Id = request.id;
                v.IdIss = request.IdIss;
            }
            // FromResult pairs the possibly null clone with the original result res.
            return QueryResult.FromResult(v, res);
        }

        [Cacheable]
        public async Task<IQueryResult<PfiParamsResponseEx>> PfiParamsAsync(PfiParamsRequestEx request)
        {
            var res = await AddToCache<PfiParamsRequestEx, PfiParamsResponseEx>(nameof(PfiParamsAsync).Replace("Async", ""), DefaultToken, request, Client.Post<PfiParamsResponseEx>);
            // The failed result already has the return type, so it is passed back as is.
            if (res.Fail) return res;

            // Value may be null; the clone is stamped with the request's FintoolId so batched
            // callers can tell responses apart.
            var v = res.Value?.CreateShallowClone();
            if (v != null)
                v.FintoolId = request.FintoolId;

            return QueryResult.FromResult(v, res);
        }

        /// <summary>
        /// The response type is chosen by the caller and must derive from VarDataResponse; the
        /// endpoint name is "VarData".
        /// </summary>
        [Cacheable]
        [CacheRequestAll("fields")]
        public Task<IQueryResult<TResponse>> VarDataAsync<TResponse>(VarDataRequest request) where TResponse : VarDataResponse, new() => AddToCache<VarDataRequest, TResponse>(nameof(VarDataAsync).Replace("Async", ""), DefaultToken, request, Client.Post<TResponse>);

        [Cacheable]
        public Task<IQueryResult<VarMatrixResponse>> VarMatrixAsync(VarMatrixRequest request) => AddToCache<VarMatrixRequest, VarMatrixResponse>(nameof(VarMatrixAsync).Replace("Async", ""), DefaultToken, request, Client.Post<VarMatrixResponse>);

        /// <summary>
        /// A literal name is needed here: deriving it from the method name would give
        /// "LiquidityAdjustment2", but the endpoint is "2/LiquidityAdjustment".
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<TResponse>> LiquidityAdjustment2Async<TRequest, TResponse>(TRequest request)
            where TRequest : LiquidityAdjustment2Request, new()
            where TResponse : LiquidityAdjustmentResponse, new() => AddToCache<TRequest, TResponse>("2/LiquidityAdjustment", DefaultToken, request, Client.Post<TResponse>);

        /// <summary>
        /// Caller picks both request and row types; the server returns a list of rows posted to
        /// "LiquidityParams".
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<TResponse>>> LiquidityParamsAsync<TRequest, TResponse>(TRequest request)
            where TRequest : LiquidityParamsRequest, new()
            where TResponse : LiquidityParamsFields, new() => AddToCache<TRequest, TResponse>(nameof(LiquidityParamsAsync).Replace("Async", ""), DefaultToken, request, Client.Post<IEnumerable<TResponse>>);

        /// <summary>
        /// With exactly one id the request takes the cached single path. Any other count, including
        /// zero, goes to the batched path, which bypasses the cache.
        /// </summary>
        public Task<IQueryResult<IEnumerable<LiquidityRatingFields>>> LiquidityRatingAsync(IEnumerable<long> fintoolIds, System.DateTime date)
        {
            // если одна бумага - можно через кэш
            if (fintoolIds.Count() == 1) return LiquidityRatingSingleAsync(new LiquidityRatingRequestEx { fintoolId = fintoolIds.First(), date = date });
            // Ids are turned into their decimal string form because the batched request carries
            // them as strings.
            return LiquidityRatingByDateAsync(fintoolIds.Select(id => id.ToString()), date);
        }

        /// <summary>
        /// Shares the "LiquidityRating" endpoint with the batched path but sends the single-id
        /// request type through AddToCache.
        /// </summary>
        [Cacheable]
        [CacheExcludeFromKey("ids")]
        public Task<IQueryResult<IEnumerable<LiquidityRatingFields>>> LiquidityRatingSingleAsync(LiquidityRatingRequestEx request) => AddToCache<LiquidityRatingRequestEx, LiquidityRatingFields>("LiquidityRating", DefaultToken, request, Client.Post<IEnumerable<LiquidityRatingFields>>);

        /// <summary>
        /// PrepareBatch is given a batch size of 25 and builds one LiquidityRatingRequest per
        /// batch, with the same date on each; each batch is one direct POST, and FetchAsync
        /// combines the answers.
        /// </summary>
        Task<IQueryResult<IEnumerable<LiquidityRatingFields>>> LiquidityRatingByDateAsync(IEnumerable<string> isins, System.DateTime date)
        {
            var prep = isins.PrepareBatch(25, batch => new LiquidityRatingRequest {date = date, ids = batch });
            return AllPagesFetcher.FetchAsync(prep, request => Client.Post<IEnumerable<LiquidityRatingFields>>("LiquidityRating", DefaultToken, request)).ValueOrFail();
        }

        /// <summary>
        /// Same AddToCache pattern with endpoint "MarketRiskData", but this method has no Cacheable
        /// attribute.
        /// </summary>
        public Task<IQueryResult<IEnumerable<MarketRiskDataFields>>> MarketRiskDataAsync(MarketRiskDataRequest request) => AddToCache<MarketRiskDataRequest, MarketRiskDataFields>(nameof(MarketRiskDataAsync).Replace("Async", ""), DefaultToken, request, Client.Post<IEnumerable<MarketRiskDataFields>>);

        [Cacheable]
        public Task<IQueryResult<NominalCurrencyResponseEx>> NominalCurrencyAsync(NominalCurrencyRequest request) => AddToCache<NominalCurrencyRequest, NominalCurrencyResponseEx>(nameof(NominalCurrencyAsync).Replace("Async", ""), DefaultToken, request, Client.Post<NominalCurrencyResponseEx>);

        [Cacheable]
        public Task<IQueryResult<RiskDateResponse>> RiskDateAsync(RiskDateRequest request) => AddToCache<RiskDateRequest, RiskDateResponse>(nameof(RiskDateAsync).Replace("Async", ""), DefaultToken, request, Client.Post<RiskDateResponse>);

        [Cacheable]
        public Task<IQueryResult<RiskGroupResponse>> RiskGroupAsync(RiskGroupRequest request) => AddToCache<RiskGroupRequest, RiskGroupResponse>(nameof(RiskGroupAsync).Replace("Async", ""), DefaultToken, request, Client.Post<RiskGroupResponse>);

        [Cacheable]
        public Task<IQueryResult<RiskGroupRuleResponse>> RiskGroupRuleAsync(RiskGroupRuleRequest request) => AddToCache<RiskGroupRuleRequest, RiskGroupRuleResponse>(nameof(RiskGroupRuleAsync).Replace("Async", ""), DefaultToken, request, Client.Post<RiskGroupRuleResponse>);

        [Cacheable]
        public Task<IQueryResult<Rule421Response>> Rule421Async(Rule421Request request) => AddToCache<Rule421Request, Rule421Response>(nameof(Rule421Async).Replace("Async", ""), DefaultToken, request, Client.Post<Rule421Response>);

        /// <summary>
        /// Ids are batched 20 at a time, and each batch is read page by page with pageSize 100. The
        /// endpoint is taken from the type name: "BankBaselClassFieldsEx" minus "FieldsEx" gives
        /// "BankBaselClass".
        /// </summary>
        public Task<IQueryResult<IEnumerable<BankBaselClassFieldsEx>>> GetBankBaselClassAsync(IEnumerable<long> fininstIds, System.DateTime dateFrom, System.DateTime dateTo, string filter) =>
            AllPagesFetcher.FetchAsync(fininstIds.PrepareBatch(20, batch => new BankBaselClassRequest { FininstIds = batch, DateFrom = dateFrom, DateTo = dateTo, Filter = filter, pageSize = 100 }),
                            request => AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<BankBaselClassFieldsEx>>(nameof(BankBaselClassFieldsEx).Replace("FieldsEx", ""), DefaultToken, page))).ValueOrFail();

        /// <summary>
        /// Same batch-then-page scheme with pageSize 300. The credit-quality enum is sent as its
        /// integer value, and the endpoint works out to "CorpInvestClass".
        /// </summary>
        public Task<IQueryResult<IEnumerable<CorpInvestClassFieldsEx>>> CorpInvestClassAsync(IEnumerable<long> fininstIds, System.DateTime date, System.DateTime? actualDate, CreditQuality creditQuality = CreditQuality.withoutFunding, bool isConsider214FZ = true) =>
            AllPagesFetcher.FetchAsync(fininstIds.PrepareBatch(20, batch => new CorpInvestClassRequest { FininstIds = batch, Date = date, ActualDate = actualDate, CreditQuality = (int)creditQuality, IsConsider214FZ = isConsider214FZ, pageSize = 300 }),
                            request => AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<CorpInvestClassFieldsEx>>(nameof(CorpInvestClassFieldsEx).Replace("FieldsEx", ""), DefaultToken, page))).ValueOrFail();

        /// <summary>
        /// Posts straight to "RuleHLA" with no cache; the method name has no Async suffix to strip.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RuleHlaFieldsEx>>> RuleHLA(RuleHlaRequest request) =>
            Client.Post<IEnumerable<RuleHlaFieldsEx>>(nameof(RuleHLA), DefaultToken, request);

        /// <summary>
        /// Ids are batched 20 at a time with one POST per batch and no paging, and every flag is
        /// copied unchanged into each batch request. creditQuality is already an int, and its
        /// default is the withoutFunding enum value.
        /// </summary>
        public Task<IQueryResult<IEnumerable<CapitalAdequacyFinalizedFieldsEx>>> CapitalAdequacyFinalizedAsync(IEnumerable<long> fintoolIds, System.DateTime date, bool funding = true, bool useFrozenDates = true,
            System.DateTime? positionOpenDate = null, bool coveredBy646p = false, bool reorgPart = false, bool hasMarketRisk511p = false, bool hasRisk647p = false, bool non2732uDepos = false,
            bool notDerecognizedSecurities = false, int creditQuality = (int)CreditQuality.withoutFunding, bool hasDefault = false, bool isBlocked = false, bool isSecuredDebt = false, bool isExceededInvestLimit = false) =>
            AllPagesFetcher.FetchAsync(fintoolIds.PrepareBatch(20, batch => new CapitalAdequacyFinalizedRequest 
            { 
                FintoolIds = batch, 
                Date = date, 
                PositionOpenDate = positionOpenDate, 
                UseFrozenDates = useFrozenDates, 
                CoveredBy646P = coveredBy646p, 
                ReorgPart = reorgPart, 
                HasMarketRisk511P = hasMarketRisk511p, 
                HasRisk647P = hasRisk647p, 
                Non2732uDepos = non2732uDepos, 
                NotDerecognizedSecurities = notDerecognizedSecurities, 
                Funding = funding, 
                HasDefault = hasDefault, 
                IsBlocked = isBlocked, 
                IsSecuredDebt = isSecuredDebt, 
                CreditQuality = creditQuality, 
                IsExceededInvestLimit = isExceededInvestLimit,
            }), request => Client.Post<IEnumerable<CapitalAdequacyFinalizedFieldsEx>>("capital-adequacy-finalized", DefaultToken, request)).ValueOrFail();

        /// <summary>
        /// Uses larger batches of 300 ids; each batch is then paged by
        /// FetchAllPagesUntilEmptyAsync.
        /// </summary>
        public Task<IQueryResult<IEnumerable<FiduciaryBoundariesFields>>> FiduciaryBoundariesAsync(long[] fintoolIds, System.DateTime? date) =>
            AllPagesFetcher.FetchAsync(
                ((IEnumerable<long>)fintoolIds).PrepareBatch(300, batch => new FiduciaryBoundariesRequest { FintoolIds = batch, Date = date }),
                request => AllPagesFetcher.FetchAllPagesUntilEmptyAsync(request, async page => 
                {
                    // The server wraps the rows in FiduciaryBoundariesResponse, so each page is
                    // unwrapped here.
                    var res = await Client.Post<FiduciaryBoundariesResponse>("fiduciary-boundaries", DefaultToken, page);
                    // On success the inner FiduciaryBoundaries list is returned; on failure the
                    // exception is carried over into a failed result of the list type, which
                    // FetchAllPagesUntilEmptyAsync expects.
                    return res.Success ? QueryResult.FromResult(res.Value.FiduciaryBoundaries) : QueryResult.FromException<IEnumerable<FiduciaryBoundariesFields>>(res.Exception);
                }, null, res => res.Value.HasAny())).ValueOrFail();

        /// <summary>
        /// Takes no arguments. A fresh empty request goes through AddAllToCache, with the full list
        /// type as the response type, under the name "RiskGroupParamsList".
        /// </summary>
        public Task<IQueryResult<IEnumerable<RiskGroupParamsListFields>>> RiskGroupParamsListAsync() =>
            AddAllToCache<RiskGroupParamsListRequest, IEnumerable<RiskGroupParamsListFields>>(nameof(RiskGroupParamsListAsync).Replace("Async", ""), DefaultToken, new RiskGroupParamsListRequest(), Client.Post<IEnumerable<RiskGroupParamsListFields>>);

        /// <summary>
        /// Builds the request from its three arguments before handing it to AddToCache under
        /// "RepoDiscount139".
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<RepoDiscount139Response>> RepoDiscount139Async(string isin, System.DateTime date, bool useFrozenDates = true) => AddToCache<RepoDiscount139Request, RepoDiscount139Response>(nameof(RepoDiscount139Async).Replace("Async", ""), DefaultToken, 
            new RepoDiscount139Request() 
            { 
                isin = isin, 
                date = date, 
                useFrozenDates = useFrozenDates 
            }, Client.Post<RepoDiscount139Response>);

        [Cacheable]
        public async Task<IQueryResult<FairValueResponseEx>> FairValueAsync(FairValueRequestEx request)
        {
            // The type arguments of AddToCache are inferred from the request and the Client.Post
            // delegate.
            var response = await this.AddToCache("FairValue", this.DefaultToken, request, this.Client.Post<FairValueResponseEx>);
            if (response.Fail)
            {
                // Failure is returned unchanged, with no clone.
                return response;
            }

            // The clone keeps the cached instance from being changed by the stamping below.
            var value = response.Value?.CreateShallowClone();
            if (value != null)
            {
                // fintoolId and both parts of request.TypedId are copied onto the response, so
                // TypedId must be non-null whenever a value comes back.
                value.fintoolId = request.fintoolId;
                value.RequestedCode = request.TypedId.Id;
                value.RequestedType = request.TypedId.Type;
            }

            return QueryResult.FromResult(value, response);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<FrozenRiskParam>>> FrozenRiskGroupParamsAsync(FrozenRiskGroupParamRequest request)
        {
            // Returns the whole list as one cached value; GetFrozenRiskGroupParamsAsync flattens
            // several of these lists.
            return this.AddToCache("FrozenRiskGroupParams", this.DefaultToken, request, this.Client.Post<IEnumerable<FrozenRiskParam>>);
        }

        [Cacheable]
        public Task<IQueryResult<CapitalAdequacyResponse>> CapitalAdequacyParamsAsync(CapitalAdequacyParamsRequest request)
        {
            // Literal endpoint names here and below match the method names without Async.
            return this.AddToCache("CapitalAdequacyParams", this.DefaultToken, request, this.Client.Post<CapitalAdequacyResponse>);
        }

        [Cacheable]
        public Task<IQueryResult<CouponYieldResponse>> CouponYieldAsync(CouponYieldRequest request)
        {
            return this.AddToCache("CouponYield", this.DefaultToken, request, this.Client.Post<CouponYieldResponse>);
        }

        [Cacheable]
        public Task<IQueryResult<HasRiskResponse>> InstrumentHasRiskAsync(InstrumentHasRiskRequest request)
        {
            return this.AddToCache("InstrumentHasRisk", this.DefaultToken, request, this.Client.Post<HasRiskResponse>);
        }

        [Cacheable]
        public Task<IQueryResult<EquityRiskRateResponse>> EquityRiskRateAsync(EquityRiskRateRequest request)
        {
            return this.AddToCache("EquityRiskRate", this.DefaultToken, request, this.Client.Post<EquityRiskRateResponse>);
        }

        [Cacheable]
        public Task<IQueryResult<AmortisationsResponse>> AmortisationsAsync(AmortisationsRequest request)
        {
            // Also used per request by GetAmortisationAsync.
            return this.AddToCache("Amortisations", this.DefaultToken, request, this.Client.Post<AmortisationsResponse>);
        }

        /// <summary>
        /// Runs AmortisationsAsync once per request through FetchEachAsync and returns its
        /// BatchQueryResult unchanged.
        /// </summary>
        public Task<BatchQueryResult<AmortisationsRequest, AmortisationsResponse>> GetAmortisationAsync(IEnumerable<AmortisationsRequest> requests, CancellationToken cancellationToken)
            => FetchEachAsync<AmortisationsRequest, AmortisationsResponse>(requests, AmortisationsAsync, cancellationToken);

        /// <summary>
        /// Keeps only the Values of the batch result; other parts of the BatchQueryResult are
        /// dropped.
        /// </summary>
        public async Task<IEnumerable<PfiParamsResponseEx>> GetPfiParamsAsync(IEnumerable<PfiParamsRequestEx> requests, CancellationToken cancellationToken)
            => (await FetchEachAsync<PfiParamsRequestEx, PfiParamsResponseEx>(requests, PfiParamsAsync, cancellationToken)).Values;

        /// <summary>
        /// Each value is a clone stamped by FairValueAsync, so the caller can pair it with its
        /// request through fintoolId and the requested code and type.
        /// </summary>
        public async Task<IEnumerable<FairValueResponseEx>> GetFairValueAsync(IEnumerable<FairValueRequestEx> requests, CancellationToken cancellationToken)
            => (await FetchEachAsync<FairValueRequestEx, FairValueResponseEx>(requests, FairValueAsync, cancellationToken)).Values;

        /// <summary>
        /// Each request yields a list, and SelectMany joins the lists into one sequence.
        /// </summary>
        public async Task<IEnumerable<FrozenRiskParam>> GetFrozenRiskGroupParamsAsync(IEnumerable<FrozenRiskGroupParamRequest> requests, CancellationToken cancellationToken)
            => (await FetchEachAsync<FrozenRiskGroupParamRequest, IEnumerable<FrozenRiskParam>>(requests, FrozenRiskGroupParamsAsync, cancellationToken)).Values.SelectMany(v => v);

        /// <summary>
        /// Unlike GetPfiParamsAsync, this goes through AllPagesFetcher.FetchAsync and returns a
        /// single query result.
        /// </summary>
        public Task<IQueryResult<IEnumerable<PfiParamsResponseEx>>> GetPfiParamsFintoolAsync(PfiParamsRequestEx[] requests)
            => AllPagesFetcher.FetchAsync(requests, PfiParamsAsync).ValueOrFail();

        /// <summary>
        /// OptionValuesAsync raises its stored exception on failure instead of returning a failed
        /// result, so failures reach FetchAsync as exceptions.
        /// </summary>
        public Task<IQueryResult<IEnumerable<OptionValuesFieldsEx>>> GetOptionValuesAsync(OptionValuesRequestEx[] requests)
            => AllPagesFetcher.FetchAsync(requests, OptionValuesAsync).ValueOrFail();
    }
}
