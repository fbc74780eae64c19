/*
 * Gives a TelemetryItem a ROWID so it can serve as an IBaseSqliteModel.
 */
using Efir.DataHub.Models.Requests.V2.System;
using Newtonsoft.Json;

namespace RennoTra.Models
{
	public class TelemetryItemEx : TelemetryItem, IBaseSqliteModel
	{
		/// <summary>
		/// JsonIgnore keeps ROWID out of the item's JSON form.
		/// </summary>
		[JsonIgnore]
		public long ROWID { get; set; }
	}
}
