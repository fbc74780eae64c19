// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;

namespace Efir.DataHub.Models.Expressions
{
    public class And
    {
        public IEnumerable<string> Conditions { get; set; }
        public And(IEnumerable<string> conditions) { Conditions = conditions; }
    }

    public class Filter
    {
        public And Where { get; set; }
        public string[] Columns { get; set; }
        public List<Join> Joins { get; set; }
        public string Expression { get; set; }
        public Filter(string expression) { Expression = expression; }
    }

    public class Join
    {
    }

    public static class JoinSelectFields
    {
        public static Join TypedId { get; } = new Join();
    }
}
