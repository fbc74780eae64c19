/*
 * G-curve spread and basis-point helpers. The G-spread is a yield minus the curve rate at a given
 * duration, taking the curve's percent value as a fraction. The gap is given in basis points, and
 * missing parameters or a non-positive duration give NaN.
 */
using BridaZo.Common.GCurve;

namespace BridaZo.BondCalculator.Extensions
{
    public static partial class GCurveExtensions
    {
        public static double GetGspreadInBasisPoints(this GCurveParams curveParams, double duration, double calculatedYield)
        {
            if (curveParams == null)
            {
                return double.NaN;
            }

            return duration > 0
                ? (calculatedYield - GCurveCalculator.CalcGofzVal(duration, curveParams) / 100.0)
                    .ToBasisPoints()
                : double.NaN;
        }

        public static double ToBasisPoints(this double value)
        {
            return value * 10000;
        }

        public static double FromBasisPoints(this double value)
        {
            return value / 10000;
        }
    }
}
