// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using Efir.DataHub.Models.Models.Affiliates;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Affiliates
{
    public class CompanyGroupChainsRequest : Request
    {
        public CompanyGroupsResultTypeAffilates? ResultTypeId { get; set; }
        public string[] MemberInns { get; set; }
        public DateTime? ActualDate { get; set; }
        public StopWhen? StopWhen { get; set; }
        public int? MinSharePart { get; set; }
        public bool UseManagementRelations { get; set; }
    }

    public class CompanyGroupsRequest : PagedRequest
    {
        public CompanyGroupsResultTypeAffilates? ResultTypeId { get; set; }
        public int[] GroupIds { get; set; }
        public DateTime? ActualDate { get; set; }
    }

    public class CompanyGroupRelationsRequest : PagedRequest
    {
        public CompanyGroupsResultTypeAffilates? ResultTypeId { get; set; }
        public DateTime? ActualDate { get; set; }
    }

    public class ListRequest : Request
    {
        public DateTime ActualDate { get; set; }
    }

    public class ReportsRequest : Request
    {
    }
}
