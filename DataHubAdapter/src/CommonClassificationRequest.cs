/*
 * Paged request with a start date, an optional end date and a filter string; idCodes stays on the
 * object but is left out of the JSON.
 */
using Efir.DataHub.Models.Requests.V2;
using Newtonsoft.Json;
using System;

namespace DataHubAdapter
{
    public class CommonClassificationRequest : PagedRequest
    {
        public DateTime dateFrom { get; set; }

        public DateTime? dateTo { get; set; }

        public string filter { get; set; }

        [JsonIgnore]
        public string[] idCodes { get; set; }
    }
}
