/*
 * Application settings read from JSON. The nullable header defaults stay null only until
 * AddinSettings.FromFile fills them in.
 */
using System.Collections.Generic;

namespace RennoTra.Models
{
	public class AppSettings : IAppSettings
	{
		public List<string> DataHubHosts { get; set; } = new List<string>();
		public bool ActualDaysInMonth { get; set; }
		public bool AsyncServerCalls { get; set; }
		/// <summary>
		/// Telemetry is on unless the file sets it to false.
		/// </summary>
		public bool SendTelemetry { get; set; } = true;
		public string BridazoSiteUrl { get; set; }
		public string DocumentationBaseUrl { get; set; }
		/// <summary>
		/// Nullable, so a missing value is kept apart from any number the file gives.
		/// </summary>
		public int? TimeoutSeconds { get; set; }

		public bool? WithTooltipsDefault { get; set; }
		public HeaderCaseEnum? HeaderCaseDefault { get; set; }
		public HeaderTypes? HeaderTypeDefault { get; set; }
		public string DatabasePath { get; set; }

		public TestPerfomanceMode? TestPerfomance { get; set; }
	}
}
