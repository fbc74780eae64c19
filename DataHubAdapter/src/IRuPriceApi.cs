using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.RUPrice;
using Efir.DataHub.Models.Requests.V2.RUPrice;
using RennoTra.Models;

namespace DataHubAdapter
{
    /// <summary>
    /// Contract for price history and the field names the history method accepts.
    /// </summary>
    public interface IRuPriceApi
    {
        /// <summary> История котировок </summary>
        Task<IQueryResult<IEnumerable<HistoryFields>>> HistoryAsync(
            IEnumerable<long> fintoolIds,
            DateTime? dateFrom,
            DateTime? dateTo,
            RuPriceHistoryMethodVersion version,
            IEnumerable<string> fields = null);


        /// <summary> Допустимые группы полей, используемых в методе RuPrice/history </summary>
        Task<IQueryResult<IEnumerable<HistoryColumnGroupsFields>>> HistoryColumnGroupsAsync();

        /// <summary> Допустимые имена полей, используемых в методе RuPrice/history </summary>
        Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> HistoryColumnsAsync(HistoryColumnsRequest request);

        /// <summary> Последние цены облигаций </summary>
        /// <remarks> Рыночные цены ценных бумаг за несколько последних дней, НКД</remarks>
        Task<IQueryResult<IEnumerable<RUPriceSecuritiesFieldsEx>>> SecuritiesAsync(SecuritiesRequest request);
        /// <summary>
        /// Lists column names with no request object, unlike the filtered columns call.
        /// </summary>
        Task<IQueryResult<IEnumerable<HistoryColumnsFields>>> AllHistoryColumnsAsync();
    }
}
