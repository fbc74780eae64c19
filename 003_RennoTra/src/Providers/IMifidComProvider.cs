/*
 * Declares asynchronous trade statistic reads for instrument id arrays: aggregated stats, per-day
 * stats, trade filters and statistic start dates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Efir.DataHub.Models;
using Efir.DataHub.Models.Models.Moex;
using Efir.DataHub.Models.Requests.V2.Moex;
using RennoTra.Models;

namespace RennoTra.Providers
{
    public interface IMifidComProvider
    {
        /// <summary>
        /// The aggregated and by-days variants share one parameter list. It has a required start
        /// date and optional end date, actual-on date and trade group code. useFilters is off by
        /// default and useRestoredVolumes is on.
        /// </summary>
        Task<IEnumerable<TradeStatsAggregatedFieldsEx>> GetTradeStatsAggregatedAsync(TypedId[] instrumentTypedIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null, int? tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true);
        Task<IEnumerable<TradeFiltersFieldsEx>> GetTradeFiltersAsync(TypedId[] instrumentTypedIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null);
        Task<IEnumerable<TradeStatsByDaysFieldsEx>> GetTradeStatsByDaysAsync(TypedId[] instrumentTypedIds, DateTime tradeDateStart, DateTime? tradeDateEnd = null, DateTime? actualOnDate = null, int? tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true);
        Task<IEnumerable<TradeStatStartDatesFieldsEx>> GetTradeStatStartDatesAsync(TypedId[] instrumentTypedIds);
    }
}
