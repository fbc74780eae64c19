using System;
using System.Collections.Generic;
using System.Linq;
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;

namespace BridaZo.Common.ValueAtRisk
{
    /// <summary>
    /// Runs the exponentially weighted variances and covariance of a two-series history (with
    /// its currency rate) over the working days, once, and answers them by date.
    /// </summary>
    public class EmaVarCalculator
    {
        private readonly WorkingDays _workingDays;
        private readonly Dictionary<DateTime, VarData> _byDate;

        public EmaVarCalculator(WorkingDays workingDays, IEnumerable<VarData> history, double lambda)
        {
            _workingDays = workingDays;
            var data = history.OrderBy(v => v.Date).ToList();
            // A missing value takes the last known one (the first known one before any), so a gap
            // gives a zero move instead of NaN.
            FillGaps(data, v => v.First, (v, x) => v.First = x);
            FillGaps(data, v => v.Second, (v, x) => v.Second = x);
            FillGaps(data, v => v.CurrencyRate, (v, x) => v.CurrencyRate = x);
            for (var i = 1; i < data.Count; i++)
            {
                if (i == 1)
                    data[i].CalculateFromFirst(data[0]);
                else
                    data[i].CalcFromPrevious(data[i - 1], lambda);
            }
            _byDate = data.GroupBy(v => v.Date.Date).ToDictionary(g => g.Key, g => g.Last());
        }

        /// <summary>
        /// Data of the date, or of the last working day before it when the date has none.
        /// </summary>
        public VarData GetVarData(DateTime date)
        {
            var day = date.Date;
            for (var i = 0; i < 31; i++)
            {
                if (_byDate.TryGetValue(day, out var data))
                    return data;
                day = _workingDays.GetPrevious(day);
            }
            throw new ArgumentOutOfRangeException(nameof(date), $"Нет данных VaR на дату {date:dd.MM.yyyy}");
        }

        /// <summary>
        /// RiskMetrics update: lambda * previous + (1 - lambda) * delta². A zero move keeps the
        /// previous variance, as the covariance does.
        /// </summary>
        public static double GetEmaVariance(double yieldDelta, double previousVariance, double lambda)
        {
            if (!(Math.Abs(yieldDelta) > double.Epsilon))
                return previousVariance;
            return lambda * previousVariance + (1 - lambda) * yieldDelta * yieldDelta;
        }

        private static void FillGaps(List<VarData> data, Func<VarData, double> get, Action<VarData, double> set)
        {
            var last = data.Select(get).FirstOrDefault(x => !double.IsNaN(x));
            foreach (var item in data)
            {
                if (double.IsNaN(get(item)))
                    set(item, last);
                else
                    last = get(item);
            }
        }
    }
}
