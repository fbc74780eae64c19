/*
 * Splits a currency pair futures position into a base leg in lots and an opposite currency leg
 * valued at the given price.
 */
using System;

namespace RennoTra.Models.Derivatives
{
    public class CurrencyPairFuture : DerivativePositionsPairCalculator
    {
        private readonly Efir.DataHub.Models.Models.Risk.PfiParamsResponse _pfiParams;


        public CurrencyPairFuture(Efir.DataHub.Models.Models.Risk.PfiParamsResponse pfiParams)
        {
            _pfiParams = pfiParams;
        }

        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {

            // Example: quantity 2, LotSize 1000 and currencyDimension 10 give first 200. With
            // price 90, second is 18000, so the currency leg holds -18000.
            var first = quantity * _pfiParams.LotSize / currencyDimension;
            var second = first * price;

            // Only the currency leg gets resultExpiration. The base leg's ExpirationDate stays
            // null.
            return new PositionsPair
            {
                First = new PositionResult
                {
                    Code = _pfiParams.IsinBase,
                    Position = first,
                },
                Second = new PositionResult
                {
                    Code = _pfiParams.CurrencyCode,
                    Position = -second,
                    ExpirationDate = resultExpiration
                },
            };
        }
    }
}
