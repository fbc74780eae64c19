/*
 * Adds request-tracking members to the Risk OptionValuesFields row, along with its own nullable
 * IdIss and a string Id.
 */
using Efir.DataHub.Models.Models.Risk;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class OptionValuesFieldsEx : Efir.DataHub.Models.Models.Risk.OptionValuesFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Draws on IdIss, declared just below, so an unset IdIss yields a secondary id of 0.
		/// </summary>
		public long GetSecondaryId() => IdIss ?? 0;
		public long? IdIss { get; set; }
		public string Id { get; set; }
		#endregion IRequestedCode		
	}
}
