/*
 * Login request that carries an app string excluded from the serialized JSON body.
 */
using Efir.DataHub.Models.Requests.V2.Account;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    internal class LoginRequestExtended : LoginRequest
    {
        [JsonIgnore]
        public string app { get; set; }
    }
}
