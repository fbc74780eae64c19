/*
 * Evaluates a yield curve from GCurveParams as a level/slope/curvature term in beta0, beta1, beta2
 * and tau, plus nine Gaussian bumps centred at A[i] with widths B[i]. A and B are built once by
 * the static constructor. The period methods map day counts to years by dividing by 365, and the
 * OFZ variants then pass each value through GValToOfz. CalcGfwdVal uses a separate formula with an
 * exp(−t/tau) weighting and subtracts bump terms shaped like their time derivatives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Efir.DataHub.Models.Models.BridaZo;
using BridaZo.Common.Extensions;

namespace BridaZo.Common.GCurve
{
    public class GCurveCalculator
    {
        #region Consts

        private static readonly List<double> A;
        private static readonly List<double> B;

        #endregion

        #region Constructors

        /// <summary>
        /// B must be built after A because it starts from A[2].
        /// </summary>
        static GCurveCalculator()
        {
            A = GetAConst();
            B = GetBConst(A[2]);
        }

        #endregion

        #region Methods

        private static List<double> GetAConst()
        {
            const double k = 1.6;
            var a = new List<double> { 0, 0, 0.6 };

            // A[i+1] = A[i] + 0.6·1.6^(i−1), giving 0.6, 1.56, 3.096 and so on; the list ends with
            // 10 entries, so A[1] through A[9] exist.
            for (int i = 2; i <= 8; i++) a.Add(a[i] + (a[2] * Math.Pow(k, i - 1))); // определение Ai
            return a;
        }

        private static List<double> GetBConst(double first)
        {
            const double k = 1.6;
            var b = new List<double> { 0, first };

            // Each width is 1.6 times the previous one: 0.6, 0.96, 1.536 and so on, for 10
            // entries.
            for (var i = 1; i <= 8; i++) b.Add(b[i] * k); // определение Bi
            return b;
        }

        public static IEnumerable<double> CalcGCurvePeriod(GCurveOFZResponse gCurveOfzResponse, int start, int end)
        {
            // Day 0 would make tau/t infinite and multiply it by zero, giving NaN in CalcGVal.
            if (start < 1) throw new ArgumentException("Start can not be less than 1");
            var param = new GCurveParams(gCurveOfzResponse);
            // The second argument of Enumerable.Range is a count, so start 1 with end 365 yields
            // days 1 through 365.
            return Enumerable.Range(start, end).Select(tDays => CalcGVal((double)tDays / 365, param));
        }

        public static IEnumerable<double> CalcGCurvePeriod(GCurveParams curveParams, int start, int end)
        {
            return Enumerable.Range(start, end).Select(tDays => (CalcGVal((double)tDays / 365, curveParams)));
        }

        public static IEnumerable<double> GCurveToOFZ(IEnumerable<double> gValues) => gValues.Select(GValToOfz);

        private const double K = 1.6;
        private const double BasisPointsPerUnit = 10000;

        private static double GValToOfz(double g)
        {
            // Maps G in basis points to a percent rate: g = 700 gives 10000·(e^0.07 − 1)/100 ≈
            // 7.25.
            return BasisPointsPerUnit * (Math.Exp(g / BasisPointsPerUnit) - 1) / 100;
        }

        public static IEnumerable<double> CalcGCurveOFZPeriod(GCurveParams curveParams, int start, int end) =>
            GCurveToOFZ(CalcGCurvePeriod(curveParams, start, end));

        public static IEnumerable<double> CalcGCurveOFZPeriod(GCurveOFZResponse gCurveOfzResponse, int start, int end) =>
            GCurveToOFZ(CalcGCurvePeriod(gCurveOfzResponse, start, end));

        #endregion

        #region public Methods

        public static double CalcGVal(double timeInYears, GCurveParams gParams)
        {
            // Reads gVals[1] through gVals[9], so gVals needs at least 10 entries; slot 0 is
            // ignored.
            double CalcGSumm()
            {
                var sum = 0.0;
                for (int i = 1; i <= 9; i++)
                {
                    sum += gParams.gVals[i] * Math.Exp(-Math.Pow(timeInYears - A[i], 2) / Math.Pow(B[i], 2));
                }
                return sum;
            }
            // Several factors are rounded to 9 decimals before they are multiplied, so the result
            // depends on that rounding.
            var g1 = gParams.beta0val + (gParams.beta1val + gParams.beta2val).Round(9) * (gParams.tauval / timeInYears).Round(9) * (1 - Math.Exp(-timeInYears / gParams.tauval).Round(9));
            var g2 = gParams.beta2val * Math.Exp(-timeInYears / gParams.tauval);
            var g3 = CalcGSumm();
            return g1 - g2 + g3;
        }

        public static double CalcGofzVal(double timeInYears, GCurveParams gParams) => GValToOfz(CalcGVal(timeInYears, gParams));

        public static double CalcGfwdVal(double timeInYears, GCurveParams gParams)
        {
            double CalcGSumm()
            {
                var sum = 0.0;
                for (int i = 1; i <= 9; i++)
                {
                    // Each term is g_i·2(t − A_i)/B_i² times the bump, which is minus the bump's
                    // time derivative; the sum is subtracted in the return.
                    sum += (gParams.gVals[i] * 2 * (timeInYears - A[i]) / Math.Pow(B[i], 2)) * Math.Exp(-Math.Pow(timeInYears - A[i], 2) / Math.Pow(B[i], 2));
                }
                return sum;
            }
            var g1 = gParams.beta0val + (gParams.beta1val + gParams.beta2val * timeInYears / gParams.tauval).Round(9) * Math.Exp(-timeInYears / gParams.tauval).Round(9);
            var g2 = CalcGSumm();
            return g1 - g2;
        }

        #endregion
    }
}
