/*
 * Attaches requested-code bookkeeping to a risk-namespace rule row so it can answer a request.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	/// <summary>
	/// Liquidity rule row keyed by instrument id.
	/// </summary>
	public class RuleHlaFieldsEx : RuleHlaFields, IRequestedCode
	{		
		#region IRequestedCode
		/// <summary>
		/// Nothing in this class sets these, so the code that builds the row must fill them.
		/// </summary>
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		public long GetSecondaryId() => fintoolId;
		#endregion IRequestedCode		
	}
}
