/*
 * Adds the request code, type, error text and empty flag to the NsdEmitentsFields row.
 */
using Efir.DataHub.Models.Models.Nsd;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class NsdEmitentsFieldsEx : NsdEmitentsFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// A null fininstid becomes 0, so a row without an institution id still yields a plain
		/// long.
		/// </summary>
		public long GetSecondaryId() => fininstid ?? 0;
		#endregion IRequestedCode		
	}
}
