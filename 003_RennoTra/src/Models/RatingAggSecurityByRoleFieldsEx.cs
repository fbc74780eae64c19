/*
 * Gives a Solvency security rating by role the request fields, so the row answers a requested code
 * and links to its instrument.
 */
using Efir.DataHub.Models.Models.Solvency;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Aggregated security rating by role, keyed by instrument id.
	/// </summary>
	public class RatingAggSecurityByRoleFieldsEx : RatingAggSecurityByRoleFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// FintoolId converts straight to long, so no null fallback is needed.
		/// </summary>
		public long GetSecondaryId() => FintoolId;
		#endregion IRequestedCode		
	}
}
