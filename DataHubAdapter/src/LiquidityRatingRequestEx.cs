/*
 * Liquidity rating request with a single-instrument view over its string ids list; that view is
 * kept out of the JSON.
 */
using System.Linq;
using Efir.DataHub.Models.Requests.V2.Risk;
using Newtonsoft.Json;

namespace DataHubAdapter
{
    public class LiquidityRatingRequestEx : LiquidityRatingRequest
    {
        [JsonIgnore]
        public long fintoolId
        {
            // Reads the first id as a number, so ids ["123","456"] gives 123, while an empty list
            // or a non-numeric first id gives 0. Setting 7 replaces the whole list with ["7"].
            get => long.TryParse(ids.FirstOrDefault() ?? "0", out long value) ? value : 0L;
            set => ids = new[] {value.ToString()};
        }
    }
}
