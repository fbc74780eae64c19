// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Affiliates
{
    public class CompanyGroupRelationsFields : IFields
    {
        public CompanyGroupRelationsMember parent { get; set; }
        public CompanyGroupRelationsMember child { get; set; }
    }

    public class CompanyGroupRelationsMember
    {
        public long? sparkId { get; set; }
        public string inn { get; set; }
        public string ogrn { get; set; }
        public long? fininstId { get; set; }
        public string short_name { get; set; }
    }

    public enum CompanyGroupsResultTypeAffilates
    {
        ListOfCompanyGroupsMembers,
        InGroupsOnDate,
        Operational,
    }

    public class ListFields : IFields
    {
        public long? affiliates_id { get; set; }
        public long? affiliates_type_id { get; set; }
    }

    public class ReportsFields : IFields
    {
        public long? fininstId { get; set; }
    }

    public enum StopWhen
    {
        Sole,
        Limit20Pct = 1,
        NoMore,
        NotConsolidated,
        EndOfRelations,
    }

    public class TypesFields : IFields
    {
        public long? affiliates_type_id { get; set; }
    }
}
