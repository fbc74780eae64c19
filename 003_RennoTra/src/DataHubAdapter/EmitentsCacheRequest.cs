/*
 * Pager cache request that sorts by fininstid and filters updates by update_date.
 */
namespace DataHubAdapter
{
    public class EmitentsCacheRequest : PagerCacheRequest
    {
        public EmitentsCacheRequest()
            : base("fininstid", "update_date")
        {
        }
    }
}
