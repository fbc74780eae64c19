/*
 * Pager request sorted by fintoolid, filtered by update_time, 2000 rows per page, with an optional
 * fields list.
 */
namespace DataHubAdapter
{
    public class FintoolsCacheRequest : PagerCacheRequest
    {
        public FintoolsCacheRequest()
            : base("fintoolid", "update_time")
        {
            pageSize = 2000;
        }

        public string[] fields { get; set; }
    }
}
