// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Expressions
{
    public class And
    {
    }

    public class Filter
    {
        public And Where { get; set; }
        public string[] Columns { get; set; }
        public List<Join> Joins { get; set; }
    }

    public class Join
    {
    }

    public class JoinSelectFields : IFields
    {
        public Join TypedId { get; set; }
    }
}
