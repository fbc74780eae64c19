/*
 * Holds the organizer settings for an instrument-based request. Here CacheType is FintoolCache, so
 * IsInstruments is true.
 */
using RennoTra.Caches;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class OrganizersByFintoolIdsSettings: BaseOrganizersByIdsSettings, IInstrumentsAddress
	{
		#region cmd
		[JsonIgnore]
		public Action CompanyByInstrumentFieldsCmd { get; set; }

		[JsonIgnore]
		public Action DfaCompanyByInstrumentFieldsCmd { get; set; }
		#endregion

		public override CacheType CacheType => CacheType.FintoolCache;

		[Description("Тип запроса")]
		public int? RequestTypeId { get; set; }

		[Description("Тип результата")]
		public int? ResultTypeId { get; set; }
	}
}
