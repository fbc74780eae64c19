/*
 * Exposes the MOEX endpoints of the data hub as typed async calls built on BaseAdapter. Each call
 * ends in a Client.Post to a named method, using the caller's token where one is accepted and
 * DefaultToken otherwise. Some calls collect pages through AllPagesFetcher, some go through the
 * base AddToCache or AddAllToCache helpers, and the rest post once. History requests are matched
 * to a concrete row type by their market model name, fetched page by page, cast to
 * HistoryBaseFields and sorted by trade date. Batches of history requests are fetched per request
 * and merged, and a few synchronous wrappers block on the async calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using DataHubAdapter.Extensions;
using RennoTra.Models;

namespace DataHubAdapter.GenericAdapters
{
    /// <summary>
    /// Stateless apart from what BaseAdapter holds, so every method reuses the inherited Client,
    /// DefaultToken and the cache given to the constructor.
    /// </summary>
    public class MoexApi : BaseAdapter, IMoexApi
    {
        /// <summary>
        /// Supplies the controller name "Moex" to the base adapter.
        /// </summary>
        internal override string Controller => "Moex";

        /// <summary>
        /// All three dependencies go straight to the base class; nothing is stored here.
        /// </summary>
        public MoexApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        {
        }

        public Task<IQueryResult<BoardsResponse>> BoardsAsync()
        {
            // Passes a null request with object as the request type, since this endpoint takes no
            // parameters, and uses Client.Post as the fetch delegate.
            return AddAllToCache<object, BoardsResponse>("Boards", DefaultToken, null, Client.Post<BoardsResponse>);
        }

        public Task<IQueryResult<IEnumerable<FuturesFieldsEx>>> FuturesAsync(FuturesCacheRequest request, CancellationToken? token = null)
        {
            // The caller's token, when given, replaces DefaultToken for every page request the
            // fetcher issues.
            return AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<FuturesFieldsEx>>("Futures", token ?? DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryAsync(HistoryRequest request)
            => HistoryAsync(request, "History");

        /// <summary>
        /// Posts each request to the "History" method and returns the merged, date-ordered rows;
        /// the codes and session arguments are not read on this path.
        /// </summary>
        public Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryFullAsync(IEnumerable<HistoryRequest> requests, Func<IEnumerable<(string code, long? id)>, IEnumerable<TypedId>> codes, SessionType session)
            => FetchHistoryAsync(requests, "History");

        /// <summary>
        /// Same merge as the other overload, but ValueOrThrow unwraps the result so callers get the
        /// bare rows instead of an IQueryResult.
        /// </summary>
        public Task<IEnumerable<HistoryBaseFields>> HistoryFullAsync(IEnumerable<HistoryRequest> requests, TradingSession session)
            => FetchHistoryAsync(requests, "History").ValueOrThrow();

        /// <summary>
        /// Identical to the "History" batch path except that every request is posted to the
        /// "HistoryTest" method.
        /// </summary>
        public Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryFullTestAsync(IEnumerable<HistoryRequest> requests, Func<IEnumerable<(string code, long? id)>, IEnumerable<TypedId>> codes)
            => FetchHistoryAsync(requests, "HistoryTest");

        /// <summary>
        /// Shared batch path: each request goes through the per-request HistoryAsync with the given
        /// method name.
        /// </summary>
        private async Task<IQueryResult<IEnumerable<HistoryBaseFields>>> FetchHistoryAsync(IEnumerable<HistoryRequest> requests, string method)
        {
            // Requests run in parallel, so the merged rows are put back in trade date order.
            var result = await requests.FetchAsync(r => HistoryAsync(r, method)).ValueOrFail();
            // A failed batch result is passed on unchanged; only a success is rebuilt with the
            // merged rows sorted by tradedate.
            return result.Fail ? result : QueryResult.FromResult<IEnumerable<HistoryBaseFields>>(result.Value.OrderBy(v => v.tradedate));
        }

        /// <summary>
        /// Fetches one history request: picks the row type, pages through the results and returns
        /// them sorted by tradedate.
        /// </summary>
        private async Task<IQueryResult<IEnumerable<HistoryBaseFields>>> HistoryAsync(HistoryRequest request, string method)
        {
            var result = await GetHistoryAsync();

            // On failure the result is returned as is, so the error from paging or from an
            // unsupported market reaches the caller without a sort.
            return result.Fail
                ? result
                : QueryResult.FromResult<IEnumerable<HistoryBaseFields>>(result.Value.OrderBy(v => v.tradedate));

            // Local function, so it can read request and method from the enclosing call without
            // extra parameters.
            Task<IQueryResult<IEnumerable<HistoryBaseFields>>> GetHistoryAsync()
            {
                // The model name chooses the row type; for example a request whose name is "stock
                // gcc" is fetched as HistoryStockRepoFields, the same type used for "stock repo".
                switch (SupportedMoexMarkets.HistoryModelName(request))
                {
                    case "stock bonds":
                        return GetSupportedHistoryAsync<HistoryStockBondsFields>();
                    case "stock ccp":
                        return GetSupportedHistoryAsync<HistoryStockCcpFields>();
                    case "stock index":
                        return GetSupportedHistoryAsync<HistoryStockIndexFields>();
                    case "stock ndm":
                    case "stock foreignndm":
                    case "otc ndm":
                        // Three names share the NDM row type, so their responses have to
                        // deserialize into the same fields.
                        return GetSupportedHistoryAsync<HistoryStockNdmFields>();
                    case "stock shares":
                    case "stock foreignshares":
                    case "stock otc":
                        // The shares row type also serves foreign shares and the OTC stock market.
                        return GetSupportedHistoryAsync<HistoryStockSharesFields>();
                    case "stock qnv":
                        return GetSupportedHistoryAsync<HistoryStockQnvFields>();
                    case "stock repo":
                    case "stock gcc":
                        return GetSupportedHistoryAsync<HistoryStockRepoFields>();
                    case "futures options":
                        return GetSupportedHistoryAsync<HistoryFuturesOptionsFields>();
                    case "futures forts":
                        return GetSupportedHistoryAsync<HistoryFuturesFortsFields>();
                    case "currency futures":
                        return GetSupportedHistoryAsync<HistoryCurrencyFuturesFields>();
                    case "currency selt":
                        return GetSupportedHistoryAsync<HistoryCurrencySeltFields>();
                    default:
                        // An unknown combination does not throw here; it yields a failed result
                        // whose message names the unsupported model string.
                        return Task.FromResult(QueryResult.FromException<IEnumerable<HistoryBaseFields>>(new Exception($"Комбинация торговой системы и рынка {SupportedMoexMarkets.HistoryModelName(request)} не поддерживается")));
                }
            }

            // T must be a class implementing IFields, and each T chosen above must also be a
            // HistoryBaseFields subtype for the later Cast to work.
            async Task<IQueryResult<IEnumerable<HistoryBaseFields>>> GetSupportedHistoryAsync<T>()
                where T : class, IFields
            {
                // Pages of the same request are posted until the fetcher stops on an empty page,
                // each with DefaultToken rather than a caller token.
                var pagesResult = await AllPagesFetcher.FetchAllPagesUntilEmptyAsync<HistoryRequest, T>(
                    request,
                    page => Client.Post<IEnumerable<T>>(method, DefaultToken, page));

                // The failure is rewrapped from its exception because the result type changes from
                // IEnumerable of T to IEnumerable of HistoryBaseFields; Cast is deferred, so a
                // wrong row type would fail only when the rows are enumerated.
                return pagesResult.Fail
                    ? QueryResult.FromException<IEnumerable<HistoryBaseFields>>(pagesResult.Exception)
                    : QueryResult.FromResult(pagesResult.Value.Cast<HistoryBaseFields>(), pagesResult);
            }
        }

        public Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> HistoryColumnsAsync()
        {
            // Parameterless lookup, sent through the same AddAllToCache path as Boards with a null
            // request.
            return AddAllToCache<object, IEnumerable<HistoryColumnsFields>>("HistoryColumns", DefaultToken, null, Client.Post<IEnumerable<HistoryColumnsFields>>);
        }

        public Task<IQueryResult<IEnumerable<OptionsFieldsEx>>> OptionsAsync(OptionsCacheRequest request, CancellationToken? token = null)
        {
            // A single post with no paging, so the caller's request controls which page or filter
            // is returned.
            return Client.Post<IEnumerable<OptionsFieldsEx>>("Options", token ?? DefaultToken, request);
        }

        public Task<IQueryResult<IEnumerable<SecColumnsFields>>> SecColumnsAsync()
        {
            return AddAllToCache<object, IEnumerable<SecColumnsFields>>("SecColumns", DefaultToken, null, Client.Post<IEnumerable<SecColumnsFields>>);
        }

        public Task<IQueryResult<IEnumerable<SecuritiesFieldsEx>>> SecuritiesAsync(MoexSecuritiesCacheRequest request, CancellationToken? token = null)
        {
            // Single post like OptionsAsync; the optional token falls back to DefaultToken.
            return Client.Post<IEnumerable<SecuritiesFieldsEx>>("Securities", token ?? DefaultToken, request);
        }

        public Task<IQueryResult<IEnumerable<FuturesFieldsEx>>> GetFuturesFrom(string filter)
            => FuturesAsync(new FuturesCacheRequest { filter = filter });

        public IQueryResult<IEnumerable<OptionsFieldsEx>> GetOptions(OptionsCacheRequest request)
            => Task.Run(async () => await OptionsAsync(request)).Result;

        public IQueryResult<IEnumerable<SecuritiesFieldsEx>> GetSecurities(MoexSecuritiesCacheRequest request)
            => Task.Run(async () => await SecuritiesAsync(request)).Result;

        public Task<IQueryResult<IEnumerable<DividendYieldFieldsEx>>> DividendYieldAsync(DividendYieldRequest request)
        {
            // Unlike the parameterless lookups, the request object is passed to AddToCache, and
            // the element type is given alone while Post returns the sequence.
            return AddToCache<DividendYieldRequest, DividendYieldFieldsEx>("DividendYield", DefaultToken, request, Client.Post<IEnumerable<DividendYieldFieldsEx>>);
        }

        public Task<IQueryResult<IEnumerable<DerivativesUderlyingAssetFields>>> DerivativeUnderlyingAssetsAsync()
        {
            // Asks for the first page with the fetcher's default page size; this is the only page
            // request built in this method.
            var request = new DerivativesUderlyingAssetRequest
            {
                pageNum = 1,
                pageSize = AllPagesFetcher.DefaultPageSize
            };

            // The endpoint name is used with the spelling "uderlying", matching the request and
            // field type names.
            return AddAllToCache<DerivativesUderlyingAssetRequest, IEnumerable<DerivativesUderlyingAssetFields>>("derivatives-uderlying-assets", DefaultToken, request, Client.Post<IEnumerable<DerivativesUderlyingAssetFields>>);
        }

        public Task<IQueryResult<IEnumerable<NccStatParamsFuturesFieldsEx>>> NccStatParamsFuturesAsync(NccStatParamsFuturesRequest request = null)
        {
            // Request defaults to null, and that value is handed to FetchAllPages unchanged.
            return AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<NccStatParamsFuturesFieldsEx>>("NccStatParamsFutures", DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<NccStatParamsFuturesFieldsEx>>> NccStatParamsFuturesAsync(NccStatParamsFuturesFilterRequest[] request)
        {
            // Filter-array overload: the whole array is posted once to the same
            // "NccStatParamsFutures" method, without paging.
            return Client.Post<IEnumerable<NccStatParamsFuturesFieldsEx>>("NccStatParamsFutures", DefaultToken, request);
        }

        public Task<IQueryResult<IEnumerable<StocksFields>>> StocksAsync(StocksRequest request)
        {
            // Stocks and StockBoards follow the same pattern: every page goes to its named method
            // with DefaultToken.
            return AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<StocksFields>>("Stocks", DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<StockBoardsFields>>> StockBoardsAsync(StockBoardsRequest request)
        {
            return AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<StockBoardsFields>>("StockBoards", DefaultToken, page));
        }

        public Task<IQueryResult<SecurityGroupsResponse>> SecurityGroupsAsync()
        {
            // The endpoint name is hyphenated, unlike the other method names in this class.
            return AddAllToCache<object, SecurityGroupsResponse>("security-groups", DefaultToken, null, Client.Post<SecurityGroupsResponse>);
        }

        public Task<IQueryResult<IEnumerable<NccMarketRiskFieldsEx>>> NccMarketRiskAsync(NccMarketRiskRequest request)
        {
            return AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<NccMarketRiskFieldsEx>>("NccMarketRisk", DefaultToken, page));
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccMarketRiskCurrencyFields>>> NccMarketRiskCurrencyAsync(NccMarketRiskCurrencyRequest request)
        {
            // Requests are passed through AddToCache; the Cacheable attribute on these methods is
            // only declared here.
            return AddToCache<NccMarketRiskCurrencyRequest, NccMarketRiskCurrencyFields>("NccMarketRiskCurrency", DefaultToken, request, Client.Post<IEnumerable<NccMarketRiskCurrencyFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccIndicativeRiskCurrencyFields>>> NccIndicativeRiskCurrencyAsync(NccIndicativeRiskCurrencyRequest request)
        {
            return AddToCache<NccIndicativeRiskCurrencyRequest, NccIndicativeRiskCurrencyFields>("NccIndicativeRiskCurrency", DefaultToken, request, Client.Post<IEnumerable<NccIndicativeRiskCurrencyFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccIndicativeRiskFondFields>>> NccIndicativeRiskFondAsync(NccIndicativeRiskFondRequest request)
        {
            return AddToCache<NccIndicativeRiskFondRequest, NccIndicativeRiskFondFields>("NccIndicativeRiskFond", DefaultToken, request, Client.Post<IEnumerable<NccIndicativeRiskFondFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccIndicativeRiskCurrencyFields>>> NccIndicativeRiskFuturesAsync(NccIndicativeRiskCurrencyRequest request)
        {
            // Reuses the currency request and field types but posts to the
            // "NccIndicativeRiskFutures" method.
            return AddToCache<NccIndicativeRiskCurrencyRequest, NccIndicativeRiskCurrencyFields>("NccIndicativeRiskFutures", DefaultToken, request, Client.Post<IEnumerable<NccIndicativeRiskCurrencyFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccMarketRiskFields>>> NccMarketRiskFondAsync(NccMarketRiskFondRequest request)
        {
            return AddToCache<NccMarketRiskFondRequest, NccMarketRiskFields>("NccMarketRiskFond", DefaultToken, request, Client.Post<IEnumerable<NccMarketRiskFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccPercentRiskFields>>> GetNccPercentRiskCurrencyAsync(long fintoolId, DateTime startDate, DateTime endDate)
        {
            // Each page request passes through AddToCache on its own, so the cache helper handles
            // pages one at a time rather than the merged result.
            return AllPagesFetcher.FetchAllPages(new NccPercentRiskCurrencyRequest { FintoolId = fintoolId, StartDate = startDate, EndDate = endDate }, page => AddToCache<NccPercentRiskCurrencyRequest, NccPercentRiskFields>("NccPercentRiskCurrency", DefaultToken, page, Client.Post<IEnumerable<NccPercentRiskFields>>));
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<NccPercentRiskFields>>> GetNccPercentRiskFondAsync(long fintoolId, DateTime startDate, DateTime endDate)
        {
            // Same paging and per-page caching as the currency variant, with the fond request type
            // and method name.
            return AllPagesFetcher.FetchAllPages(new NccPercentRiskFondRequest { FintoolId = fintoolId, StartDate = startDate, EndDate = endDate }, page => AddToCache<NccPercentRiskFondRequest, NccPercentRiskFields>("NccPercentRiskFond", DefaultToken, page, Client.Post<IEnumerable<NccPercentRiskFields>>));
        }
    }
}
