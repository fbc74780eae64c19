/*
 * Fetches affiliation and company-group data by posting typed requests, with DefaultToken, through
 * the adapter's Client. List and Reports build their action from the request's fininstId and go
 * through AddToCache, while Types passes a default (null) request through AddAllToCache. Group-id
 * and member-INN lists are split by Prepare100Batch into batches that share the date and
 * result-type settings. CompanyGroups also walks every page of each batch via FetchAllPages, while
 * member and chain lookups post each batch once; all three merge through ValueOrFail.
 * CompanyGroupRelations takes no ids and pages a single request, with no ValueOrFail step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Requests.V2.Affiliates;
using DataHubAdapter.Extensions;
using RennoTra.Models;
using Microsoft.Extensions.Caching.Memory;

namespace DataHubAdapter
{
    /// <inheritdoc />
    /// <summary>
    /// API аффилированности фин. инструментов
    /// </summary>
    public class AffiliateApi : BaseAdapter, IAffiliateApi
    {
        /// <summary>
        /// Controller name handed to BaseAdapter for every call in this class, so changing it moves
        /// all seven endpoints at once. Each method supplies only the action part. For List and
        /// Reports that action is built from the request's fininstId: a fininstId of 42 gives the
        /// action "42/List" or "42/Reports". The two batched INN methods and CompanyGroups use
        /// fixed action names.
        /// </summary>
        internal override string Controller => "Affiliate";

        /// <inheritdoc />
        /// <summary>
        /// API аффилированности фин. инструментов
        /// </summary>
        public AffiliateApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation) { }

        #region IAffiliateApi

        /// <inheritdoc />
        [Cacheable]
        public Task<IQueryResult<IEnumerable<ListFields>>> ListAsync(ListRequestEx request) =>
            AddToCache<ListRequestEx, ListFields>(
                $"{request.fininstId}/List",
                DefaultToken,
                request,
                Client.Post<IEnumerable<ListFields>>);

        /// <inheritdoc />
        [Cacheable]
        public Task<IQueryResult<IEnumerable<ReportsFields>>> ReportsAsync(ReportsRequestEx request) =>
            AddToCache<ReportsRequestEx, ReportsFields>(
                $"{request.fininstId}/Reports",
                DefaultToken,
                request,
                Client.Post<IEnumerable<ReportsFields>>);

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<TypesFields>>> TypesAsync() =>
            AddAllToCache<object, IEnumerable<TypesFields>>(
                "Types",
                DefaultToken,
                default,
                Client.Post<IEnumerable<TypesFields>>);

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> CompanyGroupsAsync(
            IEnumerable<int> groupIds,
            DateTime? actualDate = default,
            CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.ListOfCompanyGroupsMembers) =>
            AllPagesFetcher.FetchAsync(
                    groupIds.Prepare100Batch(
                        batch => new CompanyGroupsRequest
                        {
                            ResultTypeId = resultTypeId,
                            GroupIds = batch,
                            ActualDate = actualDate
                        }),
                    request => AllPagesFetcher.FetchAllPages(
                        request,
                        page => Client.Post<IEnumerable<UniversalCompanyGroupsMembersFields>>(
                            "CompanyGroups",
                            DefaultToken,
                            page)))
                .ValueOrFail();

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<UniversalCompanyGroupsMembersFields>>> CompanyGroupMembersAsync(
            IEnumerable<string> memberInns,
            DateTime? actualDate = default,
            CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.ListOfCompanyGroupsMembers) =>
            AllPagesFetcher.FetchAsync(
                    memberInns.Prepare100Batch(
                        batch => new CompanyGroupMembersRequest
                        {
                            ResultTypeId = resultTypeId,
                            MemberInns = batch,
                            ActualDate = actualDate
                        }),
                    request => Client.Post<IEnumerable<UniversalCompanyGroupsMembersFields>>(
                        "CompanyGroupMembers",
                        DefaultToken,
                        request))
                .ValueOrFail();

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<CompanyGroupsChainsFieldsBase>>> CompanyGroupChainsAsync(
            IEnumerable<string> memberInns,
            DateTime? actualDate = default,
            StopWhen? stopWhen = StopWhen.Sole,
            int? minSharePart = 20,
            bool useManagementRelations = true,
            CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.ListOfCompanyGroupsMembers) =>
            AllPagesFetcher.FetchAsync(
                    memberInns.Prepare100Batch(
                        batch => new CompanyGroupChainsRequest
                        {
                            ResultTypeId = resultTypeId,
                            MemberInns = batch,
                            ActualDate = actualDate,
                            StopWhen = stopWhen,
                            MinSharePart = minSharePart,
                            UseManagementRelations = useManagementRelations
                        }),
                    request => Client.Post<IEnumerable<CompanyGroupsChainsFieldsBase>>(
                        "CompanyGroupChains",
                        DefaultToken,
                        request))
                .ValueOrFail();

        /// <inheritdoc />
        public Task<IQueryResult<IEnumerable<CompanyGroupRelationsFields>>> CompanyGroupRelationsAsync(
            DateTime? actualDate = default,
            CompanyGroupsResultTypeAffilates? resultTypeId = CompanyGroupsResultTypeAffilates.ListOfCompanyGroupsMembers) =>
            AllPagesFetcher.FetchAllPages(
                new CompanyGroupRelationsRequest
                {
                    ResultTypeId = resultTypeId,
                    ActualDate = actualDate
                },
                request => Client.Post<IEnumerable<CompanyGroupRelationsFields>>(
                    "CompanyGroupRelations",
                    DefaultToken,
                    request));

        #endregion
    }
}
