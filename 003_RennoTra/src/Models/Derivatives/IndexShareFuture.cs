/*
 * Splits an index or share futures position into a base leg valued at the response's Price and an
 * opposite currency leg valued at the caller's price. Both legs are scaled by Point and
 * CurrencyRate and divided by currencyDimension. Only the currency leg carries resultExpiration.
 */
using System;
using Efir.DataHub.Models.Models.Risk;

namespace RennoTra.Models.Derivatives
{
    public class IndexShareFuture : DerivativePositionsPairCalculator
    {
        private readonly PfiParamsResponse _pfiParams;


        public IndexShareFuture(PfiParamsResponse pfiParams)
        {
            _pfiParams = pfiParams;
        }

        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {
            // Example: quantity 2, LotSize 10, response Price 100, Point 1, CurrencyRate 1 and
            // currencyDimension 1 give First 2000. With price 105, Second is -(2*105*1*1)/1 =
            // -210.
            return new PositionsPair
            {
                First = new PositionResult
                {
                    Code = _pfiParams.IsinBase,
                    Position = quantity * _pfiParams.LotSize * System.Convert.ToDouble(_pfiParams.Price * _pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension,
                },
                Second = new PositionResult
                {
                    Code = _pfiParams.CurrencyCode,
                    Position = -quantity * price * System.Convert.ToDouble(_pfiParams.Point * _pfiParams.CurrencyRate) / currencyDimension,
                    ExpirationDate = resultExpiration
                },
            };
        }
    }
}
