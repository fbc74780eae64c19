/*
 * HistoryRequest with a fintool id and a code that are excluded from JSON serialization.
 */
using System;
using Efir.DataHub.Models.Requests.V2.Archive;
using Newtonsoft.Json;

namespace DataHubAdapter
{
	public class HistoryRequestEx : HistoryRequest
	{
		[JsonIgnore]
		public long? FintoolId { get; set; }

		[JsonIgnore]
		public TypedId Code { get; set; }
	}
}
