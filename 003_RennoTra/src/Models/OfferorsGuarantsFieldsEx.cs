/*
 * Adds the request code, type, error text and empty flag to the OfferorsGuarantsFields row.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OfferorsGuarantsFieldsEx : OfferorsGuarantsFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// The secondary id is the inherited fintoolId, non-nullable and returned directly.
		/// </summary>
		public long GetSecondaryId() => fintoolId;
		#endregion IRequestedCode		
	}
}
