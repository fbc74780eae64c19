/*
 * Picks the latest market-risk row in force on a given date, selected either by range id or by the
 * quantity band that contains a quantity. Every method keeps only rows whose fix_date is on or
 * before the date and then orders by dt descending. The single variants return at most one row as
 * a deferred sequence. The Multi variants group by fintoolid and return one latest row per
 * instrument as an already evaluated array.
 */
using AutoMapper;
using Efir.DataHub.Models.Models.Moex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RennoTra.Models
{
    public static class NccMarketRiskExtensions
    {
        public static IEnumerable<T> GetMarketRiskByRange<T>(this IEnumerable<T> rows, DateTime date,
            RiskRange range) where T : NccMarketRiskFields
        {
            // OrderByDescending is a stable sort, so when two rows share the latest dt, the one
            // that comes earlier in the input wins.
            return rows
                .Where(row => row.fix_date <= date && row.range_id == (int)range)
                .OrderByDescending(row => row.dt)
                .Take(1);
        }

        public static IEnumerable<T> GetMarketRiskByQuantity<T>(this IEnumerable<T> rows, DateTime date,
            long quantity) where T : NccMarketRiskFields
        {
            return rows
                .Where(row => row.fix_date <= date && row.RangeHas(quantity))
                .OrderByDescending(row => row.dt)
                .Take(1);
        }

        public static IEnumerable<NccMarketRiskFieldsEx> GetMarketRiskByRangeMulti(
            this IEnumerable<NccMarketRiskFieldsEx> rows, DateTime date, RiskRange range)
        {
            return rows
                .Where(row => row.fix_date <= date && row.range_id == (int)range)
                .GroupBy(row => row.fintoolid, (id, grouped) => grouped
                    .OrderByDescending(v => v.dt)
                    .FirstOrDefault())
                .NoNulls()
                .ToArray();
        }

        public static IEnumerable<NccMarketRiskFieldsEx> GetMarketRiskByQuantityMulti(
            this IEnumerable<NccMarketRiskFieldsEx> rows, DateTime date, long quantity)
        {
            return rows
                .Where(row => row.fix_date <= date && row.RangeHas(quantity))
                .GroupBy(row => row.fintoolid, (id, grouped) => grouped
                    .OrderByDescending(v => v.dt)
                    .FirstOrDefault())
                .NoNulls()
                .ToArray();
        }

        /// <summary>
        /// The band is half-open: begin_range is inclusive, end_range is exclusive, and a null
        /// end_range means no upper bound. For example, begin 100 and end 500 hold quantities 100
        /// to 499, while begin 100 with no end holds 100 and up.
        /// </summary>
        private static bool RangeHas(this NccMarketRiskFields row, long quantity)
        {
            return quantity >= row.begin_range && (quantity < row.end_range || !row.end_range.HasValue);
        }
    }
}
