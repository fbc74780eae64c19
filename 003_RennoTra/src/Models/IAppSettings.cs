/*
 * Application settings read through getters: host list, site and documentation addresses, timeout
 * and flags; the four defaults below also take setters.
 */
using System.Collections.Generic;

namespace RennoTra.Models
{
    public interface IAppSettings
    {
        bool ActualDaysInMonth { get; }
        bool AsyncServerCalls { get; }
        bool SendTelemetry { get; }
        List<string> DataHubHosts { get; }
        string BridazoSiteUrl { get; }
        string DocumentationBaseUrl { get; }
        /// <summary>
        /// Nullable, so an unset timeout differs from zero.
        /// </summary>
        int? TimeoutSeconds { get; }
        bool? WithTooltipsDefault { get; set; }
        HeaderCaseEnum? HeaderCaseDefault { get; set; }
        HeaderTypes? HeaderTypeDefault { get; set; }
        TestPerfomanceMode? TestPerfomance { get; set; }
    }
}
