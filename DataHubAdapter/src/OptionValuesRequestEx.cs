/*
 * Option values request with a nullable IdIss kept on the object but excluded from JSON.
 */
using Newtonsoft.Json;
using Efir.DataHub.Models.Requests.V2.Risk;

namespace DataHubAdapter
{
    public class OptionValuesRequestEx : OptionValuesRequest
    {
        [JsonIgnore]
        public long? IdIss { get; set; }
    }
}
