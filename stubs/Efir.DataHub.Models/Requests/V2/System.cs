// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.System
{
    public class StatisticsExcelAddinInfo : StatisticsInfo
    {
        public string Framework { get; set; }
        public string Office { get; set; }
        public string AppInfo { get; set; }
    }

    public class StatisticsExcelAddinRequest : Request
    {
        public string Login { get; set; }
        public string Os { get; set; }
        public StatisticsExcelAddinInfo Info { get; set; }
    }

    public class StatisticsInfo
    {
    }

    public class TelemetryRequest : Request
    {
        public IEnumerable<object> TelemetryItems { get; set; }
    }
}
