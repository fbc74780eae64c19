// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Dfa
{
    public class AuctionDataRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class CalendarRequest : PagedRequest
    {
        public long[] FintoolIds { get; set; }
        public string[] EventTypes { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IsShowDefault { get; set; }
    }

    public class ClassificationRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class CommonDataRequest : PagedRequest
    {
        public int[] Types { get; set; }
        public string Filter { get; set; }
    }

    public class DefaultEventsRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class EmissionDocsRequest : PagedRequest
    {
        public string Filter { get; set; }
    }

    public class EmitentsRequest : PagedRequest
    {
    }

    public class FintoolCodesRequest : PagedRequest
    {
        public DateTime DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string Filter { get; set; }
    }

    public class FloaterDataRequest : Request
    {
        public DateTime? Date { get; set; }
        public bool ShowFuturePeriods { get; set; }
        public long[] FintoolIds { get; set; }
    }

    public class ListOrgRolesRequest : Request
    {
    }

    public class OrganizersRequest : PagedRequest
    {
        public DateTime? RoleDate { get; set; }
        public string Filter { get; set; }
    }

    public class TypeGroupsRequest : Request
    {
    }

    public class TypesRequest : PagedRequest
    {
    }
}
