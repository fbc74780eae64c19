/*
 * Estimates a credit-risk reserve for a set of positions. Positions are bucketed into equal-width
 * intervals of their Sum. The intervals are then merged in order into groups of just over 100
 * items, and a Poisson quantile gives each group's number of defaults. CalculateCreditRisk filters
 * the input, runs GetIntervals and then GetGroups, and adds up the groups' reserves. Each group
 * reserve is (1 − recovery) × largest Sum × defaults, capped at the group's total Sum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics.Distributions;

namespace BridaZo.Common.CreditRisk
{
    /// <summary>
    /// Алгоритм “Credit Risk” для разделения совокупности бумаг на группы с заданной вероятностью Default с применением распределения Пуассона
    /// </summary>
    public static class CreditRisk710P
    {
        #region Constants

        /// <summary>
        /// A group closes once its running item count exceeds this value. It also serves as the
        /// item-count threshold and the top interval count in GetIntervalsQtyMax100.
        /// </summary>
        private const int ItemsInGroup = 100;
        public const double PdRatingEntity = 0.1917;
        public const double PdRatingIndividual = 0.0349;
        /// <summary>
        /// With this default recovery, each default costs 0.65 of the group's largest Sum.
        /// </summary>
        public const double Recovery710P = 0.35;
        public const double Quantile60 = 0.6;
        public const double Quantile75 = 0.75;
        public const double Quantile85 = 0.85;
        public const double Quantile90 = 0.9;

        #endregion

        #region Enums

        /// <summary>
        /// Selects the interval-count table for GetIntervals: Max100 uses at most 100 intervals and
        /// Max1000 at most 1000.
        /// </summary>
        public enum GroupsCalculation
        {
            Max100 = 0,
            Max1000 = 1
        }

        #endregion

        #region Classes

        public class Group
        {
            /// <summary>
            /// Reserve of the group; CalculateCreditRisk sums these values into RiskValue.
            /// </summary>
            internal double Default { get; set; }

            public int DefaultsQty { get; internal set; }
            public double Max { get; internal set; }
            public double Sum { get; internal set; }
        }
        
        /// <summary>
        /// Positions whose Sum falls in one equal-width range; an empty range keeps all zeros.
        /// </summary>
        private class Interval
        {
            public int RiskDataCount { get; set; }
            public double Max { get; set; }
            public double Sum { get; set; }
        }

        public class CreditRiskResult
        {
            /// <summary>
            /// Итоговое значение риска по фактору риска является суммой рассчитанных резервов по всем созданным группам для данного фактора риска
            /// </summary>
            /// <value>
            /// RR = IFol(F(PD,quantile,N), N)
            /// </value>
            public double RiskValue { get; internal set; }

            /// <summary>
            /// Список групп
            /// </summary>
            public IEnumerable<Group> Groups { get; internal set; }

            /// <summary>
            /// True, если значение рассчитано
            /// </summary>
            public bool Calculated { get; internal set; }
        }


        #endregion

        #region Methods

        /// <summary>
        /// Rows that are null or have a non-positive Sum are dropped. If none remain, or quantile
        /// or pd is negative, the result has Calculated false, a RiskValue of 0 and null Groups.
        /// </summary>
        public static CreditRiskResult CalculateCreditRisk(this IEnumerable<IRiskData> riskData,
            double quantile = Quantile60, double pd = PdRatingEntity, double recovery = Recovery710P, GroupsCalculation groupsCalculation = GroupsCalculation.Max100)
        {
            var items = riskData.Where(v => v?.Sum > 0).ToList();
            if (!items.HasAny() || quantile < 0 || pd < 0) return new CreditRiskResult();
            var groups = items.GetIntervals(groupsCalculation).GetGroups(quantile, pd, recovery);
            return new CreditRiskResult
            {
                RiskValue = groups.Sum(g => g.Default),
                Groups = groups.ToList(),
                Calculated = true
            };
        }

        /// <summary>
        /// Разбив интервалы по группам
        /// </summary>
        private static List<Interval> GetIntervals(this IEnumerable<IRiskData> data,
            GroupsCalculation groupsCalculation)
        {
            var (min, max) = data.GetMinMax();
            var intervalsQty = groupsCalculation == GroupsCalculation.Max100 ? GetIntervalsQtyMax100(data.Count()) : GetIntervalsQtyMax1000(data.Count());
            // Interval width; for example, Sums from 10 to 110 in 10 intervals give a width of 10.
            var avg = (max - min) / intervalsQty;
            return Enumerable.Range(1, intervalsQty).Select(interval =>
            {
                var intervalAvg = min + interval * avg;
                // Interval i takes Sums in (min + (i−1)·w, min + i·w]. The first interval also
                // takes values at its lower bound so that min lands in it, and a single interval
                // takes every row. For example, with min 10 and w 10, the values 10 and 20 fall in
                // interval 1 and 25 falls in interval 2.
                var rowItems = data.Where(r =>
                    r.Sum <= intervalAvg && (r.Sum > min + (interval - 1) * avg || interval == 1) || intervalsQty == 1).ToList();
                var (sum, summax) = rowItems.GetSumMax();
                // Empty intervals get zero fields rather than the MinValue max that GetSumMax
                // would return for no rows.
                return rowItems.Count == 0
                    ? new Interval()
                    : new Interval() { RiskDataCount = rowItems.Count, Max = summax, Sum = sum };
            }).ToList();
        }

        /// <summary>
        /// Single pass over the rows; for an empty input it would return (MaxValue, MinValue).
        /// </summary>
        private static (double min, double max) GetMinMax(this IEnumerable<IRiskData> riskData)
        {
            return riskData.Aggregate((min: double.MaxValue, max: double.MinValue),
                (minmax, row) =>
                {
                    if (row.Sum < minmax.min) minmax.min = row.Sum;
                    if (row.Sum > minmax.max) minmax.max = row.Sum;
                    return minmax;
                });
        }

        /// <summary>
        /// Total and largest Sum in one pass; the max starts at MinValue.
        /// </summary>
        private static (double summ, double max) GetSumMax(this IEnumerable<IRiskData> riskData)
        {
            return riskData.Aggregate((summ: 0.0, max: double.MinValue),
                (summax, row) =>
                {
                    summax.summ += row.Sum;
                    if (row.Sum > summax.max) summax.max = row.Sum;
                    return summax;
                });
        }

        /// <summary>
        /// Lazy iterator: each pass takes the next run of intervals from GetGroupIntervals, moves
        /// skipQty past them, and stops when none are left. Trailing empty intervals still form a
        /// group, which ends up with zero defaults and a zero reserve.
        /// </summary>
        private static IEnumerable<Group> GetGroups(this List<Interval> intervals, double quantile, double pd,
            double recovery)
        {
            var skipQty = 0;

            while (true)
            {
                var groupIntervals = intervals.Skip(skipQty).GetGroupIntervals().ToList();
                skipQty += groupIntervals.Count;
                if (!groupIntervals.Any()) break;

                var groupItemsQty = groupIntervals.Sum(v => v.RiskDataCount);
                // Defaults never exceed the group's item count.
                var defQty = Math.Min(DefaultsQty(quantile, pd, groupItemsQty), groupItemsQty);
                var max = groupIntervals.Max(i => i.Max);
                var sum = groupIntervals.Sum(i => i.Sum);
                // With recovery 0.35, a max of 50 and 3 defaults, the raw reserve is 0.65·50·3 =
                // 97.5; with a group Sum of 80 it is capped to 80.
                var d = Math.Min((1 - recovery) * max * defQty, sum);
                yield return new Group
                {
                    Default = d,
                    DefaultsQty = defQty,
                    Max = max,
                    Sum = sum
                };
            }
        }

        /// <summary>
        /// Необходимо определить количество DEFAULT(количество бумаг, выбывающих из портфеля) для конкретной рейтинговой группы 
        /// </summary>
        /// <param name="quantile">Квантиль</param>
        /// <param name="pd">Вероятность DEFAULT для рейтинга группы</param>
        /// <param name="groupItemsQty">Количество строк в группе</param>
        private static int DefaultsQty(double quantile, double pd, int groupItemsQty)
        {
            // Returns the smallest k at which the Poisson CDF with mean n·pd reaches the quantile.
            // If no k below n qualifies, it returns n.
            for (var defaultQty = 0; defaultQty < groupItemsQty; defaultQty++)
            {
                if (Poisson.CDF(groupItemsQty * pd, defaultQty) >= quantile)
                    return defaultQty;
            }

            return groupItemsQty;
        }

        /// <summary>
        /// Yields intervals in order and stops after the one that pushes the running count above
        /// 100. That interval stays in the group, so a single large interval can make a group far
        /// bigger than 100.
        /// </summary>
        private static IEnumerable<Interval> GetGroupIntervals(this IEnumerable<Interval> intervals)
        {
            var qty = 0;
            foreach (var interval in intervals)
            {
                qty += interval.RiskDataCount;
                yield return interval;
                if (qty > ItemsInGroup) break;
            }
        }

        private static int GetIntervalsQtyMax100(int itemsQty)
        {
            // Fewer than 100 items give 1 interval, fewer than 50000 give 10, and otherwise 100.
            // The Max1000 variant adds 100 below 500000 and 1000 beyond.
            if (itemsQty < ItemsInGroup) return 1;
            if (itemsQty < 50000) return 10;
            return ItemsInGroup;
        }

        private static int GetIntervalsQtyMax1000(int itemsQty)
        {
            if (itemsQty < 100) return 1;
            if (itemsQty < 50000) return 10;
            if (itemsQty < 500000) return 100;
            return 1000;
        }

        #endregion
    }
}
