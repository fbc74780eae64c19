// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Marking
{
    public class CodesRequest : Request
    {
        public DateTime? Date { get; set; }
    }

    public class RulesRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class ValuesRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Filter { get; set; }
    }
}
