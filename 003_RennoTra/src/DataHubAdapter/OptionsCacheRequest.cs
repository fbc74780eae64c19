/*
 * Paged cache request sorted by id_options, filtered by update_date, 15000 rows per page.
 */
namespace DataHubAdapter
{
    public class OptionsCacheRequest : PagedCacheRequest
    {
        public OptionsCacheRequest()
            : base("id_options", "update_date")
        {
            pageSize = 15000;
        }
    }
}
