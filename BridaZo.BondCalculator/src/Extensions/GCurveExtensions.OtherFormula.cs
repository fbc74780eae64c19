/*
 * Computes a G-spread in basis points from a yield and the G-curve value at a term.
 */
using System;
using BridaZo.Common.GCurve;

namespace BridaZo.BondCalculator.Extensions
{
    public static class GCurveExtensions
    {
        public static double GetGspreadInBasisPoints(this GCurveParams curveParams, double yearFraction, double calculatedYield)
        {
            // Null params give NaN without calling the curve; otherwise, e.g., yield 0.085 and
            // curve value 7.9 give 100·(8.5−7.9)=60.
            return curveParams == null ? Double.NaN : 100 * (calculatedYield * 100 - GCurveCalculator.CalcGofzVal(yearFraction, curveParams));
        }
    }
}
