/*
 * Gives a Solvency company rating row the request fields, so it can be returned for a requested
 * code and tied to a company.
 */
using Efir.DataHub.Models.Models.Solvency;
using RatingAggCompanyFields = Efir.DataHub.Models.Models.Solvency.RatingAggCompanyFields;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Aggregated company rating keyed by company id.
	/// </summary>
	public class RatingAggCompanyFieldsEx : RatingAggCompanyFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// FininstId converts straight to long, so no null fallback is needed here.
		/// </summary>
		public long GetSecondaryId() => FininstId;
		#endregion IRequestedCode		
	}
}
