using Efir.DataHub.Models.Discriminators;
using RennoTra.Caches;
using Newtonsoft.Json;
using System;

namespace RennoTra.Models
{
	/// <summary>
	/// Organizer lookup keyed by company ids. CompaniesCache is the one cache type that makes
	/// IsInstruments false.
	/// </summary>
	public class OrganizersByFininstIdsSettings: BaseOrganizersByIdsSettings, ICompaniesAddress
	{
		#region cmd
		/// <summary>
		/// Command hooks are runtime-only and excluded from JSON.
		/// </summary>
		[JsonIgnore]
		public Action InstrumentByCompanyFieldsCmd { get; set; }

		[JsonIgnore]
		public Action DfaInstrumentByCompanyFieldsCmd { get; set; }
		#endregion
		public override CacheType CacheType => CacheType.CompaniesCache;
	}
}
