/*
 * Checks that a G-curve response has every parameter needed to build the curve.
 */
#region

using Efir.DataHub.Models.Models.BridaZo;

#endregion

namespace RennoTra.BondCalculator
{
  internal static class GCurveExtensions
  {
    public static bool IsValid(this GCurveOFZResponse gcurve)
    {
      // The result is true only for a non-null response whose thirteen listed fields are all set.
      // The null-conditional operator turns a null response into false.
      return gcurve?.beta1val != null &&
             gcurve.beta2val != null &&
             gcurve.dt != null &&
             gcurve.g1val != null &&
             gcurve.g2val != null &&
             gcurve.g3val != null &&
             gcurve.g4val != null &&
             gcurve.g5val != null &&
             gcurve.g6val != null &&
             gcurve.g7val != null &&
             gcurve.g8val != null &&
             gcurve.g9val != null &&
             gcurve.tauval != null;
    }
  }
}
