namespace DataHubAdapter.GenericAdapters
{
    using Efir.DataHub.Models.Requests.V2.Sppi;
    using Efir.DataHub.Models.Models.Sppi;
    using RennoTra.Models;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Tests for Sppi v2
    /// </summary>
    public class SppiV2Api : BaseAdapter, ISppiV2Api
    {
        /// <summary>
        /// controller
        /// </summary>
        internal override string Controller => "SppiV2";

        /// <summary>
        /// .ctor
        /// </summary>
        public SppiV2Api(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation) :
            base(adapter, cache, cancellation)
        {
        }

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<CovenantV2Fields>>> CovenantListAsync(string filter) =>
            Client.Post<IEnumerable<CovenantV2Fields>>("CovenantList", DefaultToken, new CovenantListRequest { Filter = filter });

        /// <inheritdoc/>
        [Cacheable(Method = nameof(CriteriaListAsync))]
        public Task<IQueryResult<IEnumerable<CriterionV2Fields>>> CriteriaListAsync() =>
            AddAllToCache<IEnumerable<CriterionV2Fields>>("CriteriaList",
                DefaultToken, Client.Get<IEnumerable<CriterionV2Fields>>);

        /// <inheritdoc/>
        [Cacheable(Method = nameof(ParamListAsync))]
        public Task<IQueryResult<IEnumerable<ParamV2Fields>>> ParamListAsync() =>
            AddAllToCache<IEnumerable<ParamV2Fields>>("ParamList", DefaultToken, Client.Get<IEnumerable<ParamV2Fields>>);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<TestingV2FieldsEx>>> TestingAsync(IEnumerable<long> fintoolIds, DateTime calcDate, DateTime? actualDate, IEnumerable<int> testCriteriaIds) =>
            AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch =>
                new TestingV2Request { FintoolIds = batch, CalcDate = calcDate, ActualDate = actualDate, TestCriteriaIds = testCriteriaIds }),
                (TestingV2Request request) => Client.Post<IEnumerable<TestingV2FieldsEx>>("Testing", DefaultToken, request))
            .ValueOrFail();

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<ParamValueFieldsEx>>> ParamsValueAsync(IEnumerable<long> fintoolIds, DateTime calcDate, DateTime? actualDate) =>
            AllPagesFetcher.FetchAsync(fintoolIds.Prepare100Batch(batch =>
                new ParamValueRequest { FintoolIds = batch, CalcDate = calcDate, ActualDate = actualDate }),
                request => Client.Post<IEnumerable<ParamValueFieldsEx>>("ParamsValue", this.DefaultToken, request))
            .ValueOrFail();
    }
}
