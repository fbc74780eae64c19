/*
 * Turns a derivative parameter response into the calculator that splits a futures position into
 * two legs. Type maps the numeric InstrumentType to a DerivativeType, and FromParams picks the
 * calculator class for that type. IsValid checks the response and the codes the calculators put on
 * the legs. Neither Type nor FromParams checks for null, so a null response throws
 * NullReferenceException there. Only IsValid accepts null.
 */
using Efir.DataHub.Models.Models.Risk;
using System;

namespace RennoTra.Models.Derivatives
{
    public static class PfiParamsResponseExtensions
    {
        public static DerivativeType Type(this PfiParamsResponse pfiParams)
        {
            switch (pfiParams.InstrumentType)
            {
                // Codes 0 through 6 map one to one. Any other value, including a negative one,
                // gives Unknown.
                case 0:
                    return DerivativeType.IndexShareFuture;
                case 1:
                    return DerivativeType.BondBasketFuture;
                case 2:
                    return DerivativeType.PreciousMetalFuture;
                case 3:
                    return DerivativeType.CurrencyPairFuture;
                case 4:
                    return DerivativeType.RateFuture;
                case 5:
                    return DerivativeType.CommodityFuture;
                case 6:
                    return DerivativeType.MetalsFuture;
                default:
                    return DerivativeType.Unknown;
            }
                
        }

        public static DerivativePositionsPairCalculator FromParams(this PfiParamsResponse pfiParams)
        {
            var type = Type(pfiParams);
            switch (type)
            {
                case DerivativeType.IndexShareFuture:
                    return new IndexShareFuture(pfiParams);
                case DerivativeType.BondBasketFuture:
                    return new BondBasketFuture(pfiParams);
                case DerivativeType.PreciousMetalFuture:
                    return new PreciousMetalFuture(pfiParams);
                case DerivativeType.CurrencyPairFuture:
                    return new CurrencyPairFuture(pfiParams);
                case DerivativeType.RateFuture:
                    return new RateFuture(pfiParams);
                case DerivativeType.CommodityFuture:
                    // Commodity and metals futures share one calculator, which sizes both legs
                    // from quantity and LotSize.
                    return new CommodityMetalsFuture(pfiParams);
                case DerivativeType.MetalsFuture:
                    return new CommodityMetalsFuture(pfiParams);
                default:
                    // Unknown types get NullFuture, whose legs are both null.
                    return new NullFuture();
            }
        }

        public static bool IsValid(this PfiParamsResponse pfiParams)
        {
            // Requires a non-null response with non-empty IsinBase and CurrencyCode.
            return pfiParams != null && !string.IsNullOrEmpty(pfiParams.IsinBase) && !string.IsNullOrEmpty(pfiParams.CurrencyCode);
        }
    }
}
