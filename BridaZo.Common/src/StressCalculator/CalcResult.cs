/*
 * Pairs string-keyed totals with a sequence of scenarios; both setters are internal.
 */
using System.Collections.Generic;

namespace BridaZo.Common.StressCalculator
{
    public class CalcResult
    {
        public Dictionary<string, double> Totals { get; internal set; }

        public IEnumerable<ScenarioModel> Scenario { get; internal set; }
    }
}
