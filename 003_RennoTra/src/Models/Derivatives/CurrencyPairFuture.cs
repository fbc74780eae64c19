/*
 * Splits a currency futures position into a long base leg of quantity × LotSize × IsinBaseRate and
 * a short leg of quantity × price × Point × CurrencyRate. Both legs are divided by
 * currencyDimension and share the requested expiration.
 */
using Efir.DataHub.Models.Models.Risk;
using System;

namespace RennoTra.Models.Derivatives;

/// <summary>
/// Валюта
/// </summary>
public class CurrencyPairFuture : DerivativePositionsPairCalculator
{
    private readonly PfiParamsResponse _pfiParams;

    public CurrencyPairFuture(PfiParamsResponse pfiParams)
    {
        _pfiParams = pfiParams;
    }

    public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
    {
        // Расчет базовой позиции
        var resultBaseAmount = quantity * _pfiParams.LotSize * Convert.ToDouble(_pfiParams.IsinBaseRate) / currencyDimension;

        // Расчет позиции в иностранной валюте
        var resultForeignAmount = quantity * price * Convert.ToDouble(_pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension;

        // Example: quantity 5, LotSize 1000, IsinBaseRate 1 and currencyDimension 1 give a First
        // position of 5000.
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
