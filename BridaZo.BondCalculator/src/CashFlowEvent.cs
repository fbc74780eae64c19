using System;
using BridaZo.Common.GCurve;

namespace BridaZo.BondCalculator {
    /// <summary>
    /// Discounting reads Pay1Bnd, not PayPerBond, although both carry the same summary.
    /// </summary>
    internal class CashFlowEvent {

        /// <summary>
        /// Признак включения отсчётной точки
        /// в формирование дисконтированных потоков платежей.
        /// </summary>
        public bool Use { get; set; }

        /// <summary>
        /// Дата события.
        /// </summary>
        public DateTime? EventDate { get; set; }

        /// <summary>
        /// Дата выплаты.
        /// </summary>
        public DateTime? PayDt { get; set; }

        /// <summary>
        /// Доля года.
        /// </summary>
        public double YearFraction { get; set; }

        /// <summary>
        /// Выплата на одну облигацию.
        /// </summary>
        public double PayPerBond { get; set; }

        /// <summary>
        /// Доходность по кривой
        /// </summary>
        public double GCurveY { get; set; }

        /// <summary>
        /// Выплата на одну облигацию.
        /// </summary>
        public double Pay1Bnd { get; set; }

        /// <summary>
        /// Накопленный купонный доход (с точки зрения покупателя)
        /// на дату и время расчёта.
        /// </summary>
        public double Ai { get; set; }

        /// <summary>
        /// Возвращает значение кривой G для доли года события.
        /// </summary>
        /// <param name="curveParams">Значения параметров кривой G.</param>
        public double GetGCurve(GCurveParams curveParams) {
            // Null curve parameters give 0 without calling the calculator, and a NaN result is
            // also turned into 0, so callers never see NaN but cannot tell a missing curve from a
            // zero rate.
            double res = curveParams == null ? 0 : GCurveCalculator.CalcGofzVal(YearFraction, curveParams);

            if (!double.IsNaN(res))
                return res;

            return 0;
        }
    }
}
