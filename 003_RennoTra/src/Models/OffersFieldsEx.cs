/*
 * Adds request-tracking members plus its own nullable id_fintool and id_offer to the OffersFields
 * row.
 */
using Efir.DataHub.Models.Models.Bond;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OffersFieldsEx : OffersFields, IRequestedCode
	{		
		public bool IsEmpty { get; set; }
		public long? id_fintool { get; set; }
		public long? id_offer { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Uses the class's own id_fintool rather than an inherited id; null gives 0.
		/// </summary>
		public long GetSecondaryId() => id_fintool ?? 0;
	}
}
