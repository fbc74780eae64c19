/*
 * Adds the request fields to the Solvency security rating row. The alias below fixes the base
 * class to the Solvency type even though the Rating namespace is also imported.
 */
using Efir.DataHub.Models.Models.Solvency;
using RatingAggSecurityFields = Efir.DataHub.Models.Models.Solvency.RatingAggSecurityFields;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Aggregated security rating, keyed by instrument id.
	/// </summary>
	public class RatingAggSecurityFieldsEx : RatingAggSecurityFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Uses FintoolId directly, with no fallback.
		/// </summary>
		public long GetSecondaryId() => FintoolId;
		#endregion IRequestedCode		
	}
}
