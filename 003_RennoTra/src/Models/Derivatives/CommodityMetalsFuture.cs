/*
 * Splits a precious-metals futures position into a long leg in the base code and a short leg in
 * the currency code. Both legs carry the requested expiration and are divided by
 * currencyDimension. Unlike the bond basket, quantity is not scaled by LotSize.
 */
using Efir.DataHub.Models.Models.Risk;
using System;

namespace RennoTra.Models.Derivatives;

/// <summary>
/// Драгоценные металлы
/// </summary>
public class CommodityMetalsFuture : DerivativePositionsPairCalculator
{
    private readonly PfiParamsResponse _pfiParams;

    public CommodityMetalsFuture(PfiParamsResponse pfiParams)
    {
        _pfiParams = pfiParams;
    }

    public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
    {
        var qPrime = quantity;
        var k = _pfiParams.Price * _pfiParams.ConversionFactor * _pfiParams.Point;
        var resultBaseAmount = qPrime * Convert.ToDouble(k * _pfiParams.IsinBaseRate) / currencyDimension;
        // Example: quantity 3, price 2000, Point 1 and CurrencyRate 90 give 540000;
        // currencyDimension 1000 makes that 540, which is stored as -540.
        var resultForeignAmount = quantity * price * Convert.ToDouble(_pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension;

        return new PositionsPair()
        {
            First = new()
            {
                Code = _pfiParams.IsinBase,
                Position = resultBaseAmount,
                ExpirationDate = resultExpiration
            },
            Second = new()
            {
                Code = _pfiParams.CurrencyCode,
                Position = -resultForeignAmount,
                ExpirationDate = resultExpiration
            }
        };
    }
}
