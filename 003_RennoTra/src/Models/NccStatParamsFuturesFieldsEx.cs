/*
 * Adds the request code, type, error text and empty flag to the NccStatParamsFuturesFields row.
 */
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class NccStatParamsFuturesFieldsEx : NccStatParamsFuturesFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// The secondary id is the inherited fintoolId, a non-nullable value returned as it is.
		/// </summary>
		public long GetSecondaryId() => fintoolId;
		#endregion IRequestedCode		
	}
}
