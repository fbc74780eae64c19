/*
 * Report request extended with a FininstId that carries no JsonIgnore attribute.
 */
using Efir.DataHub.Models.Requests.V2.Emitent;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class MsfoReportRequestEx : MsfoReportRequest
    {
        public long FininstId { get; set; }
    }
}
