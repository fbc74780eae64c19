/*
 * Adds the request code, type, error text and empty flag to the TargetPricesFields row.
 */
using Efir.DataHub.Models.Models.Forecast;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class TargetPricesFieldsEx : TargetPricesFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Keyed by instrument; a null fintoolid gives 0.
		/// </summary>
		public long GetSecondaryId() => fintoolid ?? 0;		
		#endregion IRequestedCode		
	}
}
