// Stand-in for the DataHub service's model package (Efir.DataHub.Models), which its maker does not serve:
// only the types and members that the project uses, written from the project's callers.
using System;
using System.Collections.Generic;
using Efir.DataHub.Models.Requests.V2;

namespace Efir.DataHub.Models.Requests.V2.Sppi
{
    public class CovenantListRequest : Request
    {
        public string Filter { get; set; }
    }

    public class ParamValueRequest : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime CalcDate { get; set; }
        public DateTime? ActualDate { get; set; }
    }

    public class TestingV2Request : Request
    {
        public long[] FintoolIds { get; set; }
        public DateTime CalcDate { get; set; }
        public DateTime? ActualDate { get; set; }
        public IEnumerable<int> TestCriteriaIds { get; set; }
    }
}
