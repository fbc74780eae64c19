/*
 * Adds the request code, type, error text and empty flag to the NccMarketRiskFields row.
 */
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class NccMarketRiskFieldsEx : NccMarketRiskFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Returns the inherited fintoolid directly; with no null fallback, it is a non-nullable
		/// value.
		/// </summary>
		public long GetSecondaryId() => fintoolid;
		#endregion IRequestedCode		
	}
}
