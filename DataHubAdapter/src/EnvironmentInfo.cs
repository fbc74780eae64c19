/*
 * Pairs an operating system string with add-in info, both exposed as public fields.
 */
using Efir.DataHub.Models.Requests.V2.System;

namespace DataHubAdapter
{
    public class EnvironmentInfo
    {
        public string Os;
        public StatisticsExcelAddinInfo Info;
    }
}
