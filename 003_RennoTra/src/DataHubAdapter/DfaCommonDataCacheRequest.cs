/*
 * Paged cache request sorted by fintoolId, filtered by updateDate, with 100 rows per page.
 */
namespace DataHubAdapter
{
    public class DfaCommonDataCacheRequest : PagedCacheRequest
    {
        public DfaCommonDataCacheRequest()
            : base("fintoolId", "updateDate")
        {
            pageSize = 100;
        }
    }
}
