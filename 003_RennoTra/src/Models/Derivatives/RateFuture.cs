/*
 * Splits an interest rate futures position into a base leg sized by the nominal and an equal,
 * opposite currency leg. The base leg's expiration comes from the response's rate period.
 */
using System;
using Efir.DataHub.Models.Models.Risk;

namespace RennoTra.Models.Derivatives
{
    public class RateFuture : DerivativePositionsPairCalculator
    {
        private readonly Efir.DataHub.Models.Models.Risk.PfiParamsResponse _pfiParams;


        public RateFuture(Efir.DataHub.Models.Models.Risk.PfiParamsResponse pfiParams)
        {
            _pfiParams = pfiParams;
        }

        public override PositionsPair CalculatePositionsPair(double quantity, double price, double currencyDimension, DateTime? resultExpiration)
        {
            // A null Nominal counts as 0, so both legs become zero. Example: quantity 3, Nominal
            // 1000 and currencyDimension 10 give 300 and -300.
            var position = quantity * Convert.ToDouble(_pfiParams.Nominal ?? 0) / currencyDimension;
            DateTime? date = null;
            // RatePeriod must match the yyyy-MM-dd HH:mm:ssZ pattern of the u format. Any other
            // text, or null, leaves the base leg's expiration null, while the currency leg still
            // gets resultExpiration.
            if (DateTime.TryParseExact(_pfiParams.RatePeriod, "u", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AssumeLocal, out var dotNetDate))
            {
                date = dotNetDate;
            }

            return new PositionsPair
            {
                First = new PositionResult
                {
                    Code = _pfiParams.IsinBase,
                    Position = position,
                    ExpirationDate = date
                },
                Second = new PositionResult
                {
                    Code = _pfiParams.CurrencyCode,
                    Position = -position,
                    ExpirationDate = resultExpiration
                },
            };
        }
    }
}
