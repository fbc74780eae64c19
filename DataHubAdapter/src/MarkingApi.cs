/*
 * Queries instrument marking data of the remote service through IMarkingApi. CodesAsync sends one
 * request and is marked Cacheable. RulesAsync pages through a single filtered request. ValuesAsync
 * splits instrument ids into batches, pages through each batch and merges the results with
 * ValueOrFail.
 */
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Marking;
using Efir.DataHub.Models.Requests.V2.Marking;
using RennoTra.LocalStorage;
using RennoTra.Models;
using RennoTra.SystemEx;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DataHubAdapter
{
    public class MarkingApi : BaseAdapter, IMarkingApi
    {
        internal override string Controller => "Marking";
        public MarkingApi(IDataHubAdapter client, IMemoryCache cache, ICancellationSource cancellation)
            : base(client, cache, cancellation)
        {}

        /// <summary>
        /// Запрос разметки инструментов
        /// </summary>
        [Cacheable]
        public Task<IQueryResult<IEnumerable<CodesFields>>> CodesAsync(DateTime? date = null) =>
            Client.Post<IEnumerable<CodesFields>>("Codes", DefaultToken, new CodesRequest {Date = date});

        /// <summary>
        /// Запрос списка правил на основании которых формируем разметку инструментов
        /// </summary>
        public Task<IQueryResult<IEnumerable<RulesFields>>> RulesAsync(string filter = null) =>
            AllPagesFetcher.FetchAllPages<RulesRequest, RulesFields>(new RulesRequest { Filter = filter },
                page => Client.Post<IEnumerable<RulesFields>>("Rules", DefaultToken, page));

        /// <summary>
        /// Every argument other than the ids is copied into each batch request, so the filter and
        /// date range apply to all batches alike. Dates and filter left null are passed on as null.
        /// </summary>
        public Task<IQueryResult<IEnumerable<ValuesFieldsEx>>> ValuesAsync(IEnumerable<long> fintoolIds, DateTime? dateFrom = null, DateTime? dateTo = null, string filter = null) =>
            fintoolIds.Prepare100Batch(batch => new ValuesRequest
            {
                FintoolIds = batch,
                DateFrom = dateFrom,
                DateTo = dateTo,
                Filter = filter
            }).FetchAsync(request => AllPagesFetcher.FetchAllPages<ValuesRequest, ValuesFieldsEx>(request, page => Client.Post<IEnumerable<ValuesFieldsEx>>("Values", DefaultToken, page)))
                .ValueOrFail();
    }
}
