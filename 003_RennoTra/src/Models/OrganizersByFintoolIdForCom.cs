/*
 * Holds a standalone organiser record, not derived from any row type: an instrument id, role id,
 * note and institution id, together with request-tracking members.
 */
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{
	public class OrganizersByFintoolIdForCom : IRequestedCode
	{
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by instrument: a null fintoolid gives 0.
		/// </summary>
		public long GetSecondaryId() => fintoolid ?? 0;
		#endregion IRequestedCode

		public long? fintoolid { get; set; }
		public long? RoleId { get; set; }
		public string note { get; set; }
		public long? fininstid { get; set; }
	}
}
