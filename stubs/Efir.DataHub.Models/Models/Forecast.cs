// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Forecast
{
    public class AnalystsFields : IFields
    {
        public string name_rus { get; set; }
    }

    public class EmitentsFields : IFields
    {
        public long? fininstid { get; set; }
        public string shortname_rus { get; set; }
    }

    public class MarketMakersFields : IFields
    {
        public int id { get; set; }
    }

    public class PriceConsensusFields : IFields
    {
        public long? fintoolid { get; set; }
    }

    public class SecuritiesFields : IFields
    {
        public string fullname { get; set; }
        public string name { get; set; }
        public long? fintoolid { get; set; }
    }

    public class TargetPricesFields : IFields
    {
        public long? fintoolid { get; set; }
    }
}
