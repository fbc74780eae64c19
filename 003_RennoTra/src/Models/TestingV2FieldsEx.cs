/*
 * Same request wrapper as TestingFieldsEx, but over the Sppi version 2 testing row.
 */
using Efir.DataHub.Models.Models.Sppi;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Version 2 testing row keyed by instrument id.
	/// </summary>
	public class TestingV2FieldsEx : TestingV2Fields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// The base id here is spelled fintoolid, not fintoolId as in version 1, and is returned
		/// without a fallback.
		/// </summary>
		public long GetSecondaryId() => fintoolid;
		#endregion IRequestedCode		
	}
}
