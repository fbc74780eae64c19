/*
 * Holds the organizer settings for a company-based request. Here CacheType is CompaniesCache, so
 * IsInstruments is false. It adds role, date range, issue date and language value addresses.
 */
using RennoTra.Caches;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public class OrganizersByFininstIdsSettings: BaseOrganizersByIdsSettings, ICompaniesAddress
	{
		#region cmd
		[JsonIgnore]
		public Action InstrumentByCompanyFieldsCmd { get; set; }

		[JsonIgnore]
		public Action DfaInstrumentByCompanyFieldsCmd { get; set; }
		#endregion
		public override CacheType CacheType => CacheType.CompaniesCache;

		[Description("Роль организации")]
		public ValueAddress<long?> RoleId { get; set; }

		[Description("Дата начала")]
		public ValueAddress<DateTime?> StartDate { get; set; }

		[Description("Дата окончания")]
		public ValueAddress<DateTime?> EndDate { get; set; }

		[Description("Дата выпуска")]
		public ValueAddress<DateTime?> IssueDate { get; set; }

		[Description("Язык")]
		public ValueAddress<Language> Lang { get; set; }
	}
}
