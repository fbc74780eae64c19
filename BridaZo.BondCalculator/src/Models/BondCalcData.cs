using System;
using BridaZo.Common;
using BridaZo.Common.GCurve;

namespace BridaZo.BondCalculator.Models
{
    /// <summary>
    ///     Данные для расчета базовых характеристик облигации
    /// </summary>
    public class BondCalcData
    {
        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="bond">Облигация</param>
        /// <param name="cashflow">Календарь событий</param>
        /// <param name="workingDays">Таблица производственных календарей</param>
        /// <param name="gcurve">Коэффициенты G-кривой</param>
        public BondCalcData(Bond bond, CashFlowCalendar cashflow, WorkingDays workingDays, GCurveParams gcurve)
        {
            // All four inputs are required; a null throws at construction, so readers never see a
            // half-built object.
            Bond = bond ?? throw new ArgumentNullException(nameof(bond));
            EventsCalendar = cashflow ?? throw new ArgumentNullException(nameof(cashflow));
            WorkingDays = workingDays ?? throw new ArgumentNullException(nameof(workingDays));
            GCurveParams = gcurve ?? throw new ArgumentNullException(nameof(gcurve));
        }

        /// <summary>
        ///     Облигация
        /// </summary>
        public Bond Bond { get; }

        /// <summary>
        ///     Таблица календаря событий по облигации
        /// </summary>
        public CashFlowCalendar EventsCalendar { get; }

        /// <summary>
        ///     Календарь рабочих дней
        /// </summary>
        public WorkingDays WorkingDays { get; }

        /// <summary>
        ///     Параметры для расчета G-кривой
        /// </summary>
        public GCurveParams GCurveParams { get; }
    }
}
