// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
namespace Efir.DataHub.Models.Requests.V2
{
    public interface IPagedRequest
    {
        int? pageNum { get; set; }
        int? pageSize { get; set; }
    }

    public class NameValuePair
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class PagedRequest : Request, IPagedRequest
    {
        public int? pageNum { get; set; }
        public int? pageSize { get; set; }
    }

    public class Request
    {
        public string requestId { get; set; }
    }

    public class Sort
    {
        public string Field { get; set; }
        public bool Ascending { get; set; }
    }
}
