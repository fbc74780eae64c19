/*
 * Holds the settings shared by the organizer-by-identifiers requests: the codes and where they are
 * read from, the coverage and role filters, the selected fields, the header style and the output
 * placement. Each subclass fixes CacheType, and that decides IsInstruments.
 */
using Efir.DataHub.Models.Models;
using RennoTra.Caches;
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RennoTra.Models
{
	public abstract class BaseOrganizersByIdsSettings: BaseSettings, IFullHeader, IObjectsAddressSettings, IOutput
	{
		#region ICompaniesAddress,IInstrumentsAddress
		
		public string CodesAddress { get; set; }

		/// <summary>
		/// The parsed codes that go with the sheet reference in CodesAddress.
		/// </summary>
		public TypedId[] Codes { get; set; }
		#endregion

		#region Settings
		[Description("Полнота покрытия")]
		public CoverType CoverType { get; set; }

		[Description("Роли")]
		public GenericAddressSettings Roles { get; set; }
		public long[] RoleIds { get; set; }

		/// <summary>
		/// False only for CompaniesCache; for example, the fintool-based subclass returns
		/// FintoolCache, so this is true there.
		/// </summary>
		public bool IsInstruments => CacheType != CacheType.CompaniesCache;
		public bool IsDfa { get; set; }
		#endregion

		#region IFieldsSettings
		public string[] SelectedFields { get; set; }
		#endregion

		#region ICommandSettings
		public (Type CommandType, Type DependentCommand) CommandTypes { get; set; }
		#endregion
		#region IFullHeader
		public string SelectedFieldsAddress { get; set; }
		#endregion

		#region IDefaultHeaderSettings
		public bool? WithTooltips { get; set; }
		public HeaderTypes? HeaderType { get; set; }
		public HeaderCaseEnum? HeaderCase { get; set; }
		#endregion

		#region IOnSheetSettings
		public string FirstCellAddress { get; set; }

		public bool? NewSheet { get; set; }
		#endregion

		#region cmd
		/// <summary>
		/// Delegates cannot go through JSON, so this one is kept out of saved settings.
		/// </summary>
		[JsonIgnore]
		public Action RolesDictionary { get; set; }
		#endregion

		public abstract CacheType CacheType { get; }
	}
}
