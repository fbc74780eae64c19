/*
 * Derives per-payment duration terms from a discounted cash flow: FromDiscounted copies its
 * discounted fields and adds two weights relative to the estimated full price, one by year
 * fraction and one by its square.
 */
using System;

namespace BridaZo.BondCalculator {
    internal class CashFlowDuration : CashFlowDiscounted {
        public double Duration { get; set; }
        public double DurationSquared { get; set; }

        /// <summary>
        /// Private, so instances are created only through FromDiscounted.
        /// </summary>
        private CashFlowDuration() {
        }

        /// <summary>
        /// Создаёт объект <c>CashFlowDuration</c> на основании дисконтированного потока платежей.
        /// </summary>
        /// <param name="e">Дисконтированный поток платежей.</param>
        /// <param name="estFullPrice">Расчётная полная цена.</param>
        public static CashFlowDuration FromDiscounted(
            CashFlowDiscounted e,
            double estFullPrice
            ) {
            // For example, YearFraction 2, CashFlowDiscount 50 and estFullPrice 100 give Duration
            // 1 and DurationSquared 2; a zero price gives infinity or NaN.
            return new CashFlowDuration {
                CashFlowDiscount = e.CashFlowDiscount,
                YearFraction = e.YearFraction,
                PayPerBond = e.PayPerBond,
                Pay1Bnd = e.Pay1Bnd,
                Ai = e.Ai,
                GCurve = e.GCurve,
                Duration = e.YearFraction * e.CashFlowDiscount / estFullPrice,
                DurationSquared = Math.Pow(e.YearFraction, 2) * e.CashFlowDiscount / estFullPrice,
            };
        }
    }
}
