/*
 * Adds request-tracking members to ScoringExtFields, along with two-dimensional decimal arrays for
 * transformed coefficients, forecast balances and forecast coefficients, and a one-dimensional
 * array of forecast horizons.
 */
using Efir.DataHub.Models.Models.Emitent;
using Efir.DataHub.Models.Models.Rating;
using RennoTra.Caches;
using RennoTra.EfirFunctions;

namespace RennoTra.Models
{	
	public class ScoringExtFieldsEx : ScoringExtFields, IRequestedCode
	{		
		#region IRequestedCode
		public bool IsEmpty { get; set; }
		/// <summary>
		/// The arrays start null, and nothing here ties their sizes to one another.
		/// </summary>
		public decimal[,] transformedCoef { get; set; }
		public decimal[,] forecastsBalance { get; set; }
		public decimal[,] forecastsCoef { get; set; }
		public decimal[] forecastsHorizon { get; set; }
		public string RequestedCode { get; set; }
		public string RequestedType { get; set; }
		public string RequestedCodeError { get; set; }
		/// <summary>
		/// Returns the inherited fininstid without a null fallback.
		/// </summary>
		public long GetSecondaryId() => fininstid;
		#endregion IRequestedCode		
	}
}
