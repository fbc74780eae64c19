/*
 * COM-visible contract for trade statistics by instrument code. tradeDateStart is a required
 * DateTime, while the end date and actualOnDate are optional objects defaulting to null.
 */
using RennoTra.Common;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace RennoTra
{
    [ComVisible(true)]
    [Guid("9375511E-6842-459A-9498-3D6EE51DFC2A")]
    public interface IMifidComApi
    {
        ITemplatesTelemetry TemplatesTelemetry { get; }

        /// <summary>
        /// By default filters are not applied and restored volumes are used. GetTradeStatsByDays
        /// uses the same defaults, so the aggregated and daily results match when called alike.
        /// </summary>
        [Description("Возвращает статистику сделок за указанный период времени")]
        ITableResult GetTradeStatsAggregated(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null, object tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true);

        [Description("Возвращает характеристики фильтров")]
        ITableResult GetTradeFilters(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null);

        [Description("Возвращает торговые статистики по календарным дням")]
        ITableResult GetTradeStatsByDays(object codes, DateTime tradeDateStart, object tradeDateEnd = null, object actualOnDate = null, object tradeGroupCode = null, bool useFilters = false, bool useRestoredVolumes = true);

        [Description("Возвращает перечень бумаг с указанием самых ранних торговых дней, по которым есть статистика")]
        ITableResult GetTradeStatStartDates(object codes);
    }
}
