/*
 * Adds the request code, type, error text and empty flag to the NominalCurrencyResponse.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class NominalCurrencyResponseEx : NominalCurrencyResponse, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Every instance reports a secondary id of 0, whatever the response holds.
		/// </summary>
		public long GetSecondaryId() => 0;
		#endregion IRequestedCode		
	}
}
