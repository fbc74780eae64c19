/*
 * Splits a precious metal futures position into a base leg valued at the response's Price and an
 * opposite currency leg valued at the caller's price. Both legs carry resultExpiration.
 */
using System;

namespace RennoTra.Models.Derivatives
{
    public class PreciousMetalFuture : DerivativePositionsPairCalculator
    {
        private readonly Efir.DataHub.Models.Models.Risk.PfiParamsResponse _pfiParams;


        public PreciousMetalFuture(Efir.DataHub.Models.Models.Risk.PfiParamsResponse pfiParams)
        {
            _pfiParams = pfiParams;
        }

        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {
            // Example: quantity 1, LotSize 10, Price 5000, Point 1, CurrencyRate 1 and
            // currencyDimension 1 give first 50000.
            var first = quantity * _pfiParams.LotSize * System.Convert.ToDouble(_pfiParams.Price * _pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension;
            // With price 5100, the same inputs give second 5100, which is stored negated as -5100
            // on the currency leg.
            var second = quantity * price * System.Convert.ToDouble(_pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension;


            return new PositionsPair
            {
                First = new PositionResult
                {
                    Code = _pfiParams.IsinBase,
                    Position = first,
                    ExpirationDate = resultExpiration
                },
                Second = new PositionResult
                {
                    Code = _pfiParams.CurrencyCode,
                    Position = -second,
                    ExpirationDate = resultExpiration
                }
            };
        }
    }
}
