/*
 * Adds a nullable FintoolId that stays on the request object but is never serialized into its
 * JSON.
 */
using Efir.DataHub.Models.Requests.V2.Bond;
 using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class DateOptionsTableRequestEx : DateOptionsTableRequest
    {
        [JsonIgnore]
        public long? FintoolId { get; set; }
    }
}
