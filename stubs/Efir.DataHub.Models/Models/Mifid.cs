// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Mifid
{
    public class TradeFiltersFields : IFields
    {
        public string code { get; set; }
        public long fintoolId { get; set; }
    }

    public class TradeStatStartDatesFields : IFields
    {
        public long fintoolId { get; set; }
        public string code { get; set; }
    }

    public class TradeStatsAggregatedFields : IFields
    {
        public string code { get; set; }
        public long fintoolId { get; set; }
    }

    public class TradeStatsByDaysFields : IFields
    {
        public long fintoolId { get; set; }
        public string code { get; set; }
    }
}
