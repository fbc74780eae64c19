using Efir.DataHub.Models.Requests.V2.Emitent;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class RsbuReportRequestEx : RsbuReportRequest
    {
        [JsonIgnore]
        public long FininstId { get; set; }
    }
}
