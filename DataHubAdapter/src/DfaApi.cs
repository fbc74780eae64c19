/*
 * Wraps the data hub's Dfa endpoints. Each public method builds one or more request objects, posts
 * them to a named endpoint through the shared Client, and merges the paged or batched replies into
 * one query result. Id arrays are cut into batches, each batch becoming its own request.
 * AllPagesFetcher runs the requests and joins their rows, and QueryResult.ValueOrFail wraps that
 * merged task. Some reference lists go through the base class's AddToCache or AddAllToCache
 * helpers with the injected memory cache. Every post uses DefaultToken except
 * CommonDataPagingAsync, which accepts a caller token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using BondCalculator.AccruedInterest.Models;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Dfa;
using Efir.DataHub.Models.Requests.V2.Dfa;
using RennoTra;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.SystemEx;
using DataHubAdapter.Models;

namespace DataHubAdapter
{
    public class DfaApi : BaseAdapter, IDfaApi
    {
        internal override string Controller { get; } = "Dfa";

        #region public methods

        public DfaApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation) : base(client, cache, cancellation)
        {
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<ClassificationFields>>> ClassificationAsync(string filter = null)
        {
            // Every page is fetched through ClassificationPageAsync, so each page request goes
            // through the base-class cache helper rather than straight to the client.
            return AllPagesFetcher.FetchAllPages(new ClassificationRequest { Filter = filter }, ClassificationPageAsync);
        }

        public async Task<IQueryResult<IEnumerable<CommonClassificationFields>>> CommonClassificationAsync(CommonClassificationRequest request)
        {
            // Splits the id codes into batches of 100 and turns each batch into an IdCode "in"
            // filter; 250 codes give three calls to FintoolCodesAsync (100, 100 and 50 codes), all
            // with today as DateFrom and no end date.
            var result = await QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(request.idCodes.Prepare100Batch(batch => batch.CreateInFilter(nameof(FintoolCodesFields.IdCode))),
                filter => FintoolCodesAsync(DateTime.Today, null, filter)));
            // On failure the exception is rewrapped so it carries the CommonClassificationFields
            // element type that callers expect.
            if (result.Fail)
            {
                return QueryResult.FromException<IEnumerable<CommonClassificationFields>>(result.Exception);
            }

            // Each fintool-codes row is copied field by field into a FintoolClassFields; the fetch
            // result is passed as the second argument alongside the mapped rows.
            return QueryResult.FromResult<CommonClassificationFields>(result.Value.Select(v => new FintoolClassFields
            {
                fintoolid = v.Fintoolid,
                id_code = v.IdCode,
                code = v.Code,
                inn = v.Inn,
                fininstid = v.Fininstid,
                isin = v.Isin,
                okpo = v.Okpo,
                reg_code = v.RegCode,
                sparkid = v.Sparkid,
                from_date = v.FromDate,
                up_to_date = v.UpToDate,
            }), result);
        }

        /// <summary>
        /// Walks every page of common-data for the given types and filter; null for either is
        /// placed in the request unchanged.
        /// </summary>
        public Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataAsync(int[] types = null, string filter = null)
        {
            return AllPagesFetcher.FetchAllPages(new CommonDataRequest
            {
                Types = types,
                Filter = filter
            }, page => Client.Post<IEnumerable<DfaCommonDataFields>>("common-data", DefaultToken, page));
        }

        /// <summary>
        /// Posts exactly the request it is given, so paging is left to the caller; without a token,
        /// DefaultToken is used.
        /// </summary>
        public Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataPagingAsync(DfaCommonDataCacheRequest request, CancellationToken? token = null)
        {
            return Client.Post<IEnumerable<DfaCommonDataFields>>("common-data", token ?? DefaultToken, request);
        }

        /// <summary>
        /// Same common-data endpoint as above, but every page is requested with the update date as
        /// its only criterion.
        /// </summary>
        public Task<IQueryResult<IEnumerable<DfaCommonDataFields>>> CommonDataCacheAsync(DateTime? updateDate)
        {
            return AllPagesFetcher.FetchAllPages(new DfaCommonDataCacheRequest { UpdateDate = updateDate }, page => Client.Post<IEnumerable<DfaCommonDataFields>>("common-data", DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<FintoolCodesFields>>> FintoolCodesAsync(DateTime dateFrom, DateTime? dateTo = null, string filter = null)
        {
            return AllPagesFetcher.FetchAllPages(new FintoolCodesRequest
            {
                DateFrom = dateFrom,
                DateTo = dateTo,
                Filter = filter
            }, page => Client.Post<IEnumerable<FintoolCodesFields>>("fintool-codes", DefaultToken, page));
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<TypeGroupsFields>>> TypeGroupsAsync()
        {
            // Type groups come in one unpaged request, stored through AddToCache, rather than
            // through the page fetcher.
            return AddToCache<TypeGroupsRequest, TypeGroupsFields>("type-groups", DefaultToken, new TypeGroupsRequest(), Client.Post<IEnumerable<TypeGroupsFields>>);
        }

        [Cacheable]
        public Task<IQueryResult<IEnumerable<TypesFields>>> TypesAsync()
        {
            // Pages run through TypesPageAsync, which routes each one through the cache helper.
            return AllPagesFetcher.FetchAllPages(new TypesRequest(), TypesPageAsync);
        }

        public Task<IQueryResult<IEnumerable<DfaTimeTableFieldsEx>>> CalendarAsync(long[] fintoolIds, string[] eventTypes,
            DateTime? startDate = null, DateTime? endDate = null, bool isShowDefault = false)
        {
            // Fintool ids are cut into batches of 100; each batch gets its own calendar request,
            // and that request is paged separately.
            return QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new CalendarRequest
            {
                FintoolIds = batch,
                EventTypes = eventTypes,
                StartDate = startDate,
                EndDate = endDate,
                IsShowDefault = isShowDefault
            }), request =>
                AllPagesFetcher.FetchAllPagesUntilEmptyAsync(request, async page =>
                    {
                        // The calendar endpoint replies with a wrapper object, not a bare list, so
                        // the rows must be pulled out of TimetableFields.
                        var result = await Client.Post<DataHubAdapter.Models.DfaTimetableResponse>("calendar", DefaultToken, page);
                        if (result.Success)
                        {
                            return QueryResult.FromResult<DfaTimeTableFieldsEx>(result.Value.TimetableFields, null);
                        }

                        // A failed page keeps its exception but is retyped to the row collection
                        // type the fetcher works with.
                        return QueryResult.FromException<IEnumerable<DfaTimeTableFieldsEx>>(result.Exception);
                    }, null, res => res.Value.HasAny())));
        }

        public Task<IQueryResult<IEnumerable<DfaDefaultEventsFieldsEx>>> DefaultEventsAsync(long[] primaryIds, DateTime dateFrom, DateTime dateTo)
        {
            // Both bounds are inclusive and are formatted by ToSqlDateTime to fit the textual
            // filter language.
            var dateFilter = $"PayDate >= {dateFrom.ToSqlDateTime()} and PayDate <= {dateTo.ToSqlDateTime()}";
            IEnumerable<DefaultEventsRequest> requests;
            // With no ids, a single request filtered only by pay date covers all instruments.
            if (!primaryIds.HasAny())
            {
                requests = new[]
                {
                    new DefaultEventsRequest
                    {
                        Filter = dateFilter
                    }
                };
            }
            else
            {
                // Each batch of at most 100 ids adds a Fintoolid "in" clause to the date filter;
                // 230 ids give three requests.
                requests =
                    primaryIds.Prepare100Batch(batch => new DefaultEventsRequest
                    {
                        Filter = dateFilter + $" and Fintoolid in ({batch.Select(v => v.ToString()).Join(",")})"
                    });
            }

            // Each request is paged to the end, and the rows of all requests are merged into one
            // result.
            return
                QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(requests, request =>
                    AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<DfaDefaultEventsFieldsEx>>("default-events", DefaultToken, page))));
        }

        public Task<IQueryResult<IEnumerable<EmitentsFields>>> EmitentsAsync()
        {
            return AllPagesFetcher.FetchAllPages(new EmitentsRequest(), page => Client.Post<IEnumerable<EmitentsFields>>("emitents", DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<ListOrgRolesFields>>> OrgRolesAsync()
        {
            // Unlike AddToCache, this helper takes the whole collection type as its second type
            // argument.
            return AddAllToCache<ListOrgRolesRequest, IEnumerable<ListOrgRolesFields>>("org-roles", DefaultToken,
                new ListOrgRolesRequest(), Client.Post<IEnumerable<ListOrgRolesFields>>);
        }

        public Task<IQueryResult<IEnumerable<RennoTra.Models.DhModelsExtensions.DfaAuctionDataFieldsEx>>> AuctionDataAsync(DateTime beginDate, DateTime? endDate)
        {
            // The begin and end dates go to the auction filter helper as one tuple; a null end
            // date is passed on as is.
            return
                AllPagesFetcher.FetchAllPages(new AuctionDataRequest { Filter = AuctionExt.GetDfaAuctionPeriodFilter((beginDate, endDate)) },
                    page => Client.Post<IEnumerable<RennoTra.Models.DhModelsExtensions.DfaAuctionDataFieldsEx>>("auction-data", DefaultToken, page));
        }

        public Task<IQueryResult<IEnumerable<FloaterDataFields>>> FloaterDataAsync(long[] fintoolIds, DateTime? date, bool showFuturePeriods = false)
        {
            // Floater data is posted once per batch of 100 ids, with no paging inside a batch.
            return QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new FloaterDataRequest
            {
                Date = date,
                ShowFuturePeriods = showFuturePeriods,
                FintoolIds = batch
            }), request => Client.Post<IEnumerable<FloaterDataFields>>("floater-data", DefaultToken, request)));
        }

        public Task<IQueryResult<IEnumerable<DfaFintoolByCompanyOrganizersFieldsEx>>> OrganizersByCompaniesAsync(long[] fininstIds, long[] roleIds = null, DateTime? date = null)
        {
            // The role clause is built once and appended to every batch's filter.
            var rolesFilter = CreateRolesFilter(roleIds);
            // Batches here hold 50 fininst ids rather than 100; each batch's filter is a Fininstid
            // "in" clause followed by the optional role clause.
            return QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(fininstIds.PrepareBatch(50, batch => new OrganizersRequest
            {
                RoleDate = date,
                Filter = batch.CreateInFilter(nameof(DfaFintoolByCompanyOrganizersFieldsEx.Fininstid)) + rolesFilter
            }), request => AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<DfaFintoolByCompanyOrganizersFieldsEx>>("organizers", DefaultToken, page))));
        }

        public Task<IQueryResult<IEnumerable<DfaCompanyByFintoolOrganizersFieldsEx>>> OrganizersByFintoolsAsync(long[] fintoolIds, long[] roleIds = null, DateTime? date = null)
        {
            var rolesFilter = CreateRolesFilter(roleIds);
            // Same scheme as the company query, keyed on Fintoolid, with batches of 50 and each
            // request paged to the end.
            return QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(fintoolIds.PrepareBatch(50, batch => new OrganizersRequest
                    {
                        RoleDate = date,
                        Filter = batch.CreateInFilter(nameof(DfaCompanyByFintoolOrganizersFieldsEx.Fintoolid)) + rolesFilter
                    })
                , request => AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<DfaCompanyByFintoolOrganizersFieldsEx>>("organizers", DefaultToken, page))));
        }

        private static string CreateRolesFilter(long[] roleIds)
        {
            // Returns null for a null or empty role list, and concatenating null adds nothing to a
            // filter; roles [3, 5] yield " and " followed by an IdOrgRole "in" clause.
            return !roleIds.HasAny() ? null : $" and {roleIds.CreateInFilter(nameof(DfaFintoolByCompanyOrganizersFieldsEx.IdOrgRole))}";
        }

        public Task<IQueryResult<IEnumerable<DfaEmissionDocsFieldsEx>>> EmissionDocsAsync(long[] fintoolIds)
        {
            // Ids are batched by 100 into Fintoolid "in" filters, and each request is paged
            // through emission-docs.
            return
                QueryResult.ValueOrFail(AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new EmissionDocsRequest
                    {
                        Filter = batch.CreateInFilter(nameof(DfaEmissionDocsFieldsEx.Fintoolid))
                    }),
                    request => AllPagesFetcher.FetchAllPages(request, page => Client.Post<IEnumerable<DfaEmissionDocsFieldsEx>>("emission-docs", DefaultToken, page))));
        }

        #endregion public methods

        #region private methods

        /// <summary>
        /// Passes the public method's name to AddToCache along with the page request.
        /// </summary>
        private Task<IQueryResult<IEnumerable<ClassificationFields>>> ClassificationPageAsync(ClassificationRequest page)
        {
            return AddToCache<ClassificationRequest, ClassificationFields>("classification", DefaultToken,
                page, Client.Post<IEnumerable<ClassificationFields>>, nameof(ClassificationAsync));
        }

        /// <summary>
        /// Mirrors ClassificationPageAsync for the types endpoint, passing TypesAsync's name to the
        /// cache helper.
        /// </summary>
        private Task<IQueryResult<IEnumerable<TypesFields>>> TypesPageAsync(TypesRequest page)
        {
            return AddToCache<TypesRequest, TypesFields>("types", DefaultToken,
                page, Client.Post<IEnumerable<TypesFields>>, nameof(TypesAsync));
        }
        #endregion private methods
    }
}
