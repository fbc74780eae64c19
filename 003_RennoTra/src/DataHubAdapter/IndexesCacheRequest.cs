/*
 * Paged cache request with default paging and no sort or update field given.
 */
namespace DataHubAdapter
{
    public class IndexesCacheRequest : PagedCacheRequest
    {
        public IndexesCacheRequest() : base() { }
    }
}
