/*
 * Evaluates the OFZ G-curve published for one date at a given term and returns both curve values,
 * g and y, in a point type the caller chooses.
 */
using System;
using System.Threading.Tasks;
using Efir.DataHub.Models.Models.BridaZo;
using Efir.DataHub.Models.Requests.V2.BridaZo;
using RennoTra.Log;
using DataHubAdapter;
using BridaZo.Common.GCurve;

namespace RennoTra.Providers
{
	public class GCurveProvider : IGCurveProvider
	{
		private readonly IBridaZoApi _api;
		private readonly IAddInLogger _logger;

		public GCurveProvider(IBridaZoApi api, IAddInLogger logger)
		{
			_api = api;
			_logger = logger;
		}

		/// <summary>
		/// Days are converted to years on a 365-day basis, so 730 days gives 2.0. A failed curve
		/// call is logged and returns default, which is null for class types, and NaN results
		/// become 0.
		/// </summary>
		public async Task<T> GetValues<T>(DateTime date, double days)
			where T : IGCurvePoint, new()
		{
			var getCurveResult = await _api.GCurveAsync(new GCurveOFZRequest
			{
				Date = date
			});
			if (getCurveResult.Unsuccessful(_logger, nameof(GetValues)))
				return default;
			var gCurveParams = new GCurveParams(getCurveResult.Value);
			var g = GCurveCalculator.CalcGVal(days / 365d, gCurveParams);
			var y = GCurveCalculator.CalcGofzVal(days / 365d, gCurveParams);
			var result = new T
			{
				g = double.IsNaN(g) ? 0 : (decimal)g,
				y = double.IsNaN(y) ? 0 : (decimal)y
			};

			return result;
		}
	}
}
