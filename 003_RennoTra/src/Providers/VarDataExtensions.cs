/*
 * Classifies a VaR response by its TypeRF code: 0, 1 and 2 match the bond, currency and share
 * checks. A null response yields false for all three.
 */
using Efir.DataHub.Models.Models.Risk;

namespace RennoTra.Providers
{
    internal static class VarDataExtensions
    {
        public static bool IsBondRiskFactor(this VarDataResponse varData)
        {
            return varData?.TypeRF == 0;
        }
        public static bool IsCurrencyRiskFactor(this VarDataResponse varData)
        {
            return varData?.TypeRF == 1;
        }
        public static bool IsShareRiskFactor(this VarDataResponse varData)
        {
            return varData?.TypeRF == 2;
        }
    }
}
