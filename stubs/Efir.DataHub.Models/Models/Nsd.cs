// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Nsd
{
    public class CommonDataFields : IFields
    {
        public long? fintoolid { get; set; }
    }

    public class NsdEmitentsFields : IFields
    {
        public long? fininstid { get; set; }
    }
}
