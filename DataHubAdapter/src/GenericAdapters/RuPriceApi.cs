namespace DataHubAdapter.GenericAdapters
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using RennoTra.Models;
    using Efir.DataHub.Models.Models.RUPrice;
    using Efir.DataHub.Models.Requests.V2.RUPrice;

    /// <summary>
    /// Данные о ценах российских бумаг
    /// </summary>
    public class RuPriceApi : BaseAdapter, IRuPriceApi
    {
        /// <summary>
        /// контроллер
        /// </summary>
        internal override string Controller => "RuPrice";

        /// <summary>
        /// .ctor
        /// </summary>
        public RuPriceApi(IDataHubAdapter adapter, IMemoryCache cache, ICancellationSource cancellation)
            : base(adapter, cache, cancellation)
        {
            
        }

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<HistoryFields>>> HistoryAsync(
            IEnumerable<long> fintoolIds,
            DateTime? dateFrom,
            DateTime? dateTo,
            RuPriceHistoryMethodVersion version, IEnumerable<string> fields = null) =>
                QueryResult.FetchPagedBatchedRequest(
                new GetHistoryRequest
                {
                    ids = fintoolIds?.Select(v =>v.ToString()).ToArray(),
                    dateFrom = dateFrom,
                    dateTo = dateTo,
                    version = version,
                    fields = fields?.ToArray()
                }, r => r.ids,
                (r, b) => r.ids = b.ToArray(),
                p => Client.Post<IEnumerable<HistoryFields>>("History", this.DefaultToken, p));

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<HistoryColumnGroupsFields>>> HistoryColumnGroupsAsync() =>
            AddAllToCache<object, IEnumerable<HistoryColumnGroupsFields>>(
               "HistoryColumnGroups",
               DefaultToken,
               null,
               Client.Post<IEnumerable<HistoryColumnGroupsFields>>);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> HistoryColumnsAsync(HistoryColumnsRequest request) =>
            Client.Post<IEnumerable<HistoryColumnsFields>>("HistoryColumns", this.DefaultToken, request);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> AllHistoryColumnsAsync() =>
            AddAllToCache<object, IEnumerable<HistoryColumnsFields>>("HistoryColumns",
                DefaultToken,
                null,
                Client.Post<IEnumerable<HistoryColumnsFields>>);

        /// <inheritdoc/>>
        public Task<IQueryResult<IEnumerable<RUPriceSecuritiesFieldsEx>>> SecuritiesAsync(SecuritiesRequest request) =>
            AllPagesFetcher.FetchAllPages(request,
                (SecuritiesRequest page) => Client.Post<IEnumerable<RUPriceSecuritiesFieldsEx>>("Securities", this.DefaultToken, page));
    }
}
