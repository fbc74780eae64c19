using RennoTra.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DataHubAdapter
{
	/// <summary>
	/// Contract for trade statistics per instrument, including filters, start dates and volumes.
	/// </summary>
	public interface IMifidApi
	{
		/// <summary>
		/// Method returns trade filters for Mifid statistics.
		/// </summary>
		/// <param name="fintoolIds">List of "fintoolId" (Instrument identifier) of the traded instrument(s).</param>
		/// <param name="tradeDateStart">Start trade date.</param>
		/// <param name="tradeDateEnd">End date to get statistics (optional).</param>
		/// <param name="actualOnDate">Information on this date will be provided (optional).</param>
		/// <returns>List of filters by days.</returns>
		Task<IQueryResult<IEnumerable<TradeFiltersFieldsEx>>> GetTradeFiltersAsync(IEnumerable<long> fintoolIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null);

		/// <summary>
		/// Returns information about the first transaction of each instrument.
		/// </summary>
		/// <param name="fintoolIds">List of "fintoolId" (Instrument identifier) of the traded instrument(s).</param>
		/// <returns>List of first transactions.</returns>
		Task<IQueryResult<IEnumerable<TradeStatStartDatesFieldsEx>>> GetTradeStatStartDatesAsync(IEnumerable<long> fintoolIds);

		/// <summary>
		/// Aggregate trading volume statistics for a period.
		/// </summary>
		/// <param name="fintoolIds">List of "fintoolId" (Instrument identifier) of the traded instrument(s).</param>
		/// <param name="tradeDateStart">Start trade date.</param>
		/// <param name="tradeDateEnd">End date to get statistics (optional).</param>
		/// <param name="actualOnDate">Information on this date will be provided (optional).</param>
		/// <param name="tradeGroupCode">Instrument sector type code:
		///     <para>0 – Shares (default);</para>
		///     <para>1 – Bonds.</para>
		/// </param>
		/// <param name="useFilters">Whether to apply filters to trades (optional).
		///     <para>False – ignore filtering results (default);</para>
		///     <para>True – take filtering results into account.</para>
		/// </param>
		/// <param name="useRestoredVolumes">Whether to use restored values.
		///     <para>False – leave the values as is (default);</para>
		///     <para>True – restore missing values.</para>
		/// </param>
		/// <returns>Return a amount of a traded instrument.</returns>
		Task<IQueryResult<IEnumerable<TradeStatsAggregatedFieldsEx>>> GetStatsAggregatedAsync(IEnumerable<long> fintoolIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null, int? tradeGroupCode = null, bool? useFilters = null, bool? useRestoredVolumes = null);

		/// <summary>
		/// Statistics on the volume of trades for each day.
		/// </summary>
		/// <param name="fintoolIds">List of "fintoolId" (Instrument identifier) of the traded instrument(s).</param>
		/// <param name="tradeDateStart">Start trade date.</param>
		/// <param name="tradeDateEnd">End date to get statistics (optional).</param>
		/// <param name="actualOnDate">Information on this date will be provided (optional).</param>
		/// <param name="tradeGroupCode">Instrument sector type code:
		///     <para>0 – Shares (default);</para>
		///     <para>1 – Bonds.</para>
		/// </param>
		/// <param name="useFilters">Whether to apply filters to trades (optional).
		///     <para>False – ignore filtering results (default);</para>
		///     <para>True – take filtering results into account.</para>
		/// </param>
		/// <param name="useRestoredVolumes">Whether to use restored values.
		///     <para>False – leave the values as is (default);</para>
		///     <para>True – restore missing values.</para>
		/// </param>
		/// <returns>Information on the volume of transactions for each day.</returns>
		Task<IQueryResult<IEnumerable<TradeStatsByDaysFieldsEx>>> GetTradeStatsByDaysAsync(IEnumerable<long> fintoolIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null, int? tradeGroupCode = null, bool? useFilters = null, bool? useRestoredVolumes = null);
	}
}
