/*
 * Splits a commodity or metals futures position into two opposite legs on the same base code,
 * sized by quantity and lot size.
 */
using System;

namespace RennoTra.Models.Derivatives
{
    public class CommodityMetalsFuture : DerivativePositionsPairCalculator
    {
        /// <summary>
        /// Supplies LotSize and IsinBase and must be non-null when CalculatePositionsPair runs.
        /// </summary>
        private readonly Efir.DataHub.Models.Models.Risk.PfiParamsResponse _pfiParams;


        public CommodityMetalsFuture(Efir.DataHub.Models.Models.Risk.PfiParamsResponse pfiParams)
        {
            _pfiParams = pfiParams;
        }

        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {

            //Количество одного лота суммируем с обратным знаком для Первой позиции, со знаком плюс для второй
            var first = -quantity * _pfiParams.LotSize;
            // The second leg mirrors the first, so the pair sums to zero. Example: quantity 2 and
            // LotSize 10 give First -20 and Second 20, both with resultExpiration.
            var second = -first;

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
                    Code = _pfiParams.IsinBase,
                    Position = second,
                    ExpirationDate = resultExpiration
                },
            };
        }
    }
}
