/*
 * Adds an instrument id and a typed id to the fair value request, both left out of its JSON
 * serialization.
 */
using System;
using Efir.DataHub.Models.Models;
using Efir.DataHub.Models.Requests.V2.Risk;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class FairValueRequestEx : FairValueRequest
    {
        [JsonIgnore]
        public long fintoolId { get; set; }
        [JsonIgnore]
        public TypedId TypedId { get; set; }
    }
}
