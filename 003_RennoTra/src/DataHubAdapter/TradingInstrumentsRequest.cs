using Efir.DataHub.Models.Expressions;

namespace DataHubAdapter
{
    /// <summary>
    /// Sorted by id; the update filter uses update_date.
    /// </summary>
    public class TradingInstrumentsRequest : PagedCacheRequest
    {
        public TradingInstrumentsRequest()
            : base("id", "update_date")
        {
        }

        /// <summary>
        /// Выражение отбора (условия, колонки и связи) для запроса торговых инструментов.
        /// </summary>
        public Filter DbExpression { get; set; }
    }
}
