/*
 * Describes one stress scenario: four shift sizes for state bonds, corporate bonds, currency and
 * index, plus two string-keyed revaluation tables.
 */
using System.Collections.Generic;

namespace BridaZo.Common.StressCalculator
{
    public class ScenarioModel
    {
        public double StateBondGrowth { get; set; }

        public double CorporateBondGrowth { get; set; }

        public double CurrencyFall { get; set; }

        public double IndexFall { get; set; }

        public Dictionary<string, double> Revaluation { get; set; }

        public Dictionary<string, double> PfiRevaluation { get; set; }
    }
}
