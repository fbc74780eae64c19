/*
 * Extends OrganizersFields with request-tracking members and the same organisation, INN,
 * instrument, ISIN, role and guarantee display columns as OrganizersByFininstIdFieldsEx. Through
 * IOrganizersBy it gives callers one way to read role, institution and instrument ids from either
 * row type.
 */
using Efir.DataHub.Models.Models.Info;
using System.ComponentModel;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OrganizersByFintoolIdEx : OrganizersFields, IRequestedCode, IOrganizersBy
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Unlike the fininstid-based variant, this class is keyed by instrument: a null fintoolid
		/// yields 0.
		/// </summary>
		public long GetSecondaryId() => fintoolid ?? 0;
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
		/// These explicit implementations pass the inherited nullable ids through unchanged,
		/// including nulls.
		/// </summary>
		long? IOrganizersBy.id_org_role => id_org_role;
		long? IOrganizersBy.fininstid => fininstid;
		long? IOrganizersBy.fintoolid => fintoolid;
		#endregion IOrganizersBy
	}
}
