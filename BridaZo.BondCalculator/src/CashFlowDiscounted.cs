using System;
using BridaZo.Common.GCurve;

namespace BridaZo.BondCalculator {
    internal class CashFlowDiscounted: CashFlowEvent {
        public double CashFlowDiscount { get; set; }

        /// <summary>
        /// Значение кривой G в долях.
        /// </summary>
        public double GCurve { get; set; }

        /// <summary>
        /// Создаёт объект <c>CashFlowDiscounted</c> на основании события потока платежей.
        /// </summary>
        /// <param name="e">Событие потока платежей.</param>
        /// <param name="curveParams">Значения параметров кривой G.</param>
        /// <param name="estimatedYield">Ставка дисконтирования.</param>
        public static CashFlowDiscounted FromCashFlow(
            CashFlowEvent e,
            GCurveParams curveParams,
            double estimatedYield
            ) {
            // CashFlowDiscount is Pay1Bnd discounted at estimatedYield, compounded yearly over
            // YearFraction; e.g. 100 due in 2 years at 0.1 gives 100 / 1.21 ≈ 82.64. The curve
            // value is divided by 100 to store fractions.
            return new CashFlowDiscounted {
                YearFraction = e.YearFraction,
                PayPerBond = e.PayPerBond,
                Pay1Bnd = e.Pay1Bnd,
                Ai = e.Ai,
                CashFlowDiscount = e.Pay1Bnd / Math.Pow(1 + estimatedYield, e.YearFraction),
                GCurve = e.GetGCurve(curveParams) / 100
            };
        }
    }
}
