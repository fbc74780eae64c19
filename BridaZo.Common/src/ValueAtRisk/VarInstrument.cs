/*
 * Base for value-at-risk instruments. Subclasses supply per-date risk-factor, RoIsin and currency
 * deltas, and GetRevaluation combines the values for the next working day into a revaluation of a
 * rouble sum. The shared working-day calendar drives both that date shift and GetDelta's
 * previous-day comparison. GetCurrencyRate fills gaps in a rate history with the latest earlier
 * rate.
 */
using BridaZo.Common.Extensions;
using BridaZo.Common.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BridaZo.Common.ValueAtRisk
{
    public abstract class VarInstrument
    {
        protected readonly WorkingDays _workingDays;
        public string FaceValueCurrency { get; set; }
        protected VarInstrument(string currency, WorkingDays workingDays)
        {
            FaceValueCurrency = currency ?? throw new ArgumentNullException(nameof(currency));
            _workingDays = workingDays ?? throw new ArgumentNullException(nameof(workingDays));
        }

        public abstract int GetRiskFactorId(DateTime date);
        public abstract RiskFactorHistory GetRiskFactorHistory();
        public abstract double GetRiskFactorSigma(DateTime date);
        public abstract double GetInstrumentYieldDelta(DateTime date);
        public abstract double GetRiskFactorYieldDelta(DateTime date);
        public abstract double GetRoIsin(DateTime date);
        public abstract double GetCurrencyYieldDelta(DateTime date);
        /// <summary>
        /// Reads every input for the working day after date and returns
        /// -sumRub*(roIsin*riskFactorDelta + currencyDelta); e.g. sumRub 1000, roIsin 0.5 and
        /// deltas 0.02 and 0.01 give -10 - 10 = -20.
        /// </summary>
        public double GetRevaluation(double sumRub, DateTime date)
        {
            var nextDate = _workingDays.GetNext(date);
            var riskFactorYieldDelta = GetRiskFactorYieldDelta(nextDate);
            var roIsin = GetRoIsin(nextDate);
            var currencyYieldDelta = GetCurrencyYieldDelta(nextDate);
            return -sumRub * roIsin * riskFactorYieldDelta - sumRub * currencyYieldDelta;
        }

        /// <summary>
        /// Returns today's value minus the previous working day's, e.g. 105 and 100 give 5. Returns
        /// 0 when the calendar's previous day is the same date or either value is NaN, so gaps
        /// never turn into NaN deltas.
        /// </summary>
        protected double GetDelta(WorkingDays calendar, DateTime date, Func<DateTime, double> getValueByDate)
        {
            var yesterday = calendar.GetPrevious(date);
            if (yesterday.Date == date.Date)
                return 0;

            var todayValue = getValueByDate(date);
            if (double.IsNaN(todayValue))
                return 0;
            var yesterdayValue = getValueByDate(yesterday);
            if (double.IsNaN(yesterdayValue))
                return 0;

            return todayValue - yesterdayValue;
        }

        /// <summary>
        /// Tries the exact date first, then the latest earlier date: with rates on the 1st and 3rd,
        /// the 4th gets the 3rd's rate. An empty dictionary, or one with only later dates, throws.
        /// </summary>
        protected internal double GetCurrencyRate(Dictionary<DateTime, double> currencyRates, DateTime date)
        {
            if (currencyRates.TryGetValue(date, out var currencyRate))
                return currencyRate;
            var orderedCurrencyRates = currencyRates.OrderByDescending(v => v.Key);
            if (!orderedCurrencyRates.Any(v => v.Key < date))
            {
                throw new Exception($"Не удалось определить курс {FaceValueCurrency} на дату {date} или более раннюю");
            }

            return orderedCurrencyRates.First(v => v.Key < date).Value;
        }

    }
}
