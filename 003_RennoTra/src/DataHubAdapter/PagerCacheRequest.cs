/*
 * Pager cache base that hides pageNum and pageSize from Newtonsoft.Json, so the serialized request
 * carries the pager object, which holds the same page and size.
 */
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public abstract class PagerCacheRequest : BaseCacheRequest
    {
        public PagerCacheRequest()
            : base()
        {
        }

        /// <param name="sortField">Поле сортировки. либо внутренний id, либо посленее время обновления (ревизия)</param>
        public PagerCacheRequest(string sortField, string updateField)
            : base(sortField, updateField)
        {
        }

        /// <summary>
        /// These overrides only add JsonIgnore; reads and writes still pass through the base pager.
        /// </summary>
        [JsonIgnore]
        public override int? pageNum
        {
            get => base.pageNum;
            set => base.pageNum = value;
        }
        [JsonIgnore]
        public override int? pageSize
        {
            get => base.pageSize;
            set => base.pageSize = value;
        }
    }
}
