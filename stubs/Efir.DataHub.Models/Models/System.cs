// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;

namespace Efir.DataHub.Models.Models.System
{
    public enum ObjectType
    {
        System,
        Command,
        Function,
        Template,
    }

    public class PingResponse
    {
        public DateTime UtcNow { get; set; }
        public string ModelsVersion { get; set; }
    }
}
