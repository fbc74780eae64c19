/*
 * Fallback calculator that returns a pair with both legs null, so PositionsPair.IsValid is false.
 */
using System;

namespace RennoTra.Models.Derivatives
{
    public class NullFuture : DerivativePositionsPairCalculator
    {
        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {
            return new PositionsPair();
        }
    }
}
