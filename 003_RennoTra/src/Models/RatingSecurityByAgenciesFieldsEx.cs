/*
 * Security ratings by agency, extended with the request fields.
 */
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Keyed by instrument: GetSecondaryId returns FintoolId as is, without a null fallback.
	/// </summary>
	public class RatingSecurityByAgenciesFieldsEx : RatingSecurityByAgenciesFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public long GetSecondaryId() => FintoolId;
		#endregion IRequestedCode		
	}
}
