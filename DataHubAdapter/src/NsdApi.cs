/*
 * Loads NSD common data and issuer records from the data hub's "Nsd" controller through the
 * inherited Client and DefaultToken. Each method either requests everything unfiltered or, given
 * ids, groups them with Prepare100Batch, builds one filtered request per group and fetches every
 * page of each request through AllPagesFetcher.
 */
namespace DataHubAdapter
{
    using Efir.DataHub.Models.Requests.V2.Nsd;
    using RennoTra.LocalStorage;
    using RennoTra.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using CommonDataRequest = Efir.DataHub.Models.Requests.V2.Nsd.CommonDataRequest;
    using EmitentsRequest = Efir.DataHub.Models.Requests.V2.Nsd.EmitentsRequest;

    public class NsdApi : BaseAdapter, INsdApi
    {
        internal override string Controller => "Nsd";

        public NsdApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        {

        }

        public Task<IQueryResult<IEnumerable<CommonDataFieldsEx>>> GetCommonDataAsync(IEnumerable<long> fintoolIds = null)
        {
            // With no ids to filter by, a single request without a filter is sent and every page
            // of CommonData is collected.
            if (fintoolIds.HasNothing())
            {
                CommonDataRequest request = new CommonDataRequest();
                return AllPagesFetcher.FetchAllPages<CommonDataRequest, CommonDataFieldsEx>(request,
                    page => Client.Post<IEnumerable<CommonDataFieldsEx>>("CommonData", DefaultToken, page));
            }
            
            // Each id group becomes its own request with an "in" filter on fintoolid, so the
            // paging below runs separately for every group.
            return fintoolIds.Prepare100Batch(batch =>
                new CommonDataRequest
                {
                    filter = batch.CreateInFilter("fintoolid")
                })
                .FetchAsync(req =>
                {
                    return AllPagesFetcher.FetchAllPages<CommonDataRequest, CommonDataFieldsEx>(req, page => Client.Post<IEnumerable<CommonDataFieldsEx>>("CommonData", DefaultToken, page));
                })
                .ValueOrFail();
        }

        public Task<IQueryResult<IEnumerable<NsdEmitentsFieldsEx>>> GetEmitentsAsync(IEnumerable<long> fininstIds = null)
        {
            // With no issuer ids to filter by, every page of the unfiltered Emitents endpoint is
            // collected.
            if (fininstIds.HasNothing())
            {
                EmitentsRequest request = new EmitentsRequest();
                return AllPagesFetcher.FetchAllPages<EmitentsRequest, NsdEmitentsFieldsEx>(request,
                    page => Client.Post<IEnumerable<NsdEmitentsFieldsEx>>("Emitents", DefaultToken, page));
            }

            // Issuer ids are grouped the same way as in GetCommonDataAsync, but filtered on
            // fininstid instead of fintoolid.
            return fininstIds.Prepare100Batch(batch =>
                new EmitentsRequest
                {
                    filter = batch.CreateInFilter("fininstid")
                })
                .FetchAsync(req =>
                {
                    return AllPagesFetcher.FetchAllPages<EmitentsRequest, NsdEmitentsFieldsEx>(req, page => Client.Post<IEnumerable<NsdEmitentsFieldsEx>>("Emitents", DefaultToken, page));
                })
                .ValueOrFail();
        }
    }
}
