/*
 * Turns a bond-basket futures position into two legs, using the parameters given to the
 * constructor. The first leg is long in the base bond code and has no expiration. The second leg
 * is short in the currency code and carries the requested expiration. Null Nominal,
 * ConversionFactor and DeliveryAi count as zero.
 */
using Efir.DataHub.Models.Models.Risk;
using System;

namespace RennoTra.Models.Derivatives;

/// <summary>
/// Корзина облигаций
/// </summary>
public class BondBasketFuture : DerivativePositionsPairCalculator
{
    private readonly PfiParamsResponse _pfiParams;

    public BondBasketFuture(PfiParamsResponse pfiParams)
    {
        _pfiParams = pfiParams;
    }

    public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
    {
        var qPrime = quantity * _pfiParams.LotSize;

        // Example: quantity 2 and LotSize 10 give qPrime 20, and Nominal 1000 with 98 + 1.5 gives
        // 995 per lot, so 19900 at currencyDimension 1.
        var resultRubAmount = qPrime * Convert.ToDouble((_pfiParams.Nominal ?? 0) * (_pfiParams.MarketPrice + _pfiParams.AccruedInterest) / 100) / currencyDimension;
        // Per contract, this sums the price move scaled by Point, Price times ConversionFactor,
        // and the delivery accrued interest on the lot nominal; the result is negated below.
        var resultCurrencyAmount = quantity * (Convert.ToDouble(_pfiParams.Point) * (price - Convert.ToDouble(_pfiParams.Price)) + Convert.ToDouble(_pfiParams.Price * (_pfiParams.ConversionFactor ?? 0))
            + Convert.ToDouble((decimal)_pfiParams.LotSize * (_pfiParams.Nominal ?? 0) * (_pfiParams.DeliveryAi ?? 0) / 100)) / currencyDimension;

        return new PositionsPair()
        {
            First = new()
            {
                Code = _pfiParams.IsinBase,
                Position = resultRubAmount,
                ExpirationDate = null
            },
            Second = new()
            {
                Code = _pfiParams.CurrencyCode,
                Position = -resultCurrencyAmount,
                ExpirationDate = resultExpiration
            }
        };
    }
}
