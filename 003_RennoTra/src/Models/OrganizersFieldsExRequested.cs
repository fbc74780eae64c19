/*
 * Adds request-tracking members and a role name column to the Info OrganizersFields row.
 */
using System.ComponentModel;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OrganizersFieldsExRequested : Efir.DataHub.Models.Models.Info.OrganizersFields
		, IRequestedCode
	{
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public bool IsEmpty { get; set; }
		[Description("Наименование роли")]
		public string RoleName { get; set; }

		/// <summary>
		/// Keyed by instrument; a null fintoolid gives 0.
		/// </summary>
		public long GetSecondaryId() => fintoolid ?? 0;
	}
}
