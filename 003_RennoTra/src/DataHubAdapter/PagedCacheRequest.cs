/*
 * Paged cache base whose pager override carries JsonIgnore. Newtonsoft.Json therefore skips the
 * pager object and keeps pageNum and pageSize, which still read and write it.
 */
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public abstract class PagedCacheRequest : BaseCacheRequest
    {
        public PagedCacheRequest()
            : base()
        {
        }

        public PagedCacheRequest(string sortField, string updateField)
            : base(sortField, updateField)
        {
        }
        [JsonIgnore]
        public override Efir.DataHub.Models.Requests.V2.Info.Pager pager { get; set; }
    }
}
