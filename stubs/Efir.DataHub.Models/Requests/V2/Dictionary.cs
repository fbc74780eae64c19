// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Dictionary
{
    public class CountriesRequest : Request
    {
        public string Filter { get; set; }
    }

    public class EmitentCategoryRequest : PagedRequest
    {
    }

    public class EmitentTypeCategoryRequest : PagedRequest
    {
    }

    public class FintoolCategoryRequest : PagedRequest
    {
    }

    public class FintoolTypeCategoryRequest : PagedRequest
    {
    }

    public class LiterListRequest : PagedRequest
    {
        public string Filter { get; set; }
    }
}
