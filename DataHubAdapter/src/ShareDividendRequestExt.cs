using Newtonsoft.Json;
using Efir.DataHub.Models.Requests.V2.Info;

namespace DataHubAdapter
{
    public class ShareDividendRequestExt : ShareDividendRequest
    {
        [JsonIgnore]
        public int? Id { get; set; }
    }
}
