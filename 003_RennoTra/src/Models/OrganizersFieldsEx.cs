/*
 * Extends OrganizersByFininstIdFields with request-tracking members, a caller-supplied string ID,
 * a read-only RoleId and an attached Company. The two constructors copy an existing row into a new
 * instance. The by-fininstid overload copies three more fields than the plain OrganizersFields
 * overload.
 */
using Efir.DataHub.Models.Models.Info;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OrganizersFieldsEx : OrganizersByFininstIdFields, IRequestedCode
	{
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by institution; a null fininstid gives 0.
		/// </summary>
		public long GetSecondaryId() => fininstid ?? 0;
		#endregion IRequestedCode		

		public string ID { get; set; }
		/// <summary>
		/// RoleId is a read-only alias for id_org_role, so it changes whenever id_org_role is set.
		/// </summary>
		public long? RoleId => id_org_role;
		/// <summary>
		/// This constructor does not fill Company; it stays null until assigned.
		/// </summary>
		public EmitentsFieldsEx Company { get; set; }

		public OrganizersFieldsEx()
		{
		}

		/// <summary>
		/// This overload copies only fininstid, fintoolid, id_org_role and note; fintooltype,
		/// status and begdistdate keep their defaults.
		/// </summary>
		public OrganizersFieldsEx(Efir.DataHub.Models.Models.Info.OrganizersFields row, string id)
		{
			this.ID = id;
			fininstid = row.fininstid;
			fintoolid = row.fintoolid;
			id_org_role = row.id_org_role;
			note = row.note;
		}

		public OrganizersFieldsEx(Efir.DataHub.Models.Models.Info.OrganizersByFininstIdFields row, string id)
		{
			this.ID = id;
			// The four shared fields are read through an OrganizersFields view of the row. Those
			// casts determine which member is read.
			fininstid = ((Efir.DataHub.Models.Models.Info.OrganizersFields)row).fininstid;
			fintoolid = ((Efir.DataHub.Models.Models.Info.OrganizersFields)row).fintoolid;
			id_org_role = ((Efir.DataHub.Models.Models.Info.OrganizersFields)row).id_org_role;
			note = ((Efir.DataHub.Models.Models.Info.OrganizersFields)row).note;
			// These three fields exist only on the by-fininstid row, so only this overload copies
			// them.
			fintooltype = row.fintooltype;
			status = row.status;
			begdistdate = row.begdistdate;
		}
	}
}
