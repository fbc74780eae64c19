// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Models.Rating;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Solvency
{
    public class CounterpartyRequest : PagedRequest
    {
        public string Filter { get; set; }
        public IEnumerable<CounterpartyID> Ids { get; set; }
    }

    public class LicensesRequest : PagedRequest
    {
        public DateTime? Date { get; set; }
        public string Filter { get; set; }
        public IEnumerable<CounterpartyID> Ids { get; set; }
    }

    public class ListScalesRequest : Request
    {
        public DateTime Date { get; set; }
        public string Filter { get; set; }
    }
}
