// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.CorporateAction
{
    public class ActionsRequest : PagedRequest
    {
        public string filter { get; set; }
        public string[] instruments { get; set; }
        public string[] companies { get; set; }
    }

    public class FieldsRequest : Request
    {
        public bool withValues { get; set; }
        public bool withDetails { get; set; }
    }
}
