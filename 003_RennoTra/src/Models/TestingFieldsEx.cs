/*
 * Wraps an Sppi testing row with the request fields so it can be returned for a requested
 * instrument code.
 */
using Efir.DataHub.Models.Models.Sppi;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Testing row keyed by the non-nullable instrument id.
	/// </summary>
	public class TestingFieldsEx : TestingFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// fintoolId needs no fallback, unlike the nullable ids mapped with ?? 0 in other models.
		/// </summary>
		public long GetSecondaryId() => fintoolId;
		#endregion IRequestedCode		
	}
}
