/*
 * Base for cached DataHub requests. Paging is kept in a Pager sorted ascending on a chosen field,
 * and UpdateDate can be turned into an incremental filter. Both constructors start at page 1 with
 * size 5000.
 */
using Efir.DataHub.Models.Requests.V2;
using Efir.DataHub.Models.Requests.V2.Info;
using Newtonsoft.Json;
using System;

namespace DataHubAdapter
{
    public abstract class BaseCacheRequest : Request, IPagedRequest, ICacheRequest
    {
        readonly string _sortField;
        private readonly string _updateField;
        string _filter;

        public BaseCacheRequest()
            : base()
        {
            pageNum = 1;
            pageSize = 5000;
        }

        public BaseCacheRequest(string sortField, string updateField)
        {
            _sortField = sortField;
            _updateField = updateField;

            pageNum = 1;
            pageSize = 5000;
        }

        /// <summary>
        /// Обновления со времени последнего обновления. Если не указано то получить все.
        /// </summary>
        [JsonIgnore]
        public DateTime? UpdateDate { get; set; }

        public string filter
        {
            // While UpdateDate is set and _updateField passes Is(), the stored filter is ignored
            // and a comparison is built instead, such as update_date > the SQL form of the date.
            get => UpdateDate.HasValue && _updateField.Is() ? $"{_updateField} > {UpdateDate.Value.ToSqlDateTime()}" : _filter;
            set => _filter = value;
        }

        public virtual Pager pager { get; set; }

        public virtual int? pageNum
        {
            get => pager?.Page;
            set
            {
                // The first write creates the pager with ascending sort on _sortField. A null page
                // number becomes 0.
                pager = pager ?? GetPagerById();
                pager.Page = value ?? 0;
            }
        }

        public virtual int? pageSize
        {
            get => pager?.Size;
            set
            {
                pager = pager ?? GetPagerById();
                pager.Size = value ?? 5000;
            }
        }

        Pager GetPagerById()
        {
            return new Pager
            {
                Sort = new[]
                {
                    new Sort
                    {
                        Field = _sortField,
                        Ascending = true
                    }
                }
            };
        }
    }
}
