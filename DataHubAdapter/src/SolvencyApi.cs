/*
 * Async wrappers over the Solvency controller's endpoints. Every call goes through the shared
 * client with the default token and returns an IQueryResult. Aggregation lists go through
 * AddAllToCache. Counterparty and license queries go to AllPagesFetcher.FetchAllPages with a
 * per-page post lambda. The V2 rating queries split the caller's id list with Prepare100Batch into
 * one request per batch, post each to a "2/" route through FetchAsync, and pass the combined task
 * through ValueOrFail. The rest post the caller's request unchanged in a single call.
 */
using Efir.DataHub.Models.Requests.V2.Rating;
using Efir.DataHub.Models.Requests.V2.Solvency;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Models.Solvency;
using RatingAggCompanyFields = Efir.DataHub.Models.Models.Solvency.RatingAggCompanyFields;
using RatingAggSecurityFields = Efir.DataHub.Models.Models.Solvency.RatingAggSecurityFields;
using ScaleFields = Efir.DataHub.Models.Models.Solvency.ScaleFields;
using ScaleValueFields = Efir.DataHub.Models.Models.Solvency.ScaleValueFields;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public class SolvencyApi : BaseAdapter, ISolvencyApi
    {
        public SolvencyApi(IDataHubAdapter client,
                     IMemoryCache cache,
                     ICancellationSource cancellation) : base(client, cache, cancellation)
        {
        }

        /// <summary>
        /// Lookups ignore case under the invariant culture, so "INN", "Inn" and "inn" all count as
        /// members.
        /// </summary>
        public static HashSet<string> COUNTERPARTY_SUPPORTED_CODETYPES = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase)
        {
                "counterpartyid", "inn", "ogrn", "tin", "lei_code", "fininstid", "okpo", "sparkid", "reg_code"
        };

        internal override string Controller { get { return "Solvency"; } }

        /// <summary>
        /// This is the only method here that goes through AddAllToCache, keyed "AggregationLists".
        /// It passes a null request body and Client.Post as the loader, and its own name as the
        /// last argument.
        /// </summary>
        public Task<IQueryResult<IEnumerable<AggregationList>>> AggregationListsAsync() =>
            AddAllToCache<object, IEnumerable<AggregationList>>("AggregationLists", DefaultToken, null, Client.Post<IEnumerable<AggregationList>>, "AggregationListsAsync");


        /// <summary>
        /// The fetcher receives the caller's request plus a lambda that posts one page request to
        /// "Counterparty". Each page object comes from the fetcher, not from this method.
        /// </summary>
        public Task<IQueryResult<IEnumerable<CounterpartyFieldsEx>>> CounterpartyAsync(CounterpartyRequest request) =>
            AllPagesFetcher.FetchAllPages(request, (CounterpartyRequest page) => Client.Post<IEnumerable<CounterpartyFieldsEx>>("Counterparty", DefaultToken, page));

        /// <summary>
        /// Same paged pattern as CounterpartyAsync, against the "Licenses" route.
        /// </summary>
        public Task<IQueryResult<IEnumerable<LicenseFieldsEx>>> LicensesAsync(LicensesRequest request) =>
            AllPagesFetcher.FetchAllPages(request, (LicensesRequest page) => Client.Post<IEnumerable<LicenseFieldsEx>>("Licenses", DefaultToken, page));

        /// <summary>
        /// A single post with no paging or batching, so whatever the server returns for this
        /// request is the whole result.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingAggCompanyFields>>> RatingAggCompanyAsync(RatingAggCompanyRequest request) =>
            Client.Post<IEnumerable<RatingAggCompanyFields>>("RatingAggCompany", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<RatingAggSecurityFields>>> RatingAggSecurityAsync(RatingAggSecurityRequest request) =>
            Client.Post<IEnumerable<RatingAggSecurityFields>>("RatingAggSecurity", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFieldsEx>>> RatingAggSecurityByRoleAsync(RatingAggSecurityByRoleRequest request) =>
            Client.Post<IEnumerable<RatingAggSecurityByRoleFieldsEx>>("RatingAggSecurityByRole", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<ScaleFields>>> RatingScalesAsync(ListScalesRequest request) =>
            Client.Post<IEnumerable<ScaleFields>>("RatingScales", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<ScaleValueFields>>> RatingScaleValuesAsync(ListScaleValuesRequest request) =>
            Client.Post<IEnumerable<ScaleValueFields>>("RatingScaleValues", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFieldsEx>>> RatingAggCompanyByAgencyAsync(CompanyRatingByAgenciesRequest request) =>
            Client.Post<IEnumerable<RatingCompanyByAgenciesFieldsEx>>("RatingAggCompanyByAgency", DefaultToken, request);

        public Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFieldsEx>>> RatingAggSecurityByAgencyAsync(SecurityRatingByAgenciesRequest request) =>
            Client.Post<IEnumerable<RatingSecurityByAgenciesFieldsEx>>("RatingAggSecurityByAgency", DefaultToken, request);

        /// <summary>
        /// Each batch of fininstIds becomes its own request that shares the same date, list name,
        /// scale and AtLeastTwoRA. Freezing depends only on freezingType having a value. Null gives
        /// UseFreezing false and FreezingType default(FreezingType). A supplied type gives
        /// UseFreezing true and passes that type through.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingAggCompanyFieldsEx>>> RatingAggCompanyV2Async(IEnumerable<long> fininstIds, DateTime? date, string ratingListName, int? scaleCode, bool atLeastTwoRA, FreezingType? freezingType) =>
            AllPagesFetcher.FetchAsync(fininstIds.Prepare100Batch(batch => new RatingAggCompanyV2Request()
            {
                FininstIds = batch,
                Date = date,
                RatingListName = ratingListName,
                ScaleCode = scaleCode,
                AtLeastTwoRA = atLeastTwoRA,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? default(FreezingType),
            }), 
            request => Client.Post<IEnumerable<RatingAggCompanyFieldsEx>>("2/RatingAggCompany", DefaultToken, request)).ValueOrFail();
        
        /// <summary>
        /// Adds AggType and RatingCodes to the company batches. The same ratingCodes sequence
        /// object is assigned to every batch request, not copied per batch.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingCompanyByAgenciesFieldsEx>>> RatingAggCompanyByAgencyV2Async(IEnumerable<long> fininstIds, DateTime? date, string aggType, IEnumerable<string> ratingCodes, string ratingListName, int? scaleCode, FreezingType? freezingType) =>
            AllPagesFetcher.FetchAsync(fininstIds.Prepare100Batch(batch => new CompanyRatingByAgenciesV2Request
            {
                FininstIds = batch,
                Date = date,
                AggType = aggType,
                RatingCodes = ratingCodes,
                RatingListName = ratingListName,
                ScaleCode = scaleCode,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? default(FreezingType),
            }),
            request => Client.Post<IEnumerable<RatingCompanyByAgenciesFieldsEx>>("2/RatingAggCompanyByAgency", DefaultToken, request)).ValueOrFail();

        /// <summary>
        /// Batches fintoolIds instead of fininstIds. UseExpectedRatings is copied unchanged into
        /// every batch, alongside the same freezing rule as the company variant.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingAggSecurityFieldsEx>>> RatingAggSecurityV2Async(IEnumerable<long> fintoolIds, DateTime? date, string ratingListName, int? scaleCode, bool atLeastTwoRA, FreezingType? freezingType, bool useExpectedRatings) =>
            AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new RatingAggSecurityV2Request()
            {
                FintoolIds = batch,
                Date = date,
                RatingListName = ratingListName,
                ScaleCode = scaleCode,
                AtLeastTwoRA = atLeastTwoRA,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? default(FreezingType),
                UseExpectedRatings = useExpectedRatings
            }), 
            request => Client.Post<IEnumerable<RatingAggSecurityFieldsEx>>("2/RatingAggSecurity", DefaultToken, request)).ValueOrFail();
        
        /// <summary>
        /// Combines the by-agency fields (AggType, RatingCodes) with UseExpectedRatings. Every
        /// batch request carries identical filters and differs only in FintoolIds.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingSecurityByAgenciesFieldsEx>>> RatingAggSecurityByAgencyV2Async(IEnumerable<long> fintoolIds, DateTime? date, string aggType, IEnumerable<string> ratingCodes, string ratingListName, bool useExpectedRatings, int? scaleCode, FreezingType? freezingType) =>
            AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new SecurityRatingByAgenciesV2Request
            {
                FintoolIds = batch,
                Date = date,
                AggType = aggType,
                RatingCodes = ratingCodes,
                RatingListName = ratingListName,
                UseExpectedRatings = useExpectedRatings,
                ScaleCode = scaleCode,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? default(FreezingType),
            }), 
            request => Client.Post<IEnumerable<RatingSecurityByAgenciesFieldsEx>>("2/RatingAggSecurityByAgency", DefaultToken, request)).ValueOrFail();

        /// <summary>
        /// Same batching and freezing rule as RatingAggSecurityV2Async, but without
        /// UseExpectedRatings, posted to the "2/RatingAggSecurityByRole" route.
        /// </summary>
        public Task<IQueryResult<IEnumerable<RatingAggSecurityByRoleFieldsEx>>> RatingAggSecurityByRoleV2Async(IEnumerable<long> fintoolIds, DateTime? date, string ratingListName, int? scaleCode, bool atLeastTwoRA, FreezingType? freezingType) =>
            AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch => new RatingAggSecurityByRoleV2Request()
            {
                FintoolIds = batch,
                Date = date,
                RatingListName = ratingListName,
                ScaleCode = scaleCode,
                AtLeastTwoRA = atLeastTwoRA,
                UseFreezing = freezingType != null,
                FreezingType = freezingType ?? default(FreezingType),
            }), 
            request => Client.Post<IEnumerable<RatingAggSecurityByRoleFieldsEx>>("2/RatingAggSecurityByRole", DefaultToken, request)).ValueOrFail();
    
    }
}
