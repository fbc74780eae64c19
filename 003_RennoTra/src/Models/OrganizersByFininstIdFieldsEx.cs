/*
 * Extends OrganizersByFininstIdFields with request-tracking members and display columns for
 * organisation name, INN, instrument name, ISIN, role name and guarantee amount. It also
 * implements IOrganizersBy, so code written against that interface can read the role, institution
 * and instrument ids. OrganizersByFintoolIdEx exposes those same ids in the same way from a
 * different base row.
 */
using Efir.DataHub.Models.Models.Info;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OrganizersByFininstIdFieldsEx : OrganizersByFininstIdFields, IRequestedCode, IOrganizersBy
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by institution: a null fininstid yields 0.
		/// </summary>
		public long GetSecondaryId() => fininstid ?? 0;
		[Description("Краткое наименование организации (рус.)")]
		public string OrgName { get; set; }
		[Description("ИНН")]
		public string INN { get; set; }
		[Description("Короткое имя инструмента")]
		public string FintoolName { get; set; }
		[Description("ISIN код инструмента")]
		public string ISIN { get; set; }
		[Description("Символьный идентификатор роли")]
		public string RoleName { get; set; }
		[Description("Полнота гарантии")]
		public string GuaranteeAmount { get; set; }
		#endregion IRequestedCode		

		#region IOrganizersBy
		/// <summary>
		/// These are explicit implementations that forward to the inherited id fields, so they can
		/// be reached only through an IOrganizersBy reference.
		/// </summary>
		long? IOrganizersBy.id_org_role => id_org_role;
		long? IOrganizersBy.fininstid => fininstid;
		long? IOrganizersBy.fintoolid => fintoolid;
		#endregion IOrganizersBy
	}
}
