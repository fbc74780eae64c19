/*
 * Adds request-tracking members and a settable FintoolId to the PfiParamsResponse.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class PfiParamsResponseEx : PfiParamsResponse, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public long FintoolId { get; set; }
		/// <summary>
		/// Returns the class's own FintoolId, which stays 0 until something assigns it.
		/// </summary>
		public long GetSecondaryId() => FintoolId;
		#endregion IRequestedCode		
	}
}
