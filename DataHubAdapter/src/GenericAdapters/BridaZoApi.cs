/*
 * Forwards calls to the data hub through the client inherited from BaseAdapter, under the
 * controller name BridaZo. Each method posts its request to one named endpoint, using DefaultToken
 * unless the method accepts a token and the caller passes one. GCurveAsync and GetMetadataAsync,
 * marked Cacheable, go through the base AddToCache helper. The other methods call the client
 * directly. Every method returns its outcome wrapped in IQueryResult.
 */
namespace DataHubAdapter.GenericAdapters
{
    using Efir.DataHub.Models.Models.Bond;
    using Efir.DataHub.Models.Models.Info;
    using Efir.DataHub.Models.Models.Risk;
    using Efir.DataHub.Models.Models.BridaZo;
    using RennoTra.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Efir.DataHub.Models.Requests.V2.Bond;
    using Efir.DataHub.Models.Requests.V2.Info;
    using Efir.DataHub.Models.Requests.V2.BridaZo;

    /// <summary>
    /// various
    /// </summary>
    public class BridaZoApi : BaseAdapter, IBridaZoApi
    {
        /// <summary>
        /// controller
        /// </summary>
        internal override string Controller => "BridaZo";

        /// <summary>
        /// .ctor
        /// </summary>
        public BridaZoApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) :
            base(adapter, cache, cancellation)
        {
        }

        /// <inheritdoc/>>
        public async Task<IQueryResult<IEnumerable<TimeTableFields>>> CalendarV2Async(CalendarRequest request)
        {
            // The calendar endpoint returns a wrapper, so only its TimeTableFields list is passed
            // on; on failure the source error is passed on, whatever its exception type.
            var r = await Client.Post<TimeTableResponse>("Calendar", DefaultToken, request);
            // r.Value is read only when Success is true, so a failed call never touches the
            // response wrapper.
            return r.Success ? new QueryResult<IEnumerable<TimeTableFields>>(r.Value.TimeTableFields) : QueryResult.FromException<IEnumerable<TimeTableFields>>(r);
        }

        /// <inheritdoc/>
        [Cacheable(Method = nameof(GCurveAsync))]
        public Task<IQueryResult<GCurveOFZResponse>> GCurveAsync(GCurveOFZRequest request) =>
            AddToCache<GCurveOFZRequest, GCurveOFZResponse>("g-curve-ofz", DefaultToken, request, Client.Post<GCurveOFZResponse>);

        /// <inheritdoc/>>
        public Task<IQueryResult<JiraIssue>> AddSupportRequestAsync(ClientSupportRequest request) =>
            Client.Post<JiraIssue>("support", DefaultToken, request);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<FintoolFieldsReduced>>> SelectFintoolCacheAsync(FintoolsCacheRequest request, CancellationToken? token = null)
        {
            // The fields list is filled only when the caller left it null, with the names
            // GetPropertyNames yields for FintoolFieldsReduced. The assignment writes into the
            // caller's request object, so a reused request keeps the filled list on later calls.
            request.fields = request.fields ?? typeof(FintoolFieldsReduced).GetPropertyNames();
            // A token passed by the caller wins; null falls back to DefaultToken, the same rule
            // SelectCompaniesCacheAsync uses.
            return Client.Post<IEnumerable<FintoolFieldsReduced>>("SelectFintoolCache", token ?? this.DefaultToken, request);
        }

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<FintoolsRiskGroupParams>>> GetRiskParamsAsync(SelectRiskParamCacheRequest request) =>
           Client.Post<IEnumerable<FintoolsRiskGroupParams>>("SelectRiskParamCache", DefaultToken, request);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<EmitentsFieldsReduced>>> SelectCompaniesCacheAsync(EmitentsCacheRequest request, CancellationToken? token = null) =>
            Client.Post<IEnumerable<EmitentsFieldsReduced>>("CompanyCache", token ?? this.DefaultToken, request);

        /// <inheritdoc/>
        [Cacheable(Method = nameof(GetMetadataAsync))]
        public Task<IQueryResult<IEnumerable<GroupedFieldDescription<MetadataField>>>> GetMetadataAsync(MetadataRequest request) =>
            AddToCache<MetadataRequest, GroupedFieldDescription<MetadataField>>("Metadata", DefaultToken, request,
                Client.Post<IEnumerable<GroupedFieldDescription<MetadataField>>>);
    }
}
