/*
 * Declares asynchronous indicator queries: index constituents over an optional date span, a
 * filtered list, risk-free rates for one curve code and rates for a curve at given terms.
 */
using Efir.DataHub.Models.Models.Indicator;
using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	public interface IIndicatorApi
    {
		Task<IQueryResult<IEnumerable<ConstituentFields>>> ConstituentsAsync(IEnumerable<long> fintoolids, DateTime? dtFrom, DateTime? dtTo);

		Task<IQueryResult<IEnumerable<ListFields>>> ListAsync(string filter);

		Task<IQueryResult<IEnumerable<RiskFreeFields>>> RiskFreeAsync(DateTime date, string curveCode, int numDecimals = 4, RiskDateType dateType = RiskDateType.TradeDate);

		/// <summary>
		/// Both rate queries default to four decimals and to RiskDateType.TradeDate; this one also
		/// takes a terms array and two flags that default to true.
		/// </summary>
		Task<IQueryResult<IEnumerable<CurveRatesEx>>> CurveRatesExtAsync(DateTime date, CurveType curveCode, double[] terms, int numDecimals = 4, bool pointType = true, bool curveType = true, RiskDateType dateType = RiskDateType.TradeDate);
	}
}
