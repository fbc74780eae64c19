// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using Efir.DataHub.Models.Models;

namespace Efir.DataHub.Models.Models.Sppi
{
    public class CovenantV2Fields : IFields
    {
        public int id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
    }

    public class CriterionV2Fields : IFields
    {
        public int id { get; set; }
    }

    public class ParamV2Fields : IFields
    {
        public int id { get; set; }
    }

    public class ParamValueFields : IFields
    {
        public long fintoolId { get; set; }
    }

    public class TestingCriteriaCheck
    {
        public int id { get; set; }
        public string result { get; set; }
    }

    public class TestingFields : IFields
    {
        public TestingCriteriaCheck[] criteriaCheck { get; set; }
        public long fintoolId { get; set; }
    }

    public class TestingV2Fields : IFields
    {
        public long fintoolid { get; set; }
    }
}
