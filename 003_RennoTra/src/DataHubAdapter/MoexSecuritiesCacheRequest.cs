/*
 * Paged cache request sorted by id_iss, with updates filtered on update_date.
 */
namespace DataHubAdapter
{
    public class MoexSecuritiesCacheRequest : PagedCacheRequest
    {
        public MoexSecuritiesCacheRequest()
            : base("id_iss", "update_date")
        {
        }
    }
}
