/*
 * Adds a FintoolId that stays on the request but is left out of the serialized body.
 */
using Efir.DataHub.Models.Requests.V2.Risk;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class PfiParamsRequestEx : PfiParamsRequest
    {
        [JsonIgnore]
        public long FintoolId { get; set; }
    }
}
