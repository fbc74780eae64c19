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
    }
}
