/*
 * Abstract contract for turning a derivative position into a PositionsPair from quantity, price, a
 * currency divisor and an expiration.
 */
using Efir.DataHub.Models.Models.Risk;
using System;

namespace RennoTra.Models.Derivatives;

/// <summary>
/// Калькулятор парной позиции
/// </summary>
public abstract class DerivativePositionsPairCalculator
{
    public abstract PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration);
}
